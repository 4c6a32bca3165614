/*
 * Declares the handler signature for events that carry UserEventArgs.
 */
using System.Security.Cryptography;


using Newtonsoft;
using Newtonsoft.Json;

namespace GameJoltAPI
{
    public delegate void UserEventHandler(object sender, UserEventArgs e);
}
