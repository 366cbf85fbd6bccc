/*
 * Shows one clickable option per possible chi or gang tile combination and passes the picked one
 * on. An add_ui_choose_3 message builds a button per combination from the chiPlane prefab plus
 * preview tiles, keeps the combinations in idList in the same order as uiChoose, and sets
 * GameModel.m_secondChoose. When do_ui_choose_request_2 delivers a clicked button, doChoose builds
 * the meld on the self player, sends the action to the server, and clears everything. Other
 * messages hide or destroy the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileChooseView : MonoBehaviour {
	//priority chi gang peng
	//first touch only light up,second choose real button
	public Vector3 basicPosition = new Vector3();
	private GameObject uiChoosePrefabs = null;
	private GameObject tilePrefab = null;

	public float btnOffset = 0.0f;
	public Vector3 eachFirstOffset = new Vector3();
	private float tileOffset = 3.0f;

	/// <summary>
	/// uiChoose and idList share indices: button i shows combination idList[i].
	/// </summary>
	public ArrayList uiChoose = new ArrayList();
	private ArrayList idList = new ArrayList();// chi list is list include arraylist
	
	public string showAnimName = "fackShow";
	public string chooseType = string.Empty;
	void Awake()
	{
		// Listeners are added in Awake but prefabs load in Start, so buttons cannot be built
		// before Start has run.
		Messenger.AddListener<ArrayList,GameObject,string>("add_ui_choose_3",addChooseBtn);
		Messenger.AddListener("hide_ui_choose_btn",hideActionBtn);
		Messenger.AddListener("clear_ui_choose_btn",clearBtn);
		Messenger.AddListener<int,GameObject>("do_ui_choose_request_2",doChoose);
	}
	void Start () {
		uiChoosePrefabs = Resources.Load<GameObject>("Perfabs/chiPlane");
		tilePrefab = Resources.Load<GameObject>("Perfabs/majiang_ThreeUV_high");
	}
	/// <summary>
	/// Clearing and resetting m_secondChoose happen even if btn matches no button.
	/// </summary>
	private void doChoose(int seat,GameObject btn)
	{
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		for(int i = 0;i < uiChoose.Count;++i)
		{
			if(btn == (uiChoose[i] as GameObject))
			{
				ArrayList list = idList[i] as ArrayList;
				GameObject hero = GetComponent<TableView>().selfPlayer;
				if("chi" == chooseType)
				{
					Global.lightAllHands();					
					int throwFace = gm.m_lastDiscardTile.GetComponent<TileObj>().tileFace;
					// Remove drops the first entry equal to the discarded face; idList[i] is the
					// same list object, so the server call below also gets the list without it.
					list.Remove(throwFace);
					Debug.Log("Face is :"+throwFace+" count is :"+list.Count);
					hero.GetComponent<PlayerInfo>().makeGroup3("chi",list);
					MJMessageHelper.sendActionToServer("chi",idList[i] as ArrayList);
				}else
				{
					Messenger.Broadcast<bool>("multi_gang_select_lock", false);
					Messenger.Broadcast("lock_tile_touch");
					ArrayList tileList = (ArrayList)idList[i];
					Global.lightAllHands();
					hero.GetComponent<PlayerInfo>().makeGroup4(chooseType,tileList);
					MJMessageHelper.sendActionToServer(chooseType,tileList);
				}
				break;
			}
		}
		gm.m_secondChoose = false;
		clearBtn();
	}
	/// <summary>
	/// Only "chi" and "gang" build buttons; any other type builds none but still sets
	/// m_secondChoose and broadcasts. idList takes the caller's list itself, so clearBtn empties
	/// that list too.
	/// </summary>
	private void addChooseBtn(ArrayList extInfo,GameObject thrownTile,string type)
	{
		chooseType = type;  // "chi","peng","gang"
		if("chi" == chooseType)
		{
			int len  = extInfo.Count; //eg 3
			thrownTile.GetComponent<TileObj>().setPromptColor(ColorPromptType.Chi, true);
			for(int i = 0;i < len;++i)
			{
				Vector3 pos = getPosOfIndex(i,len);
				GameObject btn = createActionBtn(pos,(ArrayList)extInfo[i],thrownTile);
				uiChoose.Add(btn);
			}
			idList = extInfo;
		}else if("gang" == chooseType)
		{
			int len = extInfo.Count;
			for(int i = 0; i < len;++i)
			{
				Vector3 pos = getPosOfIndex(i,len);
				GameObject btn = createActionBtn(pos,(ArrayList)extInfo[i]);
				uiChoose.Add(btn);
			}
			idList = extInfo;
		}
		Debug.LogWarning("---- change second Choose to true -------");
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		gm.m_secondChoose = true;
		Messenger.Broadcast<ArrayList>("notify_second_choose_1",uiChoose);
	}
	/// <summary>
	/// Centres up to three buttons on x: three with btnOffset 10 sit at -10, 0 and 10, or -13.5, 0
	/// and 13.5 for gang. More than three all keep basicPosition.x.
	/// </summary>
	private Vector3 getPosOfIndex(int i, int count)
	{
		float btnOffset = this.btnOffset;
		if("gang" == chooseType)
		{
			btnOffset *= 1.35f ;
		}
		Vector3 pos = basicPosition;
		if(count == 1)
		{
			pos.x = 0.0f;
		}else if(count == 2)
		{
			if(i == 0)
			{
				pos.x = -btnOffset/2;
			}else if(i == 1)
			{
				pos.x = btnOffset/2;
			}
		}else if(count == 3)
		{
			if(i == 0)
			{
				pos.x = -btnOffset;
			}else if(i == 1)
			{
				pos.x = 0.0f;
			}else if(i == 2)
			{
				pos.x = btnOffset;
			}
		}
		return pos;
	}
	/// <summary>
	/// Each button is an empty parent holding the chiPlane background and preview tiles. Each tile
	/// steps tileOffset to the right before placement, so the first sits one step past pos plus
	/// eachFirstOffset.
	/// </summary>
	private GameObject createActionBtn(Vector3 pos, ArrayList extInfo,GameObject thrownTile = null)
	{	//one control include the tile face
		GameObject btn = new GameObject();
		
		GameObject eatBack = Instantiate(uiChoosePrefabs,pos,uiChoosePrefabs.transform.rotation) as GameObject;
		eatBack.transform.parent = btn.transform;
		eatBack.tag = "ChooseAction";
		eatBack.GetComponent<chiPlaneLogic>().thrownTile = thrownTile;//one control 
		if("gang" == chooseType)
		{
			// Gang buttons widen the collider by 4/3 and shift its centre by half a tileOffset.
			BoxCollider box = eatBack.GetComponent<BoxCollider>();
			box.center = new Vector3(tileOffset/2,0.0f,0.0f);
			box.size = new Vector3(box.size.x * 4/3,box.size.y,box.size.z);
		}
		pos += eachFirstOffset;
		int throwFace = -1;
		if(chooseType == "chi")
		{
			throwFace = thrownTile.GetComponent<TileObj>().tileFace;
		}
		for(int k = 0;k < extInfo.Count;++k)
		{
			pos += Vector3.right * tileOffset;
			int id = (int)extInfo[k];
			Debug.Log("cur Face is "+id);
			GameObject tile = createFackTile(pos,id);
			tile.GetComponent<Animator>().SetBool(showAnimName,true);
			tile.transform.parent = btn.transform;
			// In a chi option the discarded face gets the chi prompt color and the other tiles are
			// lit.
			if(chooseType == "chi")
			{
				if(id != throwFace)
				{
					tile.GetComponent<TileObj>().lightTile();
				}else
				{
					tile.GetComponent<TileObj>().setPromptColor(ColorPromptType.Chi,false);
				}
			}else
			{
				tile.GetComponent<TileObj>().lightTile();
			}
		}
		btn.transform.localScale = new Vector3(0.9f,0.9f,0.9f);
		return btn;
	}
	public GameObject createFackTile(Vector3 pos, int id)
	{
		GameObject fackTile = Instantiate(tilePrefab,pos,tilePrefab.transform.rotation) as GameObject;

		// An id of -1 becomes 0; the face is id mod 16 (37 gives 5), and ids above 63 map to 16
		// plus (id - 64), so 65 gives 17.
		if(id == -1)
		{
			id = 0;
		}
		int  tileIndex= id % 16; 
		if(id > 63)
		{
			tileIndex = id - 64 + 16;
			Debug.LogError("Change Flower id is " + id + ",face is "+ tileIndex );
		}
		TileObj ts = fackTile.GetComponent<TileObj>();
		ts.tileFace = tileIndex;
		ts.tileID = id;
		ts.updateFaceMtl(tileIndex,false);
		return fackTile;
	}
	private void hideActionBtn()
	{
		// Hiding only deactivates the buttons; they stay in the lists until clearBtn.
		for(int i = 0; i < uiChoose.Count;++i)
		{
			GameObject go = uiChoose[i] as GameObject;
			go.SetActive(false);
		}
	}
	//abondan clear after game end,must clear 
	private void clearBtn()
	{
		// Destroys every button and empties both lists, so a later doChoose finds nothing to
		// match.
		for(int i = 0;i < uiChoose.Count;++i)
		{
			GameObject go = uiChoose[i] as GameObject;
			Destroy(go);
		}
		uiChoose.Clear();
		idList.Clear();
	}
	
}
