using MTD.Business;
using Xunit;

namespace MTD.Tests
{
	public class TutorialTests : GameFixture
	{
		[Fact]
		public void NewUserSeesTheIntroThenTapsThroughTheFirstBubbles()
		{
			Start();
			Assert.Contains("IntroPanelView", Panels());

			Wait(30f);
			Assert.True(UserService.IsTutorialStarted(Tutorial.Wave1Bubble));
			Assert.Equal(UserService.GetUIText(Tutorial.Wave1Bubble), Text("BubbleText"));

			Assert.True(Tap("TutorialView", "OnBubbleButtonClick"));
			Assert.True(UserService.IsTutorialFinished(Tutorial.Wave1Bubble));
			Assert.True(UserService.IsTutorialStarted(Tutorial.Wave1LightBulb));
			Tap("TutorialView", "OnBubbleButtonClick");
			Tap("TutorialView", "OnBubbleButtonClick");
			Assert.True(UserService.IsTutorialStarted(Tutorial.Wave1OrbBubble));
		}
	}
}
