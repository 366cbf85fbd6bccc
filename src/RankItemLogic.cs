/*
 * Shows one ranking row. SetRankData stores the entry and its rank and marks the row dirty. Update
 * then fills the labels on the next frame and either shows the default face or asks TextureFetcher
 * for the avatar. setTexture is the fetch callback and hides the loading circle.
 */
using UnityEngine;

public class RankItemLogic : MonoBehaviour {
    UILabel labelPrimary;
    UILabel labelValue;

    public UnityEngine.Texture defaultFace;

    UITexture texAvatar;
    UILabel labelRank;

    GameObject loadingCircle;

    int rank;
    RankData data;
    bool dirty;

	void Start() {
        labelPrimary = transform.FindChild("Label - Primary").GetComponent<UILabel>();
        labelValue = transform.FindChild("Label - Value").GetComponent<UILabel>();
        labelRank = transform.FindChild("RankNum/Label - Num").GetComponent<UILabel>();
        texAvatar = transform.FindChild("Avatar").GetComponent<UITexture>();
        loadingCircle = transform.FindChild("Loading").gameObject;
        // Update reads data, so SetRankData must have run before the first Update.
        dirty = true;
    }

    void Update() {
        if (dirty) {
            labelPrimary.text = data.name;
            labelValue.text = data.value;
            labelRank.text = rank.ToString();
            
            // A null or empty face URL shows the default face at once, with no fetch.
            if (data.faceURL == null || data.faceURL == string.Empty) {
                texAvatar.mainTexture = defaultFace;
                loadingCircle.SetActive(false);
                
            } else {
				TextureFetcher.Instance().Fetch(URLs.getFullFaceURL(data.faceURL), setTexture);
            }
            dirty = false;
        }
    }

    /// <summary>
    /// A null texture from the fetcher falls back to the default face.
    /// </summary>
    void setTexture(Texture2D t) {
        if (null != t) {
            texAvatar.mainTexture = t;
        } else {
            texAvatar.mainTexture = defaultFace;
        }
        
        loadingCircle.SetActive(false);
    }

    public void SetRankData(RankData v, int r) {
		rank = r;
        data = v;
        dirty = true;
    }
}
