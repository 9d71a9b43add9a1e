// The program's start: plays the engine's part and no more. It builds the first scene with what the
// boot code looks up there and runs the engine's frame loop on the game's assembly.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
    public const string FirstScene = "KRLegendsMetaGame";
    private const int DefaultFrames = 600;

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : DefaultFrames;
        Engine.Scenes.Add(new KeyValuePair<string, Action>(FirstScene, BuildFirstScene));
        Engine.Run(FirstScene, frames, typeof(MetaGameScene).Assembly);
        return Engine.ExitCode;
    }

    // The first scene as a built game holds it: the canvas of its loading screen and the MetaGameScene
    // component, set up for a build (not the editor).
    public static void BuildFirstScene()
    {
        new GameObject("Canvas").AddComponent<Canvas>();
        var scene = new GameObject("MetaGameScene").AddComponent<MetaGameScene>();
        scene.isFromEditor = false;
    }
}
