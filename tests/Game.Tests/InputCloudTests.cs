using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zlib;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// Taps, experiments and cloud saves, played from the start.
	public class InputCloudTests
	{
		// A plain board object in front of the scene's camera: a collider and a touch behaviour that keeps what reaches it.
		static GameObject BoardObject(string name, float right, List<SVGestureEvent> into)
		{
			Camera cam = Camera.main;
			GameObject go = new GameObject(name);
			go.transform.position = cam.transform.position + cam.transform.rotation * new Vector3(right, 0f, 20f);
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			go.AddComponent<SVTouchDelegate>().TouchHandler = g => { into.Add(g); return g is SVTapEvent; };
			return go;
		}

		static int Taps(List<SVGestureEvent> gestures)
		{
			return gestures.FindAll(g => g is SVTapEvent).Count;
		}

		[Fact]
		public void ATapReachesTheTouchedObjectOnly() { GameWorld.Run(TapJob); }

		static void TapJob()
		{
			GameWorld.Start();
			List<SVGestureEvent> onA = new List<SVGestureEvent>(), onB = new List<SVGestureEvent>();
			GameObject a = BoardObject("A", 0f, onA);
			BoardObject("B", 5f, onB);

			Tap(a);
			Assert.Equal(1, Taps(onA));
			Assert.Same(a, onA[0].Target);
			Assert.Equal(0, onB.Count);

			// A finger that slides off before it lifts is no tap.
			Vector3 p = Camera.main.WorldToScreenPoint(a.transform.position);
			Input.Press(0, p.x, p.y);
			GameWorld.Frames(2);
			Input.Press(0, p.x + 200f, p.y);
			GameWorld.Frames(2);
			Input.Release(0);
			GameWorld.Frames(2);
			Assert.Equal(1, Taps(onA));
			Assert.Contains(onA, g => g is SVFingerHoverEvent && ((SVFingerHoverEvent)g).hoverPhase == HoverPhase.Exit);

			// While the board ignores input (an intro plays), a tap reaches nothing.
			SVTouchManager.Instance.ProcessInput = false;
			Tap(a);
			SVTouchManager.Instance.ProcessInput = true;
			Assert.Equal(1, Taps(onA));
		}

		[Fact]
		public void AButtonOverTheBoardTakesTheTap() { GameWorld.Run(ButtonJob); }

		static void ButtonJob()
		{
			GameWorld.Start();
			List<SVGestureEvent> onBoard = new List<SVGestureEvent>();
			GameObject board = BoardObject("Board", 0f, onBoard);
			Vector3 p = Camera.main.WorldToScreenPoint(board.transform.position);

			// A button on the UI layer, where the UI camera shows it right over the board object.
			GameObject button = new GameObject("Button") { layer = LayerMask.NameToLayer("UI") };
			button.transform.position = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(p.x, p.y, 1f));
			button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			int clicks = 0;
			UIEventListener.Get(button).onClick = go => clicks++;

			Input.Tap(p.x, p.y);
			GameWorld.Frames(3);
			Assert.Equal(1, clicks);
			Assert.Equal(0, Taps(onBoard));

			// Once the button is switched off the tap goes through to the board.
			button.SetActive(false);
			Input.Tap(p.x, p.y);
			GameWorld.Frames(3);
			Assert.Equal(1, clicks);
			Assert.Equal(1, Taps(onBoard));
		}

		// An entity of the shipped content in the middle of the screen, as a saved game brings it back.
		static GameObject Entity(string prefab, string protoId)
		{
			GameObject go = SVEntitiesManager.CreateEntity(SVAssetManager.Load<GameObject>(prefab),
				SVTouchManager.GroundPositionFromScreen(new Vector3(Screen.width / 2, Screen.height / 2, 0)));
			go.GetComponent<SVDataScript>().ProtoInstanceName = protoId;
			GameWorld.Frames(2);
			return go;
		}

		[Fact]
		public void HoldingAPlotEditsItAndAnEarlyLiftDoesNot() { GameWorld.Run(HoldJob); }

		static void HoldJob()
		{
			GameWorld.Start();
			GameObject plot = Entity("Entities/FarmPlot", "farm_plot");
			List<string> heard = new List<string>();
			HoldToEdit.OnStartHold += h => heard.Add("start");
			HoldToEdit.OnCancelHold += h => heard.Add("cancel");
			HoldToEdit.OnStartEdit += h => heard.Add("edit");

			// Lifted soon after the hold starts: no edit.
			Vector3 p = Camera.main.WorldToScreenPoint(plot.transform.position);
			Input.Press(0, p.x, p.y);
			GameWorld.Frames(10);
			Assert.Empty(heard);
			GameWorld.Frames(10);
			Assert.Equal(new[] { "start" }, heard);
			Input.Release(0);
			GameWorld.Frames(2);
			Assert.Equal(new[] { "start", "cancel" }, heard);
			Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());

			// Held on: the plot is picked up for editing.
			Input.Press(0, p.x, p.y);
			GameWorld.Frames(40);
			Input.Release(0);
			GameWorld.Frames(2);
			Assert.Equal(new[] { "start", "cancel", "start", "edit" }, heard);
			Assert.IsType<EditState>(SVGameStateManager.Instance.CurrentState());
		}

		[Fact]
		public void AForcedTutorialTapLetsOnlyTheNamedObjectBeTapped() { GameWorld.Run(ForcedTapJob); }

		static void ForcedTapJob()
		{
			GameWorld.Start();
			List<SVGestureEvent> onPlot = new List<SVGestureEvent>(), onOther = new List<SVGestureEvent>();
			GameObject plot = BoardObject("Plot_1", 0f, onPlot);
			GameObject other = BoardObject("Other", 5f, onOther);
			int interacted = 0;
			// what a tutorial step does (CropGameActions.ForceInteraction)
			ForcedQuestFlowState.activateState().forcePhase("tap", "Plot_1", 0);
			ForcedQuestFlowState.callback = () => { interacted++; ForcedQuestFlowState.FreeState(); };

			Tap(other);
			Assert.Equal(0, onOther.Count);
			Assert.Equal(0, interacted);

			Tap(plot);
			Assert.Equal(1, Taps(onPlot));
			Assert.Equal(1, interacted);

			// Freed, the board answers every object again.
			Tap(other);
			Assert.Equal(1, Taps(onOther));
		}

		// The start, with records added to the shipped content database for this run.
		static void StartWith(byte[] records)
		{
			string resources = Path.Combine(Path.GetTempPath(), "InputCloud-" + Guid.NewGuid().ToString("N"));
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(resources, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Resources"), file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			string db = Path.Combine(resources, "ProtoDB", "ProtoDB.bytes");
			File.WriteAllBytes(db, File.ReadAllBytes(db).Concat(records).ToArray());
			Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", resources);
			GameWorld.Start();
		}

		[Fact]
		public void AnAssignedExperimentOverridesASettingAndAnUnknownOneKeepsItsDefault()
		{
			try { GameWorld.Run(ExperimentJob); }
			finally { Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null); }
		}

		static void ExperimentJob()
		{
			// Two experiments with their defaults, and what a variant of the club creation cost one changes.
			Experiments.Assign("tt_club_creation_cost", "variant1");
			StartWith(TestContent.Msg(
				TestContent.Record("tt_club_creation_cost", 131, TestContent.Str(2, "control")),
				TestContent.Record("tt_fbperms_email", 131, TestContent.Str(2, "variant2")),
				TestContent.Setting("AllianceCreationHardCost", "50"),
				TestContent.Record("ExperimentOverrides", 229, TestContent.Len(2, TestContent.Msg(
					TestContent.Str(1, "tt_club_creation_cost"), TestContent.Str(3, "AllianceCreationHardCost"), TestContent.Str(4, "2"),
					TestContent.Len(5, TestContent.Msg(TestContent.Str(1, "variant1"), TestContent.Str(2, "250"))))))));
			Assert.Equal("variant1", EosManager.Instance.GetExperimentVariant("tt_club_creation_cost"));
			Assert.Equal(250, AllianceManager.AllianceCreationCost);
			Assert.Equal(new[] { new KeyValuePair<string, int>("cash", 250) }, AllianceManager.AllianceCreationRequirements.ToArray());
			Assert.True(SVProtoDatabase.GetDataByTypeAndId<ProtoSetting>("AllianceCreationHardCost").isOverridden);

			// The server does not know the other experiment: its default stays.
			Assert.Equal("variant2", EosManager.Instance.GetExperimentVariant("tt_fbperms_email"));
			Assert.Contains("tt_fbperms_email", EosManager.Instance.MissingExperiments);
		}

		// Cloud saves: the farm is played on this device, then on another one; the next start here
		// finds both changed and asks the player which to keep.
		[Fact]
		public void AFarmPlayedOnAnotherDeviceIsKeptWhenThePlayerChoosesIt()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(PlayHere, folder);
			GameWorld.Run(KeepTheCloudSave, folder);
		}

		[Fact]
		public void KeepingThisDevicesFarmPutsItInTheCloud()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(PlayHere, folder);
			GameWorld.Run(KeepThisDevicesSave, folder);
		}

		static void PlayHere()
		{
			GameWorld.Start();
			GameWorld.Frames(30);
			Assert.NotEqual(500, Coins());
		}

		// The cloud holds the farm that another device uploaded: this one's with 500 coins.
		static void AnotherDeviceUploads()
		{
			SVBlobIO local = new SVBlobIO("userblob", true);
			local.ReadContentsFromLocalStorageImmediate(true);
			Dictionary<string, object> blob = (Dictionary<string, object>)Json.Deserialize(local.Contents);
			((Dictionary<string, object>)((Dictionary<string, object>)blob["SVPlayer"])["currency"])["coins"] = 500;
			Dictionary<string, object> meta = (Dictionary<string, object>)blob["MetaData"];
			((Dictionary<string, object>)meta["CloudSyncInfo"])["UniqueID"] = "another device";
			((Dictionary<string, object>)meta["Details"])["coins"] = "500";
			byte[] compressed = ZlibStream.CompressBuffer(System.Text.Encoding.UTF8.GetBytes(Json.Serialize(blob)));
			Storage.Store("userblob", Convert.ToBase64String(compressed), SVGameManager.PlayerIDString);
		}

		// The start runs until the player is asked which farm to keep: the dialog that asks.
		static Farm2CloudSyncResolveDialog StartUntilAsked()
		{
			// once the player is known
			SVEngineNotifications.Authenticate += (session, autoFlag) => AnotherDeviceUploads();
			MethodInfo main = Assembly.Load("Host").GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			Assert.Equal(1, (int)main.Invoke(null, new object[] { new[] { "300" } }));
			return Asked();
		}

		static Farm2CloudSyncResolveDialog Asked()
		{
			return SVUIManager.Instance.GetOpenDialogs().Single().GetComponent<Farm2CloudSyncResolveDialog>();
		}

		static void FinishStart()
		{
			for (int i = 0; i < 5000 && !SVStartupManager.Finished; i++) HostLoop.RunFrame();
			Assert.True(SVStartupManager.Finished);
		}

		static void KeepTheCloudSave()
		{
			Farm2CloudSyncResolveDialog dialog = StartUntilAsked();
			Assert.NotEqual("500", dialog.LocalCoinsLabel.text);
			Assert.Equal("500", dialog.RemoteCoinsLabel.text);
			Assert.False(dialog.CancelButton.activeSelf);

			Press(dialog, "KeepRemote");
			FinishStart();
			Assert.Empty(SVUIManager.Instance.GetOpenDialogs());
			Assert.Equal(500, Coins());

			// Saved again, the farm keeps the coins and now carries this device's id.
			Assert.True(SVGameManager.Instance.InterruptAndSaveUserBlob());
			Assert.Equal("500", SVGameManager.Instance.LocalCloudSyncInfo.Details["coins"]);
			Assert.NotEqual("another device", SVGameManager.Instance.LocalCloudSyncInfo.UniqueID);
		}

		static void KeepThisDevicesSave()
		{
			Farm2CloudSyncResolveDialog dialog = StartUntilAsked();
			string coinsHere = dialog.LocalCoinsLabel.text;
			Press(dialog, "KeepLocal");
			FinishStart();
			Assert.Equal(coinsHere, Coins().ToString());

			// The cloud now holds this device's farm: a sync finds nothing to settle.
			SVCloudSyncV2.SyncResult synced = SVCloudSyncV2.SyncResult.StorageError;
			SVGameManager.CloudSyncNow((result, extraData) => synced = result);
			Assert.Equal(SVCloudSyncV2.SyncResult.Uploaded, synced);
			Assert.Empty(SVUIManager.Instance.GetOpenDialogs());
		}

		[Fact]
		public void ACloudSaveKeptDuringPlayReloadsTheGameFromIt() { GameWorld.Run(KeepTheCloudSaveDuringPlay); }

		static void KeepTheCloudSaveDuringPlay()
		{
			GameWorld.Start();
			GameWorld.Frames(30);
			AnotherDeviceUploads();
			// what a purchase does once granted
			SVGameManager.CloudSyncNow(null);
			Farm2CloudSyncResolveDialog dialog = Asked();
			Assert.Equal("500", dialog.RemoteCoinsLabel.text);

			Press(dialog, "KeepRemote");
			GameWorld.Frames(2);
			FinishStart();
			Assert.Equal(500, Coins());
		}
	}
}
