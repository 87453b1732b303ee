using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk.Services.Graph;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// Inviting friends from the social center, played from the start: the invite dialog shows the
	// player's friend code and opens the enter-code dialog, where a friend's code sends her an invite
	// on the social graph (an unknown code is refused); once a friend accepts, she is among the buddies.
	public class InviteTests
	{
		static List<string> Toasts()
		{
			return UnityEngine.Object.FindObjectsOfType<TwoIconToasterViewModel>().Select(t => t.Message).ToList();
		}

		// Keys typed into the enter-code dialog's input, which a press selects ('\b' a backspace); then
		// the code sent. What is typed before the press goes nowhere.
		static void SendCode(string keys)
		{
			EnterFriendCodeViewModel enter = Open<EnterFriendCodeViewModel>();
			UIInput input = Child(enter, "Input").GetComponent<UIInput>();
			string before = input.value;
			UnityEngine.Input.Type("x");
			GameWorld.Frames(2);
			Assert.Equal(before, input.value);
			Type(enter, "Input", keys);
			Press(enter, "btn-send");
		}

		[Fact]
		public void APlayerInvitesFriendsByCode() { GameWorld.Run(InviteByCode); }

		static void InviteByCode()
		{
			GameWorld.Start();
			// The player and two others as the social graph knows them.
			string me = SVGameManager.PlayerIDString;
			GraphService.SetPlayer(me, new Dictionary<string, object> { { "name", "Me" }, { "level", 1L } });
			GraphService.SetPlayer("2002", new Dictionary<string, object> { { "name", "Ann" }, { "farmName", "Ann's farm" }, { "level", 3L } });
			GraphService.SetPlayer("2003", new Dictionary<string, object> { { "name", "Bob" }, { "farmName", "Bob's farm" }, { "level", 7L } });
			Assert.True(GameWorld.RunFor(10, GraphManager.CheckGraphServiceAvailable));

			// The social center, from the HUD's speed seed button (the first time after the speed seeds' intro).
			Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			if (Shown<SpeedSeedIntroDialog>() != null)
			{
				Press(Shown<SpeedSeedIntroDialog>(), "btn-close");
				Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			}
			SocialCenterDialog center = Shown<SocialCenterDialog>();
			Press(center, "Tabs/tab-buddies");
			Press(center, "Contents/Buddies/btn-invite");
			SocialCenterInviteFriendsViewModel invite = Open<SocialCenterInviteFriendsViewModel>();
			// The code shown is the player's own.
			Assert.Equal(me, GraphManager.Instance.FriendCodes.GetPlayerIdFromCode(Child(invite, "FriendCode").GetComponent<UILabel>().text));

			// A code no player has is refused and the dialog stays (the player erases it); Ann's and Bob's
			// codes (their ids in base 36, typed in any case) invite them, each closing the dialog.
			Press(invite, "btn-enter-code");
			SendCode("zzzz-zzzz");
			Assert.Contains("InviteFriendsDialog_Nonexistant", Toasts());
			Assert.NotNull(Open<EnterFriendCodeViewModel>());
			SendCode(new string('\b', 9) + "1jm");
			Assert.Contains("InviteFriendsDialog_Success", Toasts());
			Assert.Null(Open<EnterFriendCodeViewModel>());
			Press(invite, "btn-enter-code");
			SendCode("1JN");
			Assert.Null(Open<EnterFriendCodeViewModel>());
			Assert.Equal(new[] { "2002", "2003" }, GraphService.OutgoingInvites(me).OrderBy(id => id));
			Assert.Equal(new[] { me }, GraphService.IncomingInvites("2002"));
			Press(invite, "btn-close");

			// Ann accepts (what her game does); she shows among the buddies, Bob (not yet) does not.
			GraphService.Invite("2002", me);
			Assert.True(GameWorld.RunFor(15, () => Shown<SocialCenterBuddiesContent>().Friends.Any(f => !f.IsSelf)));
			Assert.Equal(new[] { "Ann's farm" }, Shown<SocialCenterBuddiesContent>().Friends.Where(f => !f.IsSelf).Select(f => f.FriendData.FarmName));
		}
	}
}
