// The start: does the host's part of what Unity does for this game, and no more. It hands the engine
// stand-in the contents of the scene that the code loads (Globals: the manager objects that scene
// holds), creates the bootstrap object with SVBootstrap on it and runs frames until the startup
// sequence reports Finished or the frame limit passes. What the game logs goes to the console.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
    // The Globals scene: one object a manager, each with its component, as the scene file holds them.
    static readonly Type[] GlobalsScene =
    {
        typeof(GameProtoDatabase), typeof(SVGameManager), typeof(SVZRuntime), typeof(SVPlayer),
        typeof(SVLevelManager), typeof(SVGameStateManager), typeof(SVObstructionManager),
        typeof(SVEntitiesManager), typeof(SVEntityChunkManager), typeof(SVAchievementManager),
        typeof(SVSoundManager), typeof(LocalNotificationManager), typeof(PushNotificationManager),
        typeof(PeriodicUpdateManager), typeof(GameExpression), typeof(ZDKConfigManager), typeof(ZDKWrapper),
        typeof(ZLocManager), typeof(SVUIManager), typeof(SVIconManager), typeof(ViewModelCacheManager),
        typeof(StatManager), typeof(ExperimentManager), typeof(SchedulerManager), typeof(JobManager),
        typeof(AdsPlatformManager), typeof(AllianceChatManager), typeof(AllianceKnightsManager),
        typeof(AllianceMarketV2Manager), typeof(AnimateUVManager), typeof(ArtScheduleManager),
        typeof(AssetReferenceManager), typeof(AvatarManager), typeof(BackFortyManager),
        typeof(BackPorchManager), typeof(BoostManager), typeof(CraftingManager), typeof(CritterCenter),
        typeof(CritterHabitatDragController), typeof(CruiseShipManager), typeof(DecksOfCardsManager),
        typeof(DialogManager), typeof(DooberHelper), typeof(DynamicBoostManager), typeof(EngagementTracker),
        typeof(EntityPlacementController), typeof(EventBoardManager), typeof(EventV2Manager),
        typeof(FacebookGiftingManager), typeof(FacebookStoryManager), typeof(FarmStorageManager),
        typeof(FriendHelperBatchController), typeof(GameOfChanceManager), typeof(GraphManager),
        typeof(HUDTweenManager), typeof(HeroManager), typeof(IAPDynamicStarterPack),
        typeof(IAPDynamicThemePacks), typeof(IAPManager), typeof(Invitesv2Manager), typeof(ItemManager),
        typeof(LandExpansionManager), typeof(LeaderboardManager), typeof(LeaderboardStagesManager),
        typeof(LoginSeriesRewardManager), typeof(LootTableManager), typeof(MarketController),
        typeof(MasteryManager), typeof(MerchantManager), typeof(MillRecipeDragController),
        typeof(MotdManager), typeof(NeighborVisitManager), typeof(ObstacleDragController),
        typeof(OrderboardManager), typeof(PickWindowManager), typeof(PlayerPurchaseTracker),
        typeof(PrizeBoxV2Manager), typeof(RUXManager), typeof(RewardWheelManager), typeof(SVActionManager),
        typeof(SVFlyOffTextManager), typeof(SVGuitarPickManager),
        typeof(SVParticleEffectManager), typeof(SVQuestManager),
        typeof(SVSpecialEventManager), typeof(SVTouchManager),
        typeof(SeedDragController), typeof(SelfDestructingItems), typeof(SharedInstanceManager),
        typeof(SiloManager), typeof(SkinnedBakeManager), typeof(SocialBoostManager),
        typeof(SocialCenterCacheManager), typeof(SocialCenterNewsManager), typeof(SocialGiftManager),
        typeof(SocialHelpManager), typeof(SocialManager), typeof(ThemedContentManager),
        typeof(ToolInteractController), typeof(TradingManager), typeof(TreasureHuntingMode),
        typeof(TuningManager), typeof(TwitterManager), typeof(VaultManager), typeof(VilleRewardManager),
        typeof(VisitorSpawnController), typeof(WelcomeWagonManager), typeof(WorkshopManager),
        typeof(SVQuestHooks),
        typeof(PlayState), typeof(EditState), typeof(MarketState), typeof(MarketPlacementState),
        typeof(MiniHudState), typeof(VisitState), typeof(ForcedMarketState), typeof(ForcedQuestFlowState),
        typeof(AllianceManager), typeof(SVAssetManager),
        typeof(AllianceInviteManager),
        typeof(InAppPurchaseInitializer),
    };

    // Objects that the scene names otherwise than after their component (found with GameObject.Find).
    static readonly Dictionary<Type, string> ObjectNames = new Dictionary<Type, string>
    {
        { typeof(EntityPlacementController), "EntityPlacement" },
    };

    // The farm's fixed objects that the scene holds, each placed from its prefab under src/Resources.
    static readonly string[] FarmObjects =
    {
        "Entities/Merchant", "Entities/DailyTreasureChest", "Entities/MovieProjector", "Entities/TradingDock",
        "Entities/WelcomeSign",
        "Entities/Wholesaler",
        "Entities/EventBoard", "Entities/HirableForager", "Entities/CruiseDock", "Entities/HeroHouse", "Entities/Lighthouse",
    };

    static int Main(string[] args)
    {
        int frameLimit = args.Length > 0 ? int.Parse(args[0]) : 5000;
        // The folder whose files the content server serves (none: it has no content).
        HTTP.ContentServer.Folder = Environment.GetEnvironmentVariable("CONTENT_SERVER_PATH");
        HostLoop.RegisterScene("Assets/Scenes/Bootstrap.unity", LoadFirstScene);
        HostLoop.RegisterScene("Assets/Scenes/Globals.unity", LoadGlobals);
        // The startup milestones, and what the loading screen would show.
        SVTimers.OnTimerMilestone += (name, group, extra, milliseconds) =>
            Debug.Log(string.Format("[frame {0}] {1}: {2}", Time.frameCount, group, name));
        SVStartupManager.LoadingScreenProgressFunc = (locKey, progress, replacements) =>
            Debug.Log(string.Format("[frame {0}] {1} {2:P0}", Time.frameCount, locKey, progress));

        LoadFirstScene();

        int frame = 0;
        while (!SVStartupManager.Finished && frame < frameLimit)
        {
            HostLoop.RunFrame();
            frame++;
        }
        if (SVStartupManager.Finished) GameServers.Configure();
        Debug.Log(SVStartupManager.Finished
            ? "Startup sequence finished after " + frame + " frames."
            : "Startup sequence not finished after " + frame + " frames.");
        return SVStartupManager.Finished ? 0 : 1;
    }

    // The first scene (build index 0): the bootstrap object, and the intro that it plays on a first run.
    static void LoadFirstScene()
    {
        new GameObject("FirstTimeIntroSequence").AddComponent<FirstTimeIntroSequence>();
        GameObject bootstrapObject = new GameObject("SVBootstrap");
        SVBootstrap bootstrap = bootstrapObject.AddComponent<SVBootstrap>();
        // A serialized array in a scene is never null; these lists are empty in the scene.
        bootstrap.SceneNames = new string[0];
        bootstrap.lowResWhitelist = new string[0];
        bootstrap.highResWhitelist = new string[0];
    }

    static void LoadGlobals()
    {
        Dictionary<Type, Component> scene = new Dictionary<Type, Component>();
        foreach (Type manager in GlobalsScene)
        {
            string name;
            scene[manager] = new GameObject(ObjectNames.TryGetValue(manager, out name) ? name : manager.Name).AddComponent(manager);
        }
        foreach (string path in FarmObjects)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            GameObject.Instantiate(prefab).name = prefab.name;
        }

        // The cameras: the game board's, which SVRtsCameraController moves (looking down at the farm's
        // centre from its distance), and the UI's, which NGUI's events go through. The UI (SVUIManager's
        // object, under which the HUD and dialogs go) and its camera sit on the UI layer high above the
        // farm, so that the board camera's rays (all pointing down) never reach a widget and the UI
        // camera's (level) never reach the farm. The UI camera shows the UI's 720 units (UIRoot's height)
        // from in front of the widgets, as NGUI's 2D camera does.
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0f, 21.21f, -21.21f);
        mainCamera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<SVRtsCameraController>();
        Vector3 uiPosition = new Vector3(0f, 10000f, 0f);
        scene[typeof(SVUIManager)].gameObject.layer = LayerMask.NameToLayer("UI");
        scene[typeof(SVUIManager)].transform.position = uiPosition;
        GameObject uiCamera = new GameObject("UI Camera");
        uiCamera.layer = LayerMask.NameToLayer("UI");
        uiCamera.transform.position = uiPosition;
        Camera uiCameraComponent = uiCamera.AddComponent<Camera>();
        uiCameraComponent.orthographic = true;
        uiCameraComponent.orthographicSize = 360f;
        uiCameraComponent.nearClipPlane = -10f;
        uiCamera.AddComponent<UICamera>();

        // The fields that the scene sets on its objects.
        ((SVGameStateManager)scene[typeof(SVGameStateManager)]).defaultGameState = (PlayState)scene[typeof(PlayState)];
        ((SVUIManager)scene[typeof(SVUIManager)]).HudCamera = uiCameraComponent;
        // The scene's dialog list holds the cloud save dialog, which cloud sync finds by its class and opens by name,
        // and the cruise ship's main dialog, opened by its class after a visitor and by name in the cooldown.
        ((SVUIManager)scene[typeof(SVUIManager)]).DialogPrefabs.Add(Resources.Load<SVDialog>("Dialogs/CloudSyncResolve"));
        ((SVUIManager)scene[typeof(SVUIManager)]).DialogPrefabs.Add(Resources.Load<SVDialog>("Dialogs/CruiseShipMain"));

        // The views' fields: the HUD of each state that has one, the doober and its panel, the icon
        // atlas, the timer pick, the pick window and the floating text, prefabs from Resources as the
        // scene references them.
        SVUIManager ui = (SVUIManager)scene[typeof(SVUIManager)];
        ui.DooberPrefab = Resources.Load<GameObject>("UIPrefabFolder/Doober");
        ui.DooberPanel = new GameObject("DooberPanel");
        ui.DooberPanel.transform.SetParent(ui.transform, false);
        ui.DooberPanel.layer = ui.gameObject.layer;
        ui.Atlases.Add(Resources.Load<UIAtlas>("Atlases/IconAtlas"));
        ((PlayState)scene[typeof(PlayState)]).HudPrefab = Resources.Load<GameObject>("HUD/Hud");
        ((VisitState)scene[typeof(VisitState)]).HudPrefab = Resources.Load<GameObject>("HUD/VisitHud");
        ((MiniHudState)scene[typeof(MiniHudState)]).HudPrefab = Resources.Load<GameObject>("HUD/MiniHud");
        ((SVGuitarPickManager)scene[typeof(SVGuitarPickManager)]).PickPrefab = Resources.Load<GameObject>("UIPrefabFolder/GuitarPick");
        ((SVFlyOffTextManager)scene[typeof(SVFlyOffTextManager)]).FlyOffTextPrefab = Resources.Load<GameObject>("UIPrefabs/FlyOffText");
        ((PickWindowManager)scene[typeof(PickWindowManager)]).PickWindowPrefab = Resources.Load<PickWindow>("UIPrefabFolder/PickWindow");

        // The farm's tool windows under the UI, shut until a farm object opens one, and the buttons
        // over an object held for placing.
        GameObject uiObject = scene[typeof(SVUIManager)].gameObject;
        Func<string, GameObject> window = path => NGUITools.AddChild(uiObject, Resources.Load<GameObject>(path));
        SeedDragController seeds = (SeedDragController)scene[typeof(SeedDragController)];
        seeds.SeedWindow = window("UI/CropSeedWindow");
        seeds.HarvestWindow = window("UI/CropHarvestWindow");
        ((MillRecipeDragController)scene[typeof(MillRecipeDragController)]).SeedWindow = window("UI/MillRecipeWindow");
        ((CritterHabitatDragController)scene[typeof(CritterHabitatDragController)]).SeedWindow = window("UI/CritterHabitatFeedWindow");
        ((ObstacleDragController)scene[typeof(ObstacleDragController)]).SeedWindow = window("UI/ObstacleClearWindow");
        ((EntityPlacementController)scene[typeof(EntityPlacementController)]).PlacementUIPrefab = Resources.Load<GameObject>("UIPrefabs/EntityPlacementUI");
    }
}
