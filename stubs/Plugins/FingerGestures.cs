// Stands in for FingerGestures: the event and gesture classes the game's handlers take, and the start's tap
// (finger down and up go to every active object that handles them, the tap to the touched object).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum FingerHoverPhase { Enter, Exit }
public enum ContinuousGesturePhase { None, Started, Ended }

public abstract class FingerEvent
{
    public GameObject Selection { get; set; }
    public Vector2 Position { get; set; }
    public RaycastHit Hit { get; set; }
}
public class FingerDownEvent : FingerEvent { }
public class FingerUpEvent : FingerEvent { }
public class FingerHoverEvent : FingerEvent { public FingerHoverPhase Phase { get; set; } }

public abstract class Gesture { public Vector2 Position { get; set; } }
public abstract class ContinuousGesture : Gesture { public ContinuousGesturePhase Phase { get; set; } }
public class DragGesture : ContinuousGesture { public Vector2 DeltaMove { get; set; } }
public class TapGesture : Gesture { }

public static class FingerGestures
{
    public static void Tap(GameObject go)
    {
        RaycastHit hit = new RaycastHit { point = go.transform.position };
        Send("OnFingerDown", new FingerDownEvent { Selection = go, Hit = hit });
        Send("OnFingerUp", new FingerUpEvent { Selection = go, Hit = hit });
        if (go.activeInHierarchy) go.SendMessage("OnTap", new TapGesture(), SendMessageOptions.DontRequireReceiver);
    }

    // The game's finger handlers sit on global objects and look at e.Selection.
    static void Send(string message, FingerEvent e)
    {
        var targets = new List<GameObject>();
        foreach (GameObject root in Engine.Roots)
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(false))
                if (!targets.Contains(mb.gameObject) && Handles(mb.GetType(), message)) targets.Add(mb.gameObject);
        foreach (GameObject g in targets)
            if (g.activeInHierarchy) g.SendMessage(message, e, SendMessageOptions.DontRequireReceiver);
    }

    static bool Handles(Type t, string method)
    {
        for (; t != typeof(MonoBehaviour); t = t.BaseType)
            if (t.GetMember(method, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Length > 0)
                return true;
        return false;
    }
}
