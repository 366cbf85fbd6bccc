/*
 * Shows and hides the ting panel. On show_ting_info_1 it groups tile indices by their non-zero fan
 * value. It then lays out the head, and each group's tiles followed by a fan label, left to right
 * at elementWide spacing, taking tiles, labels and remaining-count markers from the "Tiles" pool.
 * Each tile's count marker gets a texture chosen through AppGameData's NoDealTileIndexs. On
 * hide_ting_info, active children of the three containers go back to the pool and the panel is
 * hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TingInfo : MonoBehaviour {
    public float elementWide = 3;
    public Vector2 iconSize;
    public Vector2 tileSize;
    public string tingAnim;

    public GameObject tiles;
    public GameObject leftCnts;
    public GameObject BK;
    public GameObject head;
    public GameObject tingFan;
    public GameObject Double;

    public Vector3 fanOffset;
    public Vector3 leftCntOffset;
    public Vector3 leftCntScale;
    public Vector3 tileScale;

    private GameObject tilePrefab;
    private GameObject fanPrefab;
    private GameObject leftCntPrefab;
    private List<Texture2D> leftCntTexs;

    void Awake()
    {
        Messenger.AddListener<LocalGameAgent.CallData>("show_ting_info_1", onShowTing);
        Messenger.AddListener("hide_ting_info", onHideTing);
        
        tilePrefab = Resources.Load("Perfabs/majiang_ThreeUV_high") as GameObject;
        fanPrefab = Resources.Load("Perfabs/TingFanWords") as GameObject;
        leftCntPrefab = Resources.Load("Perfabs/LeftCnt") as GameObject;

        leftCntTexs = new List<Texture2D>();

        // Loads count textures named 0 to 4, so NoDealTileIndexs values must lie in that range.
        for (int i=0; i<5; i++)
        {
            Texture2D tex = Resources.Load<Texture2D>("Model/Texture/Diffuse/" + i);
            leftCntTexs.Add(tex);
        }
    }

    private void setVisiable(bool visiable)
    {
        tiles.SetActive(visiable);
        leftCnts.SetActive(visiable);
        BK.SetActive(visiable);
        head.SetActive(visiable);
        tingFan.SetActive(visiable);
    }

    private void onShowTing(LocalGameAgent.CallData data)
    {
        setVisiable(true);
        List<int> fans = data.callFans;
        string fanText = MiniJSON.Json.Serialize(fans);
        Debug.Log("fan list : " + fanText);
        Dictionary<int, ArrayList> key2List = new Dictionary<int, ArrayList>();
        // n counts layout slots: one for the head, two for each new fan value (its first tile and
        // its label), and one for each further tile with that value. For example, fans [0, 3, 3,
        // 5] give n = 1 + 2 + 1 + 2 = 6.
        int n = 1;
        for (int i = 0; i < fans.Count; ++i) {
            int fan = fans[i];
            // A fan value of 0 leaves that index out of the display.
            if (fan == 0)
                continue;

            ArrayList al = null;
            if (key2List.TryGetValue(fan, out al)) {
                // The index i in fans becomes the tile face shown for this entry.
                al.Add(i);
                n++;
            } else {
                al = new ArrayList();
                al.Add(i);
                key2List.Add(fan, al);
                n += 2;
            }
        }

        resetShow(key2List, n);
    }

    private void resetShow(Dictionary<int, ArrayList> info, int elemNum)
    {
        // Integer division halves elemNum before scaling; 6 slots with elementWide 3 give w = 9,
        // so the slots run from x = -9 to x = 6.
        float w = (elemNum / 2) * elementWide;
        int k = 0;
        Vector3 pos = new Vector3(-w + k * elementWide, 2, 0.3f);
        k++;
        head.transform.localPosition = pos;
        // Dictionary order decides the group order; each group is its tiles followed by its fan
        // label.
        foreach (KeyValuePair<int, ArrayList> pair in info) {
            for (int j = 0; j < pair.Value.Count; ++j) {
                Vector3 tipos = new Vector3(-w + k * elementWide, 0, 0);
                GameObject ti = createInfoTile(tipos, (int)pair.Value[j]);
                ti.GetComponent<Animator>().SetBool(tingAnim, true);
                k++;
            }
            Vector3 fanpos = new Vector3(-w + k * elementWide, 0, 0);
            createFan(fanpos, pair.Key);
            k++;
        }
    }

    private GameObject createFan(Vector3 pos, int fanNum)
    {
        Transform fantrans = PathologicalGames.PoolManager.Pools["Tiles"].Spawn(fanPrefab.transform);
        GameObject fan = fantrans.gameObject;
        // The label text is the fan number followed by FanEnum.fanWords, drawn in orange.
        fan.GetComponent<TextMesh>().text = fanNum + FanEnum.fanWords;
        fan.GetComponent<TextMesh>().color = new Color(255f/255, 153f/255, 0);
        fan.transform.parent = this.tingFan.transform;
        fan.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
        fan.transform.localPosition = pos + fanOffset;
        return fan;
    }

    private GameObject createInfoTile(Vector3 pos, int face)
    {
        
        Transform tileTrans = PathologicalGames.PoolManager.Pools["Tiles"].Spawn(tilePrefab.transform);

        GameObject tile = tileTrans.gameObject;

        
        // Pooled tiles have their Animator and shadow turned off and are scaled to tileScale for
        // the panel; onHideTing turns these back on before despawning.
        setShowTileMode(tile, false);
        tile.transform.parent = this.tiles.transform;
        tile.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 180));
        tile.transform.localPosition = pos;
        
        // -1 maps to face 0, and non-negative values wrap into 0 to 15; for example, 18 becomes 2.
        if (face == -1)
            face = 0;

        face %= 16;

        tile.GetComponent<TileObj>().updateFaceMtl(face ,false);
        
        // The face selects an index into the five count textures.
        int ind = AppGameData.getInstance().NoDealTileIndexs[face];
        Transform cnttrans = PathologicalGames.PoolManager.Pools["Tiles"].Spawn(leftCntPrefab.transform);

        // Sets the texture on the marker's material, then places the marker at the tile's slot
        // plus leftCntOffset.
        cnttrans.renderer.materials[0].mainTexture = leftCntTexs[ind];
        cnttrans.parent = this.leftCnts.transform;
        cnttrans.localScale = leftCntScale;
        cnttrans.localPosition = pos + leftCntOffset;
        cnttrans.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        cnttrans.gameObject.SetActive(true);

        return tile;
    }

    //简单地设置某些组件的active属性
    private void setShowTileMode(GameObject tile, bool active)
    {
        tile.GetComponent<Animator>().enabled = active;
        tile.GetComponent<FS_ShadowSimple>().enabled = active;

        // true restores unit scale for use outside the panel; false applies the panel's tileScale.
        if (active == true) {
            tile.transform.localScale = new Vector3(1, 1, 1);
        } else {
            tile.transform.localScale = this.tileScale;
        }
        
    }

    
    private void onHideTing()
    {
        
        foreach (Transform t in tiles.transform) {
            if (t.gameObject.activeSelf) {
                // Restores full scale, the Animator and the shadow before the tile goes back to
                // the shared pool, undoing what createInfoTile changed.
                setShowTileMode(t.gameObject, true);
                PathologicalGames.PoolManager.Pools["Tiles"].Despawn(t.transform);
            }
        }
        foreach (Transform t in tingFan.transform) {
            if (t.gameObject.activeSelf) {
                PathologicalGames.PoolManager.Pools["Tiles"].Despawn(t.transform);
            }
        }
        foreach (Transform t in leftCnts.transform) {
            if (t.gameObject.activeSelf) {
                PathologicalGames.PoolManager.Pools["Tiles"].Despawn(t.transform);
            }
        }

        // The containers are hidden last, after their children have been returned.
        setVisiable(false);

    }
}
