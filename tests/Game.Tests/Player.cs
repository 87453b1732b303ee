using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Xunit;

namespace Game.Tests
{
	// What a player does in a job test, and what the tests read of it: a finger's taps on the farm and
	// on the UI, drags, and what the views and the inventory show. The job tests take it with
	// `using static Game.Tests.Player;`.
	public static class Player
	{
		public static SVInventory Currency { get { return SVPlayer.Instance.GetInventory("currency"); } }

		public static int Coins()
		{
			return Currency.GetCount("coins");
		}

		// A critter habitat bought and fed with cow feed by a drag from its feed window; it works.
		public static GameObject FeedNewHabitat()
		{
			Currency.Add("cow_feed", 1, "test");
			GameObject bought = Buy("critter_habitat_meadow", new Vector3(10f, 0f, 4f));
			Tap(bought);
			DropOn(CritterHabitatDragController.Instance.SeedWindow.GetComponentsInChildren<CritterHabitatFeedTool>()[1], bought.GetComponentInChildren<CritterHabitat>().gameObject);
			Assert.True(GameWorld.RunFor(3, () => Open<CritterNewCard>() != null));
			Press(Open<CritterNewCard>(), "Close");
			return bought;
		}

		// Ann (a player the social graph's stand-in holds) and the player befriend each other; the speed
		// seeds' intro grants five, and Ann's farm is visited from the social center's buddies.
		public static void VisitAnnWithSpeedSeeds(string ann)
		{
			string me = SVGameManager.PlayerIDString;
			Wellezo.Zdk.Services.Graph.GraphService.SetPlayer(me, new Dictionary<string, object> { { "name", "Me" }, { "level", 1L } });
			Wellezo.Zdk.Services.Graph.GraphService.SetPlayer(ann, new Dictionary<string, object> { { "name", "Ann" }, { "farmName", "Ann's farm" }, { "level", 3L }, { "snId", "1" }, { "userId", "fb" + ann } });
			Wellezo.Zdk.Services.Graph.GraphService.Invite(ann, me);
			Wellezo.Zdk.Services.Graph.GraphService.Invite(me, ann);
			Assert.True(GameWorld.RunFor(10, () => SocialManager.Instance.AppUserFriends.Count == 1, backToBack: true));
			Press(HUD.getHUDElementByName("btn-speedseed"));
			Press(Shown<SpeedSeedIntroDialog>(), "btn-close");
			Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("speedseed") == 5, backToBack: true));
			Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			Press(Shown<SocialCenterDialog>(), "Tabs/tab-buddies");
			Press(Object.FindObjectsOfType<SocialCenterBuddyCell>().Single(cell => cell.Friend.PlayerID == ann), "btn-visit");
			GameWorld.Frames(5);
			Assert.True(SVGameManager.VisitMode);
		}

		// Where the farm's camera shows a point of the farm, on the screen.
		public static Vector3 OnScreen(Vector3 world)
		{
			return Camera.main.WorldToScreenPoint(world);
		}

		// Where the UI camera shows a widget, on the screen.
		public static Vector3 OnScreen(Component widget)
		{
			return UICamera.mainCamera.WorldToScreenPoint(widget.transform.position);
		}

		static bool OnTheScreen(Vector3 p)
		{
			return p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
		}

		// A finger's tap on the farm, where its camera shows the point and no widget lies over it; then
		// frames run.
		public static void Tap(Vector3 position, int frames = 3)
		{
			Vector3 p = OnScreen(position);
			Assert.True(OnTheScreen(p), position + " lies off the screen at " + p);
			Assert.False(UICamera.Raycast(p), position + " lies under " + UICamera.hoveredObject?.name);
			Input.Tap(p.x, p.y);
			GameWorld.Frames(frames);
		}

		// A finger's tap on an object of the farm.
		public static void Tap(GameObject farmObject, int frames = 3)
		{
			Tap(farmObject.transform.position, frames);
		}

		// A finger's tap on a part of an object of the farm.
		public static void Tap(Component farmObject, string part)
		{
			Tap(Child(farmObject, part));
		}

		// A finger put down at from, moved to to and lifted.
		public static void Drag(Vector3 from, Vector3 to)
		{
			Input.Press(0, from.x, from.y);
			GameWorld.Frames(2);
			for (int i = 1; i <= 8; i++)
			{
				Vector3 p = Vector3.Lerp(from, to, i / 8f);
				Input.Press(0, p.x, p.y);
				GameWorld.Frames(1);
			}
			Input.Release(0);
			GameWorld.Frames(3);
		}

		// A tool of the UI dragged onto an object of the farm by a finger put down on the tool.
		public static void DropOn(Component tool, GameObject farmObject)
		{
			Vector3 from = OnScreen(tool);
			Assert.True(UICamera.Raycast(from) && UICamera.hoveredObject == tool.gameObject, tool.name + " is not what the finger touches there: " + UICamera.hoveredObject?.name);
			Drag(from, OnScreen(farmObject.transform.position));
		}

		// The HUD's market button, the item's buy button, the bought object dragged to the cell at and put down.
		public static GameObject Buy(string item, Vector3 at, bool confirm = true)
		{
			Press(HUD.getHUDElementByName("btn-market"));
			Press(item);
			GameObject held = EntityPlacementController.Instance.SelectedEntity;
			Assert.NotNull(held);
			Drag(OnScreen(held.transform.position), OnScreen(at));
			Assert.Equal(at, held.transform.position);
			if (confirm)
			{
				Press("Confirm");
			}
			return held;
		}

		// Wheat sown on the plot, grown and harvested; returns once its loot has landed.
		public static void HarvestWheat(GameObject plot)
		{
			GenericCropStage crop = plot.GetComponent<GenericCropStage>();
			int wheat = FarmStorageManager.Instance.GetItemCount(FarmStorageType.Silo, "wheat");
			Tap(plot);
			CropSeedCell seed = SeedDragController.Instance.SeedWindow.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_wheat");
			DropOn(seed._cellModel, plot);
			Assert.True(GameWorld.RunFor(10, () => crop.CurrentState == GenericCropState.Grown, backToBack: true));
			Tap(plot);
			DropOn(SeedDragController.Instance.HarvestWindow.GetComponentInChildren<CropHarvestTool>(), plot);
			Assert.True(GameWorld.RunFor(10, () => FarmStorageManager.Instance.GetItemCount(FarmStorageType.Silo, "wheat") > wheat, backToBack: true));
		}

		// The view's child at the path.
		public static GameObject Child(Component root, string path)
		{
			Assert.True(root != null, "no view to find " + path + " in");
			Transform found = root.transform.Find(path);
			Assert.True(found != null, "no " + path + " under " + root.name);
			return found.gameObject;
		}

		public static GameObject Child(GameObject root, string path)
		{
			return Child(root == null ? null : root.transform, path);
		}

		// A finger's tap on a shown widget, where the UI camera shows its collider: the UI camera's ray
		// there must hit that widget, not one over it, and it lies on the dialog in front (if one is open).
		public static void Press(GameObject widget, int frames = 3)
		{
			Assert.True(widget != null && widget.activeInHierarchy, (widget == null ? "the widget" : widget.name) + " is not shown");
			Collider collider = widget.GetComponent<Collider>();
			Assert.True(collider != null, widget.name + " has no collider to touch");
			Vector3 p = UICamera.mainCamera.WorldToScreenPoint(collider.bounds.center);
			Assert.True(OnTheScreen(p), widget.name + " lies off the screen at " + p);
			Assert.True(UICamera.Raycast(p) && UICamera.hoveredObject == widget, widget.name + " is not what the finger touches there: " + UICamera.hoveredObject?.name);
			List<SVDialog> open = SVUIManager.Instance.GetOpenDialogsAsList();
			Transform on = widget.transform;
			while (on != null && !open.Contains(on.GetComponent<SVDialog>()))
			{
				on = on.parent;
			}
			// The dialog in front covers the screen behind it; a tutorial's speech bubble without its scrim
			// covers only itself.
			SVDialog front = open.LastOrDefault(d => d.transform == on || d.GetComponent<FTUENotifDialog>() == null || (d.dialogScrim != null && d.dialogScrim.activeSelf));
			Assert.True(front == null || front.transform == on, widget.name + " lies behind " + (front == null ? "" : front.name));
			Input.Tap(p.x, p.y);
			GameWorld.Frames(frames);
		}

		public static void Press(Component widget)
		{
			Press(widget.gameObject);
		}

		// A finger's tap where the UI camera shows the widget, whatever takes it there (a switched-off
		// button lets it pass).
		public static void TapOn(Component widget)
		{
			Vector3 p = OnScreen(widget);
			Input.Tap(p.x, p.y);
			GameWorld.Frames(3);
		}

		// The shown widget of that name.
		public static void Press(string name)
		{
			Press(GameObject.Find(name));
		}

		// A view's button at the path.
		public static void Press(Component root, string path)
		{
			Press(Child(root, path));
		}

		public static void Press(GameObject root, string path)
		{
			Press(Child(root, path));
		}

		// A finger's press on a view's text input at the path, then the keys typed into it.
		public static void Type(Component root, string path, string keys)
		{
			Press(root, path);
			Input.Type(keys);
			GameWorld.Frames(2);
		}

		// The open dialogs closed by their close buttons, the one in front first.
		public static void CloseDialogs()
		{
			foreach (SVDialog dialog in Enumerable.Reverse(SVUIManager.Instance.GetOpenDialogsAsList()))
			{
				Press(dialog, "btn-close");
			}
			GameWorld.Frames(5);
			Assert.Empty(SVUIManager.Instance.GetOpenDialogsAsList());
		}

		// The open dialog of the type, or null.
		public static T Open<T>() where T : Component
		{
			return SVUIManager.Instance.GetOpenDialogByType<T>();
		}

		// The view of the type that shows, the last shown where there are more; null where none shows.
		public static T Shown<T>() where T : Component
		{
			return Object.FindObjectsOfType<T>().LastOrDefault();
		}

		// The trading server's answer (its data) to a call that a player's game makes at path under the game's app.
		public static object Trading(string method, string path, string body)
		{
			ServiceHost.Reply reply = ServiceHost.Answer(method, "https://trading.example/auctions/app/" + Legacy.Wellezo.Zdk.WellezoConstants.AppId + "/" + path,
				body, header => null);
			Assert.Equal(200, reply.Status);
			return ((Dictionary<string, object>)Json.Deserialize(reply.Text))["data"];
		}

		// The offers that the trading server holds of a player.
		public static List<Dictionary<string, object>> OffersOf(string playerId)
		{
			List<object> players = (List<object>)Trading("POST", "market/select/player", "{\"playerIds\":[\"" + playerId + "\"],\"filters\":[]}");
			return ((List<object>)((Dictionary<string, object>)players[0])["data"]).Cast<Dictionary<string, object>>().ToList();
		}
	}
}
