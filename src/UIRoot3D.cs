// The 3D scene behind the UI; the task-complete pop-up fogs it.
using System.Collections;
using UnityEngine;

public class UIRoot3D : MonoBehaviour {
    public bool fogIsOn;

    /// <summary>
    /// Each routine only sets the flag, then ends one frame later.
    /// </summary>
    public IEnumerator ApplyFog()
    {
        fogIsOn = true;
        yield return null;
    }

    public IEnumerator DisableFog()
    {
        fogIsOn = false;
        yield return null;
    }
}
