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
    };

    static int Main(string[] args)
    {
        int frameLimit = args.Length > 0 ? int.Parse(args[0]) : 2000;
        HostLoop.RegisterScene("Assets/Scenes/Globals.unity", LoadGlobals);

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
    }
}
