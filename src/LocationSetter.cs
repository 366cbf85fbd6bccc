// TV remote focus: gives objects UIButtonKeys + GUIEffect, links each to its nearest neighbour per arrow direction, focuses one.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocationSetter
{
    /// <summary>
    /// Existing UIButtonKeys and GUIEffect components are reused, so calling this again on the same
    /// object only changes the effect type.
    /// </summary>
    public static UIButtonKeys addChooseFocus(GameObject obj, GUIEffectType type)
    {
        UIButtonKeys keys = obj.GetComponent<UIButtonKeys>();
        if (!keys)
            keys = obj.AddComponent<UIButtonKeys>();
        GUIEffect effect = obj.GetComponent<GUIEffect>();
        if (!effect)
            effect = obj.AddComponent<GUIEffect>();
        effect.effType = type;
        return keys;
    }

    public static void initLocation(GameObject first, ArrayList objects, GUIEffectType type)
    {
        List<UIButtonKeys> keys = new List<UIButtonKeys>();
        // Null or destroyed entries are skipped. Every entry must be a GameObject, or the foreach
        // cast throws.
        foreach (GameObject go in objects)
        {
            if (go)
                keys.Add(addChooseFocus(go, type));
        }
        foreach (UIButtonKeys k in keys)
        {
            // Neighbours are found from world positions. A direction with nothing inside its cone
            // gets null and has no link.
            k.selectOnRight = Nearest(k, keys, Vector3.right);
            k.selectOnLeft = Nearest(k, keys, -Vector3.right);
            k.selectOnUp = Nearest(k, keys, Vector3.up);
            k.selectOnDown = Nearest(k, keys, -Vector3.up);
        }
        // When no first object is given, focus goes to the first usable object. If there was none,
        // selectedObject is set to null.
        if (!first && keys.Count > 0)
            first = keys[0].gameObject;
        UICamera.selectedObject = first;
    }

    // the closest object lying within 45 degrees of dir
    static UIButtonKeys Nearest(UIButtonKeys from, List<UIButtonKeys> keys, Vector3 dir)
    {
        UIButtonKeys best = null;
        float bestScore = float.MaxValue;
        foreach (UIButtonKeys k in keys)
        {
            Vector3 d = k.transform.position - from.transform.position;
            float along = Vector3.Dot(d, dir);
            float across = (d - dir * along).magnitude;
            // along <= 0 drops objects behind or level with from. across > along drops any object
            // more than 45 degrees off dir.
            if (k == from || along <= 0 || across > along)
                continue;
            // Sideways distance costs double. For dir right, an object 10 ahead and 2 up scores 14
            // and beats one 6 ahead and 5 up, which scores 16.
            float score = along + 2 * across;
            if (score < bestScore)
            {
                best = k;
                bestScore = score;
            }
        }
        return best;
    }
}
