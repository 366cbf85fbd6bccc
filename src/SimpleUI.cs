/*
 * Shows an on-screen FPS and resolution readout and, at startup, moves one control point of a
 * camera path to a position computed from the UI width in virtual units. Update counts frames and
 * periodically turns the count into a rate, which OnGUI prints when showFPS is set. The static
 * width, height and aspect helpers all read the UIRoot found in Start, so they return 0 until
 * Start has run. The linear camera formulas take that width as their only input.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleUI : MonoBehaviour {
    /// <summary>
    /// Seconds of real time over which frames are counted before the FPS value is recomputed.
    /// </summary>
    public float f_UpdateInterval = 0.5F;//fps刷新间隔时间

    public GUIStyle style;
    public GameObject cameraPathsObj;
    public float origFOV;
    private float f_LastInterval;
    private int i_Frames = 0;
    private float f_Fps;
    public bool showFPS;

    /// <summary>
    /// Static so the public static helpers can reach it; it holds whatever the most recently
    /// started instance found.
    /// </summary>
    private static UIRoot uiRoot;
    private List<CameraPathBezier> cameraPaths;

    void Start()
    {
        // Asks the engine to run at 30 frames per second, so the FPS readout normally stays near
        // that value.
        Application.targetFrameRate = 30;

        f_LastInterval = Time.realtimeSinceStartup;
        i_Frames = 0;
        
        uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();

        cameraPaths = new List<CameraPathBezier>();
        // Each direct child of cameraPathsObj that carries a CameraPathBezier is collected;
        // children without one are skipped.
        foreach (Transform path in cameraPathsObj.transform) {
            CameraPathBezier cpb = path.GetComponent<CameraPathBezier>();
            if (null == cpb)
                continue;
            cameraPaths.Add(cpb);

            // The first child of each path is skipped, so only the later children are checked for
            // the control point to move.
            bool isFirst = true;
            foreach (Transform cp in cpb.transform) {
                if (isFirst) {
                    isFirst = false;
                    continue;
                }
                // Only the child named "bezier control point 2" under the path named "CameraPath"
                // is moved; its X is pinned to 0, and Y and Z follow the active UI width.
                if (path.name == "CameraPath" && cp.name == "bezier control point 2") {
                    cp.transform.localPosition = new Vector3(0, 
                        getGameCameraPosY(getActiveUIWidth()), 
                        getGameCameraPosZ(getActiveUIWidth()));
                }
            }
        }
    }

    // fov表示垂直方向的角度
    // 保证竖直方向的野不变，使水平方向的视野变多
    private static float getActiveFOV(float oldFov)
    {
        // The returned FOV shrinks as the active width, and with it the zoom factor, grows.
        return oldFov / getGameCameraZoomFactor(getActiveUIWidth());
    }

    private static float getGameCameraPosY(float activeWidth)
    {
        return 158.336f    - 0.05452f     * activeWidth;
    }
    
    private static float getGameCameraPosZ(float activeWidth)
    {
        return -144.87383f + 0.04206f     * activeWidth;
    }
    
    private static float getGameCameraZoomFactor(float activeWidth)
    {
        return activeWidth * 0.0006254724f + 0.19819349f;
    }

    private static float getGameCameraRotateX(float activeWidth)
    {
        return activeWidth       *0.00625f       + 37;
    }

    //getActiveUIAspect
    public static float getActiveUIAspect()
    {
        int width = getActiveUIWidth();
        int height = getActiveUIHeight();
        // When uiRoot is missing, both helpers return 0, so this gives 0f/0f, which is NaN.
        return (float)width / (float)height;
    }
    //getActiveUIWidth
    public static int getActiveUIWidth()
    {
        if (null == uiRoot) {
            return 0;
        }
        // Converts screen pixels to UI units through the UIRoot's active height. For example,
        // activeHeight 720 on a 1280x720 screen gives 1 unit per pixel and a width of 1280, and a
        // 2560x1440 screen gives 0.5 and the same 1280.
        float uiUnitsPerPixel = (float)uiRoot.activeHeight / (float)Screen.height;
        return Mathf.CeilToInt(Screen.width * uiUnitsPerPixel);
    }
    //getActiveUIHeight
    public static int getActiveUIHeight()
    {
        if (null == uiRoot) {
            return 0;
        }
        return uiRoot.activeHeight;
    }

    void OnGUI()
    {
        string fps_str = string.Empty;

        if (showFPS) {   
            // Four lines: the FPS to two decimals, the device's current resolution, the UI size in
            // virtual units, and its aspect ratio.
            fps_str = fps_str + f_Fps.ToString("f2") + "\n"
                + Screen.currentResolution.width + "*" + Screen.currentResolution.height + "\n"
                + getActiveUIWidth() + "*" + getActiveUIHeight() + "\n"
                + getActiveUIAspect();
            GUI.Label(new Rect(0, 0f, 300f, 50f), fps_str, style);
        }
    }

	void Update () 
    {   
        //FPS
        i_Frames++;
        // Real time is used, so Time.timeScale does not affect the rate; for example, 15 frames
        // over 0.5 s gives 30.
        if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
        { 
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
        }       
	}
}
