using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: the objects that the game's scene would hold, with the game's real components,
/// their references and the values the scene sets. Art is blank placeholders.
/// Each area is in a file of its own: Scene.Core.cs, Scene.World.cs, Scene.Windows.cs.
/// </summary>
public static partial class Scene {
    private static GameObject controllers;
    private static GameObject canvas;
    private static GameObject world;

    public static void Build() {
        EngineHost.Loading = true;
        controllers = new GameObject("Controllers");
        world = new GameObject("World");
        canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        BuildCore();
        BuildWorld();
        BuildWindows();
        WireCore();
        WireWorld();
        WireWindows();
    }

    /// <summary>A child object, with the components of the given types added in order.</summary>
    private static GameObject Child(GameObject parent, string name, params Type[] components) {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (Type type in components) {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>A child object holding one component of type T.</summary>
    private static T Make<T>(GameObject parent, string name) where T : Component {
        return Child(parent, name).AddComponent<T>();
    }

    private static Text Label(GameObject parent, string name) {
        return Make<Text>(parent, name);
    }

    private static Sprite Blank(string name) {
        return Sprite.Create(name, 100, 100);
    }

    private static AnimationClip Clip(string name, float length, params (float time, string method)[] events) {
        AnimationClip clip = new AnimationClip(name, length);
        foreach (var e in events) {
            clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.method });
        }
        return clip;
    }

    /// <summary>An Animator holding the named states, each of the given length.</summary>
    private static Animator Animator(GameObject go, float length, params string[] states) {
        Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        foreach (string state in states) {
            animator.AddClip(new AnimationClip(state, length));
        }
        return animator;
    }
}
