/*
 * Adds a selection highlight to an NGUI control: OnSelect turns it on or off, the first turn-on
 * creates a sliced UISprite on the same object sized to the control, and later calls only toggle
 * that sprite's enabled flag.
 */
using UnityEngine;

public class GUIEffect : MonoBehaviour {
    private UISprite highLight;

	public GUIEffectType effType = GUIEffectType.normal;
	void OnSelect(bool isSelect)   
	{
        Debug.Log("in onHover isSelect is:"+isSelect+gameObject);
        if (isSelect)
        {
            this.setHighLight();
        }
        else
        { 
            this.closeHighLight();
        }
		
    }

    public void setHighLight() {
        // Measured before any highlight sprite is added, so the size comes from the control's own
        // components and not from the highlight.
        Vector3 range = this.getRangeSize();
        if (highLight)
        {
            Debug.Log("trun on light");
            highLight.enabled = true;
        }
        else
        {
            Debug.Log("set light");
            highLight = gameObject.AddComponent<UISprite>();

			UIAtlas uiAtlas = Resources.Load("UI_Texture/TableUI/TableUI", typeof(UIAtlas)) as UIAtlas;

			if (!uiAtlas)
			{
				Debug.Log("conv Textrue error!");
			}
			highLight.atlas = uiAtlas;
			
			// The sprite is first picked from effType; specific object names below then override
			// it, and for close and confirm buttons they also change effType.
			if (GUIEffectType.normal == effType)
			{
				highLight.spriteName = "vv";
			}
			else if (GUIEffectType.inGame == effType)
			{
				highLight.spriteName = "cc";
			}
			else 
			{
				highLight.spriteName = "kk";
			}


            if (gameObject.name == "Close")
            {
                
                effType = GUIEffectType.close;
                  highLight.spriteName = "xx";
            }
            else if (gameObject.name == "btnOK" || gameObject.name == "button_yes" || gameObject.name == "btnYes")
            {
                effType = GUIEffectType.close;
                highLight.spriteName = "cc";
            }
            else if (gameObject.name == "button_back")
            {
                highLight.spriteName = "kk";
            }

        // Size, slicing and depth are set only when the sprite is first created.
        highLight.SetDimensions((int)range.x, (int)range.y);
        highLight.type = UISprite.Type.Sliced;
        highLight.depth = 50;
        } 
    }

    public void closeHighLight() {
        Debug.Log("enter close :"+highLight);
        if (highLight)
        {
            Debug.Log("Close light");
            highLight.enabled = false;
        }
    }

    /// <summary>
    /// Checks components in a fixed order and falls back to 50 by 50, logging an error, when none
    /// gives a size; a collider's size is returned as is, including its depth.
    /// </summary>
    private Vector3 getRangeSize() {
       
        if (gameObject.GetComponent<UIWidget>())
        {
            return new Vector3(gameObject.GetComponent<UIWidget>().width,gameObject.GetComponent<UIWidget>().height);
        }
        else if (gameObject.GetComponent<UISprite>())
        {
            return new Vector3(gameObject.GetComponent<UISprite>().width,gameObject.GetComponent<UISprite>().height);
        }
        else if (gameObject.GetComponent<BoxCollider>())
        {
            return gameObject.GetComponent<BoxCollider>().size;
        }
        else
        {
            Debug.LogError("can't find the range size!");
            return new Vector3(50,50,0);
        }
    }
}
