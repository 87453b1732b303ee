using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The views: the HUD of each game state, rewards that fly to it (doobers), timer picks and their
	// pay prompt, and the generic dialogs, each reached from the start as a player reaches it.
	public class ViewsTests
	{
		static SVInventory Doobers { get { return SVPlayer.Instance.GetInventory("doobers"); } }

		static int Shown(string resource)
		{
			return SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName(resource).Amount;
		}

		[Fact]
		public void ARewardFliesToTheHudAndLandsInTheInventory() { GameWorld.Run(RewardLands); }

		static void RewardLands()
		{
			GameWorld.Start();
			Assert.Equal("Hud(Clone)", SVUIManager.Instance.CurrentHud.name);
			int coinsBefore = Currency.GetCount("coins"), xpBefore = Currency.GetCount("xp");
			Assert.Equal(coinsBefore, Shown("coins"));

			// A coin reward, tapped, and xp shared among two doobers, left to collect themselves.
			GameObject coins = UIHelper.DooberReward("coins", 25, Vector3.zero);
			SVUIManager.Instance.SprayDoobersForResource("xp", 7, 2, new Vector3(2f, 0f, 1f));
			GameObject unknown = UIHelper.DooberReward("no_such_item", 3, Vector3.zero);
			GameWorld.Frames(2);
			Assert.Equal(25, Doobers.GetCount("coins"));
			Assert.Equal(7, Doobers.GetCount("xp"));
			Assert.Equal(coinsBefore, Currency.GetCount("coins"));
			Assert.True(unknown == null);
			Assert.Equal(0, Doobers.GetCount("no_such_item"));

			Press(coins);
			GameWorld.Frames(30);
			Assert.Equal(coinsBefore + 25, Currency.GetCount("coins"));
			Assert.Equal(coinsBefore + 25, Shown("coins"));
			Assert.Equal(0, Doobers.GetCount("coins"));
			Assert.True(coins == null);

			SVUIManager.Instance.SprayDoobersForResource("xp", 5, 1, Vector3.zero);
			GameWorld.Frames(150);
			Assert.Equal(xpBefore + 12, Currency.GetCount("xp"));
			Assert.Equal(xpBefore + 12, Shown("xp"));
			Assert.Equal(0, Doobers.GetCount("xp"));
		}

		[Fact]
		public void EachGameStateShowsItsHud() { GameWorld.Run(StatesShowTheirHud); }

		static void StatesShowTheirHud()
		{
			GameWorld.Start();
			SVGameStateManager states = SVGameStateManager.Instance;
			Assert.Same(PlayState.Instance, states.CurrentState());
			SVHud farmHud = SVUIManager.Instance.CurrentHud;
			Assert.Equal("Hud(Clone)", farmHud.name);
			Currency.Add("coins", 40, "test");
			int coins = Currency.GetCount("coins");
			Assert.Equal(coins, Shown("coins"));

			// A neighbour's farm: its HUD, and its home button back to the farm's.
			NeighborVisitManager.GotoVisitState();
			GameWorld.Frames(1);
			Assert.Equal("VisitHud(Clone)", SVUIManager.Instance.CurrentHud.name);
			Assert.True(farmHud == null);
			Press(HUD.getHUDElementByName("btn-home"));
			GameWorld.Frames(1);
			Assert.Same(PlayState.Instance, states.CurrentState());
			Assert.Equal("Hud(Clone)", SVUIManager.Instance.CurrentHud.name);
			Assert.Equal(coins, Shown("coins"));

			// A full-screen panel's mini HUD (the panel of land not the player's yet); the market, a state
			// without a HUD of its own, keeps the farm's.
			Tap(LandExpansionManager.Instance.GetLandExpansion("expansion_1_0").position);
			Assert.Equal("MiniHud(Clone)", SVUIManager.Instance.CurrentHud.name);
			CloseDialogs();
			SVHud back = SVUIManager.Instance.CurrentHud;
			Assert.Equal("Hud(Clone)", back.name);
			Press(HUD.getHUDElementByName("btn-market"));
			Assert.True(SVUIManager.isDialogOpen("Market"));
			Assert.Same(MarketState.Instance, states.CurrentState());
			Assert.Same(back, SVUIManager.Instance.CurrentHud);
		}

		// The plainest timed task, joined to its FastFinish as TimeConstructionStage joins its own: a
		// tap on the pick opens the pay prompt, whose button pays with gems.
		internal class TimedTask
		{
			public FastFinish FastFinish;
			public bool Finished;
			public int Paid = -1;

			public TimedTask(string name, int secondsLeft)
			{
				FastFinish = new GameObject(name).AddComponent<FastFinish>();
				long end = SVTime.CurrentUnix() + secondsLeft;
				FastFinish.Setup(GameProtoDatabase.GetHardCostCurrencyName(), 0);
				FastFinish.SetupPick(FastFinish.transform, "ShieldCraftable_02_Icon", () => FastFinish.ShowFastFinishPrompt(), null);
				FastFinish.IsIdle = (out bool idle) => idle = Finished;
				FastFinish.GetTime = (out int duration, out long endTime) => { duration = 2 * secondsLeft; endTime = end; };
				FastFinish.OnFastFinish = (left, total, cost) => { Finished = true; Paid = cost; };
			}

			// Taps the pick and then the prompt's pay button; the prompt's cost label, read between.
			public string TapPickAndPay()
			{
				Press(FastFinish.Pick.gameObject);
				Assert.Null(FastFinish.Pick);
				PickWindow window = Object.FindObjectOfType<PickWindow>();
				string cost = UIHelper.FindInChildren(window.gameObject, "lbl-FinishForY").GetComponent<UILabel>().text;
				Press(UIHelper.FindInChildren(window.gameObject, "btn-action"));
				Assert.Null(Object.FindObjectOfType<PickWindow>());
				return cost;
			}
		}

		[Fact]
		public void ARunningTimerShowsItsPickAndIsRushedWithGems() { GameWorld.Run(TimerRushed); }

		static void TimerRushed()
		{
			GameWorld.Start();
			Currency.ForceSet("cash", 5);
			TimedTask task = new TimedTask("Task", 90 * 60);
			GameWorld.Frames(2);
			SVGuitarPick pick = task.FastFinish.Pick;
			Assert.Equal("ShieldCraftable_02_Icon", pick.Icon.spriteName);
			Assert.InRange(pick.Progress.value, 0.49f, 0.51f);

			Assert.Equal("FastFinish_Finish", task.TapPickAndPay());
			Assert.True(task.Finished);
			Assert.Equal(2, task.Paid);
			Assert.Equal(3, Currency.GetCount("cash"));

			// Too few gems: nothing is paid and the task runs on, its pick back over it.
			TimedTask dear = new TimedTask("Dear", 5 * 60 * 60);
			GameWorld.Frames(2);
			dear.TapPickAndPay();
			Assert.False(dear.Finished);
			Assert.Equal(3, Currency.GetCount("cash"));
			GameWorld.Frames(2);
			Assert.NotNull(dear.FastFinish.Pick);
		}

		[Fact]
		public void ThePlayersOfTheSpendConfirmationGroupConfirmTheRushFirst() { GameWorld.Run(RushConfirmed); }

		static void RushConfirmed()
		{
			Wellezo.Zdk.Services.Common.Experiments.Assign("tt_key_spend_confirmation", "variant2");
			GameWorld.Start();
			Currency.ForceSet("cash", 5);
			TimedTask task = new TimedTask("Task", 90 * 60);
			GameWorld.Frames(2);

			// Declined: nothing is paid and the task runs on.
			task.TapPickAndPay();
			SpendConfirmDialog confirm = SVUIManager.Instance.GetOpenDialogByType<SpendConfirmDialog>();
			Assert.Equal(5, Currency.GetCount("cash"));
			Press(confirm, "btn-cancel");
			Assert.False(SVUIManager.Instance.AnyOpenDialogs());
			Assert.False(task.Finished);
			Assert.Equal(5, Currency.GetCount("cash"));

			// Confirmed: paid and finished.
			GameWorld.Frames(2);
			task.TapPickAndPay();
			confirm = SVUIManager.Instance.GetOpenDialogByType<SpendConfirmDialog>();
			Press(confirm, "btn-confirm");
			Assert.True(task.Finished);
			Assert.Equal(3, Currency.GetCount("cash"));
		}

		[Fact]
		public void AnActionWaitsOnTheGenericDialog() { GameWorld.Run(ActionWaitsOnDialog); }

		static void ActionWaitsOnDialog()
		{
			GameWorld.Start();
			bool done = false;
			SVActionSequence sequence = SVActionManager.Instance.StartSequence(new[] { new SVProtoAction { actionType = "ShowDebugDialogAction", param1 = "Hello" } });
			sequence.OnComplete += s => done = true;
			GameWorld.Frames(5);
			SVGenericDialog dialog = SVUIManager.Instance.GetOpenDialogByType<SVGenericDialog>();
			Assert.Equal("Hello", dialog.BodyLabel.text);
			Assert.False(done);
			Press(dialog.Button.gameObject);
			GameWorld.Frames(3);
			Assert.True(done);
			Assert.False(SVUIManager.Instance.AnyOpenDialogs());
		}

		[Fact]
		public void TheMultifunctionDialogAnswersItsButtonsOnlyWhenReady() { GameWorld.Run(MultifunctionDialog); }

		static void MultifunctionDialog()
		{
			GameWorld.Start();
			List<int> pressed = new List<int>();
			SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("Title", "Body", true, "No", "Yes");
			dialog.SetButtonCallbacks(() => pressed.Add(0), () => pressed.Add(1));
			Assert.True(dialog.Buttons[1].gameObject.activeSelf);
			Assert.False(dialog.Buttons[2].gameObject.activeSelf);
			// Waiting, it hides its buttons: a tap where one stood presses nothing.
			dialog.SwitchToWaiting();
			TapOn(dialog.Buttons[0]);
			Assert.Empty(pressed);
			dialog.SwitchToReady();
			Press(dialog.Buttons[0]);
			Assert.Equal(new[] { 0 }, pressed);
			Assert.True(SVUIManager.Instance.AnyOpenDialogs());
		}
	}
}
