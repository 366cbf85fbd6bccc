// Stands in for iTween (MoveTo/MoveBy/ScaleBy driven by a Hashtable of arguments, over virtual time)
// and for the iTween path editor's node list.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutExpo, easeInExpo, easeOutQuad }

    string method;
    Hashtable args;
    float elapsed, delay, time;
    bool running;
    List<Vector3> nodes;
    Vector3 moved;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        // An odd trailing argument is silently dropped here, whereas iTween's Hash logs an error
        // and returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "moveto", args);
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, "moveby", args);
    public static void ScaleBy(GameObject target, Vector3 amount, float time) => Launch(target, "scaleby", Hash("amount", amount, "time", time));

    static void Launch(GameObject target, string method, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.method = method;
        t.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        t.time = t.args.Contains("time") ? Convert.ToSingle(t.args["time"]) : 1f;
        t.delay = t.args.Contains("delay") ? Convert.ToSingle(t.args["delay"]) : 0f;
    }

    string Kind => method == "scaleby" ? "scale" : "move";

    // Starting (after the delay) takes over from a running tween of the same kind on the object.
    void Begin()
    {
        running = true;
        foreach (iTween other in GetComponentsInChildren<iTween>(true))
            if (other != this && other.gameObject == gameObject && other.running && other.Kind == Kind) { other.enabled = false; Destroy(other); }
        if (method == "moveto")
        {
            Vector3 from = transform.position;
            nodes = args["path"] is IEnumerable<Vector3> path ? new List<Vector3>(path) : new List<Vector3> { (Vector3)args["position"] };
            if (nodes[0] != from) nodes.Insert(0, from);
        }
        else if (method == "scaleby")
            nodes = new List<Vector3> { transform.localScale, Vector3.Scale(transform.localScale, (Vector3)args["amount"]) };
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed <= delay) return;
        if (!running) Begin();
        float p = time > 0 ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        float e = Ease(p);
        if (method == "moveby")
        {
            Vector3 to = (Vector3)args["amount"] * e;
            transform.Translate(to - moved);
            moved = to;
        }
        else if (method == "moveto") transform.position = Along(e);
        else transform.localScale = Along(e);
        if (p < 1) return;
        Destroy(this);
        if (args["oncomplete"] is string message)
        {
            GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
            target.SendMessage(message, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }

    float Ease(float p)
    {
        EaseType ease = args["easetype"] is EaseType t ? t : EaseType.easeOutExpo;
        if (p >= 1) return 1;
        return ease == EaseType.easeInExpo ? Mathf.Pow(2, 10 * (p - 1)) : ease == EaseType.easeOutQuad ? p * (2 - p) : 1 - Mathf.Pow(2, -10 * p);
    }

    // the same share of the time for each stretch between nodes
    Vector3 Along(float e)
    {
        if (nodes.Count == 1) return nodes[0];
        float s = e * (nodes.Count - 1);
        int i = Math.Min((int)s, nodes.Count - 2);
        // The path is a chain of straight stretches in this stub, where iTween follows a
        // Catmull-Rom curve through the nodes.
        return Vector3.Lerp(nodes[i], nodes[i + 1], s - i);
    }
}

public class iTweenPath : MonoBehaviour
{
    public List<Vector3> nodes = new List<Vector3>();
}
