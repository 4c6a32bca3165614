using System.Linq;
using Bee_Runner_3000;
using Xunit;
using static Tests.GameThread;

namespace Tests
{
	public class GameTests
	{
		[Fact]
		public void EnterStartsARunFromTheMenu()
		{
			Assert.Equal("Menu", Top());
			Run(() => Assert.DoesNotContain(Singleton<SpriteManager>.Instance.GetSprites(), s => s.GetTextureName() != "font.png"));
			Press("Return");
			Assert.Equal("Play", Top());
		}
	}
}
