// The start: does the host's part of what Unity does for this game, and no more. It hands the engine
// stand-in the contents of the scene that the code loads (Globals: the manager objects that scene
// holds), creates the bootstrap object with SVBootstrap on it and runs frames until the startup
// sequence reports Finished or the frame limit passes. What the game logs goes to the console.
using System;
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
        typeof(SVParticleEffectManager), typeof(SVQuestManager), typeof(SVRtsCameraController),
        typeof(SVSpecialEventManager), typeof(SVTouchManager), typeof(SeafarerManager),
        typeof(SeedDragController), typeof(SelfDestructingItems), typeof(SharedInstanceManager),
        typeof(SiloManager), typeof(SkinnedBakeManager), typeof(SocialBoostManager),
        typeof(SocialCenterCacheManager), typeof(SocialCenterNewsManager), typeof(SocialGiftManager),
        typeof(SocialHelpManager), typeof(SocialManager), typeof(ThemedContentManager),
        typeof(ToolInteractController), typeof(TradingManager), typeof(TreasureHuntingMode),
        typeof(TuningManager), typeof(TwitterManager), typeof(VaultManager), typeof(VilleRewardManager),
        typeof(VisitorSpawnController), typeof(WelcomeWagonManager), typeof(WorkshopManager),
        typeof(PlayState), typeof(EditState), typeof(MarketState), typeof(MarketPlacementState),
        typeof(MiniHudState), typeof(VisitState), typeof(ForcedMarketState), typeof(ForcedQuestFlowState),
    };

    static int Main(string[] args)
    {
        int frameLimit = args.Length > 0 ? int.Parse(args[0]) : 5000;
        HostLoop.RegisterScene("Assets/Scenes/Globals.unity", LoadGlobals);
        // The startup milestones, and what the loading screen would show.
        SVTimers.OnTimerMilestone += (name, group, extra, milliseconds) =>
            Debug.Log(string.Format("[frame {0}] {1}: {2}", Time.frameCount, group, name));
        SVStartupManager.LoadingScreenProgressFunc = (locKey, progress, replacements) =>
            Debug.Log(string.Format("[frame {0}] {1} {2:P0}", Time.frameCount, locKey, progress));

        // The first scene: the bootstrap object, and the intro that it plays on a first run.
        new GameObject("FirstTimeIntroSequence").AddComponent<FirstTimeIntroSequence>();
        GameObject bootstrapObject = new GameObject("SVBootstrap");
        SVBootstrap bootstrap = bootstrapObject.AddComponent<SVBootstrap>();
        // A serialized array in a scene is never null; these lists are empty in the scene.
        bootstrap.SceneNames = new string[0];
        bootstrap.lowResWhitelist = new string[0];
        bootstrap.highResWhitelist = new string[0];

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

    static void LoadGlobals()
    {
        foreach (Type manager in GlobalsScene)
        {
            new GameObject(manager.Name).AddComponent(manager);
        }

        // The views' fields: the HUD of each state that has one, the doober and its panel, the icon
        // atlas, the timer pick and the pick window, prefabs from Resources as the scene references them.
        SVUIManager ui = GameObject.FindObjectOfType<SVUIManager>();
        ui.DooberPrefab = Resources.Load<GameObject>("UIPrefabFolder/Doober");
        ui.DooberPanel = new GameObject("DooberPanel");
        ui.DooberPanel.transform.parent = ui.transform;
        ui.Atlases.Add(Resources.Load<UIAtlas>("Atlases/IconAtlas"));
        GameObject.FindObjectOfType<PlayState>().HudPrefab = Resources.Load<GameObject>("HUD/Hud");
        GameObject.FindObjectOfType<VisitState>().HudPrefab = Resources.Load<GameObject>("HUD/VisitHud");
        GameObject.FindObjectOfType<MiniHudState>().HudPrefab = Resources.Load<GameObject>("HUD/MiniHud");
        GameObject.FindObjectOfType<SVGameStateManager>().defaultGameState = GameObject.FindObjectOfType<PlayState>();
        GameObject.FindObjectOfType<SVGuitarPickManager>().PickPrefab = Resources.Load<GameObject>("UIPrefabFolder/GuitarPick");
        GameObject.FindObjectOfType<PickWindowManager>().PickWindowPrefab = Resources.Load<PickWindow>("UIPrefabFolder/PickWindow");
    }
}
