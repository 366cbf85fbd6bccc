// Stands in for the smaller plug-ins and SDKs: HighlightingSystem, Camera Path, Fast Shadows, PoolManager,
// Umeng analytics and the YouChang SDK. Effects that only change rendering do nothing here.
using System.Collections.Generic;
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    public void OccluderOn() { }
    public void OccluderOff() { }
    public void FlashingOn(Color color1, Color color2, float freq) { }
    public void FlashingOff() { }
    public void ReinitMaterials() { }
}

public class CameraPathBezier : MonoBehaviour { }
public class CameraPathBezierControlPoint : MonoBehaviour { }

public class CameraPathBezierAnimator : MonoBehaviour
{
    public enum modes { once, reverse }
    public modes mode;
    public float pathTime;
    public void Play() { }
}

public class FS_ShadowSimple : MonoBehaviour { }

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();
        public SpawnPool this[string key] => pools.TryGetValue(key, out SpawnPool p) ? p : pools[key] = new SpawnPool();
    }

    // Spawn reuses a despawned copy of the prefab (or makes one) and activates it; Despawn deactivates it.
    public sealed class SpawnPool
    {
        readonly List<(Transform prefab, Transform copy)> idle = new List<(Transform, Transform)>();
        readonly Dictionary<Transform, Transform> copies = new Dictionary<Transform, Transform>();

        public Transform Spawn(Transform prefab)
        {
            idle.RemoveAll(x => !x.copy);
            int i = idle.FindIndex(x => x.prefab == prefab);
            Transform t;
            if (i >= 0) { t = idle[i].copy; idle.RemoveAt(i); }
            else t = ((GameObject)Object.Instantiate(prefab.gameObject)).transform;
            t.gameObject.SetActive(true);
            copies[t] = prefab;
            return t;
        }

        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
            if (copies.Remove(instance, out Transform prefab)) idle.Add((prefab, instance));
        }
    }
}

namespace Umeng
{
    public class Analytics
    {
        /// <summary>
        /// Each of these calls only writes a log line, and nothing is sent to the analytics service
        /// as the real SDK would.
        /// </summary>
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Debug.Log("Umeng start: appKey " + appKey + ", channel " + channelId);
        public static void Event(string eventId) => Debug.Log("Umeng event: " + eventId);
        public static void Event(string eventId, string label) => Debug.Log("Umeng event: " + eventId + " (" + label + ")");
    }
}

namespace YouChangSDK
{
    public class MySDKDll { }
}
