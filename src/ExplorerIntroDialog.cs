/*
 * Presents an explorer hero's introduction. initializeWithData looks up the hero by id and passes
 * it to Initialize, which stores it and points the animated model at its UI visual. The HUD is
 * hidden in Start and shown again in OnDestroy, and both steps are skipped while the first-time
 * user experience is active.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;



public class ExplorerIntroDialog : ViewModelBase, IDataInitializer
{
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    [System.NonSerialized]
    public ProtoHero explorer;

    public AttachAndAnimate explorerAttachAndAnimate;
        
    public void initializeWithData(string dialogData)
    {
        ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(dialogData);
        this.Initialize(null, hero);
    }

    public void Start()
    {
        if (!FTUEManager.IsFTUEActive())
        {
            GameProtoActions.ToggleHUD(false, null);
        }
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        // If there are too few parameters, return.
        if (models.Length < REQUIRED_ARGUMENT_COUNT)
        {
            return;
        }

        // Extra models are ignored; only the first one must be a ProtoHero.
        if (!(models[0] is ProtoHero))
        {
            return;
        }
        
        this.explorer = (models[0] as ProtoHero);
        this.explorerAttachAndAnimate.PrefabPath = explorer.visualUI;
    }

    public void OnDestroy()
    {
        if (!FTUEManager.IsFTUEActive())
        {
            GameProtoActions.ToggleHUD(true, null);
        }
    }

    public string coloredName
    {
        get
        {
            string name = ProtoExtensions.GetItemName(explorer);
            // The name is wrapped in color markup. For example, color ff0000 and name Scout give
            // "[ff0000]Scout[-]".
            string coloredName = "[" + explorer.nameColor + "]" + name + "[-]";
            return coloredName;
        }
    }

    public string intro
    {
        get
        {
            // Example - X60_Explorer_ExplorerHWND_intro
            string key = explorer.id + "_intro";
            return ZLoc.T2("Item", key);
        }
    }

    public void close()
    {
        SVDialog dialog = GetComponent<SVDialog>();
        // This expects an SVDialog on the same object.
        dialog.CloseDialog();
    }


}
