/*
 * Controls the materials and colour prompts of one tile. updateFaceMtl builds per-face light and
 * dark materials and per-name back materials, caches them in static dictionaries shared by all
 * tiles, and then assigns back plus light face. blackTile and lightTile reuse those caches, so
 * they depend on updateFaceMtl having already run for the tile's face and the current back name.
 * setPromptColor tints the face, optionally pulsing it in a coroutine, and clearPromptColor
 * restores the status saved before the first prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum TileFaceStatus
{
    Black = 0,
    Light,
	ColorPrompt
}

public class TileObj : MonoBehaviour
{
    public TileFaceStatus faceStatus;
    public int tileID ;
    public int tileFace ;

    public Color blackColor;
    public Color lightColor;

    // for color prompt
    public Color chiPromptColor;
    public Color pengPromptColor;
    public Color gangPromptColor;
    private Color promptColor;

    /// <summary>
    /// Saved on the first prompt so clearPromptColor can return to it; later prompts do not
    /// overwrite it.
    /// </summary>
    public TileFaceStatus faceStatusBeforeColored;

    private bool pulsing;
    public AnimationCurve pulseCurve;
    public float pulseT;

    /// <summary>
    /// Static caches keyed by face index and shared by all tiles, so each face material is created
    /// once.
    /// </summary>
    static Dictionary<int, Material> lightMatDict = new Dictionary<int, Material>();
    static Dictionary<int, Material> blackMatDict = new Dictionary<int, Material>();
    /// <summary>
    /// Keyed by the back material name read from GameController.
    /// </summary>
    static Dictionary<string, Material> backMatDict = new Dictionary<string, Material>();

    private SelectedState _selectState;
    public string qdDebug = "undef";

    void Awake()
    {
        _selectState = SelectedState.UNDEFINE;
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        // Copies the GameModel's origin position, replacing the (1, 1, 1) field initialiser.
        originPos = new Vector3(gm.selfOriginPos.x, gm.selfOriginPos.y, gm.selfOriginPos.z);
    }

	void Start () {
	}

    public Vector3 originPos = new Vector3(1, 1, 1);
    public SelectedState Select
    {
        get
        {
            return _selectState;
        }
        set
        {
            _selectState = value;
        }
    }

    public void updateFaceMtl(int face ,bool hilight = false)
    {
        
        Material lightMat;
        if (!TileObj.lightMatDict.ContainsKey(face))
        {
            // Texture files are numbered from 1, so face 0 loads b_1.
            string path1 = "Model/Texture/Diffuse/b_" + (face + 1);
            string path2 = "Model/Texture/Normal/b_" + (face + 1) + "_normal";
            // Copies the current face material in slot 1, so its shader settings carry over to the
            // new textures.
            Material mat = new Material(renderer.materials[1]);
            mat.mainTexture = Resources.Load(path1) as Texture;
            mat.SetTexture("_BumpMap", Resources.Load(path2) as Texture);

            mat.color = lightColor;

            TileObj.lightMatDict[face] = mat;

            // The dark variant clones the lit one and changes only its colour, so both
            // dictionaries gain a face together.
            Material blackMat = new Material(mat);
            blackMat.color = blackColor;
            blackMatDict[face] = blackMat;
            
        }

        lightMat = TileObj.lightMatDict[face];
        
        // choose back
        GameController gc = Singleton.getInstance("GameController") as GameController;

        string mtlName = gc.BackMtlName;

        if (!TileObj.backMatDict.ContainsKey(mtlName))
        {
            string path = "Model/Texture/Materials/" + gc.BackMtlName;
            Material backMat = Resources.Load(path) as Material;
            TileObj.backMatDict[mtlName] = backMat;
        }

        Material backMtl = TileObj.backMatDict[mtlName];
        // back & face
        renderer.materials = new Material[] { backMtl, lightMat };

        faceStatus = TileFaceStatus.Light;
    }

    // back & face
    public void blackTile()
    {
        qdDebug = "black";

        GameController gc = Singleton.getInstance("GameController") as GameController;
        
        string mtlName = gc.BackMtlName;
        
        // A dictionary lookup throws if this back name or tileFace is not cached yet, so
        // updateFaceMtl must have run first.
        renderer.materials = new Material[] { TileObj.backMatDict[mtlName], TileObj.blackMatDict[tileFace] };

        faceStatus = TileFaceStatus.Black;
    }

    // back & face
    public void lightTile()
    {
        qdDebug = "light";
        
        GameController gc = Singleton.getInstance("GameController") as GameController;
        
        string mtlName = gc.BackMtlName;
        renderer.materials = new Material[] { TileObj.backMatDict[mtlName], TileObj.lightMatDict[tileFace] };

        faceStatus = TileFaceStatus.Light;
    }

    private IEnumerator Pulse()
    {
        float startTime = Time.time;
        // The do/while tints at least one frame; clearing pulsing ends the loop after the current
        // frame.
        do {
            // Keeps only the fractional part, so the curve repeats every pulseT seconds; 2.3 s
            // with pulseT 1 evaluates the curve at 0.3.
            float par = (Time.time - startTime) / pulseT;
            par = par - Mathf.FloorToInt(par);
            par = pulseCurve.Evaluate(par);
            // Blends from the lit colour toward the prompt colour by the curve value.
            renderer.materials[1].color = Color.Lerp(lightColor, promptColor, par);

            MyHighLight myHighLight = this.gameObject.GetComponent<MyHighLight>();
            if (myHighLight == null) {
                myHighLight = this.gameObject.AddComponent<MyHighLight>();
            }
            // A MyHighLight is added if missing and reinitialised every frame, so it follows the
            // changing face colour.
            myHighLight.ReinitMaterials();
            yield return new WaitForEndOfFrame();
        }
        while (pulsing);
    }

    private Color promptColorByType(ColorPromptType type)
    {
        switch(type) {
            case ColorPromptType.Chi:
                return chiPromptColor;
            case ColorPromptType.Peng:
                return pengPromptColor;
            case ColorPromptType.Gang:
                return gangPromptColor;
            default:
                // Any other prompt type falls back to the lit colour.
                return lightColor;
        }
    }

    public void setPromptColor(ColorPromptType type, bool pulse)
    {
        // Only the first of consecutive prompts records the earlier status, so chained prompts
        // still restore the original one.
        if (faceStatus != TileFaceStatus.ColorPrompt) {
            faceStatusBeforeColored = faceStatus;
        }
        faceStatus = TileFaceStatus.ColorPrompt;

        pulsing = pulse;

        promptColor = promptColorByType(type);

        if (pulse) {
            // Started by name; the loop ends only through the pulsing flag.
            StartCoroutine("Pulse");
        } else {
            renderer.materials[1].color = promptColor;

            MyHighLight myHighLight = this.gameObject.GetComponent<MyHighLight>();
            // In the static case an existing highlight is refreshed, but none is added.
            if (myHighLight != null) {
                myHighLight.ReinitMaterials();
            }
        }

    }

    public void clearPromptColor()
    {
        if (faceStatus != TileFaceStatus.ColorPrompt)
            return;

        // Restores the saved status and reapplies its materials, which also replaces the tinted
        // face.
        faceStatus = faceStatusBeforeColored;

        pulsing = false;

        if (faceStatus == TileFaceStatus.Black)
            blackTile();
        else if (faceStatus == TileFaceStatus.Light)
            lightTile();


        MyHighLight myHighLight = this.gameObject.GetComponent<MyHighLight>();
        if (myHighLight != null) {
            // Removes any highlight added while the prompt was shown.
            Destroy(myHighLight);
        }
    }
}
