/*
 * Event data that hands a list of trophies to handlers; the constructor keeps the list reference
 * it is given.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace GameJoltAPI
{
	public class TrophyEventArgs : EventArgs
	{
		List<Trophy> trophies;
		public List<Trophy> Trophies { get { return trophies; } set { trophies = value; } }
		public TrophyEventArgs(List<Trophy> t)
		{
			trophies = t;
		}
	}
}
