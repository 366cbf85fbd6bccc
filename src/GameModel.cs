/*
 * Keeps the client's game state for two seats: per-seat lists of tile GameObjects, discard counts,
 * flags, and the current pick and discard. createTile builds tiles from a prefab loaded in Awake
 * and registers each one in its seat's hand list and in a container of all tiles, which clearData
 * destroys between rounds. getTileByID and getTileByIDS choose the tile objects an action should
 * use. The local seat matches faces exactly, other seats take tiles from the middle of the hand,
 * and seat 1's chosen tiles get their faces rewritten to the requested ids. TileSort orders tiles
 * by face and then by creation id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 于mj系统相关的数据，提供访问接口
/// </summary>
public class GameModel : MonoBehaviour {
	public const int SELF_SEAT = LocalGame.PLAYER_SEAT;	//自己的座位
	//外部数据
	public bool m_isZhuang;		//是否是庄家
	public bool m_isAutoPlay;	//是否托管
	public bool m_selfTing;		//自己是否已经听牌
	public bool m_otherTing;		//对方是否已经听牌
	
	//共享数据
	public GameObject m_lastDiscardTile;	//玩家刚打出的牌
	public GameObject m_curPickTile;		//玩家刚抽出的牌
	public int m_curPickSeat;		//玩家刚抽出的牌哪个玩家
	public ThreadState m_threadState;	//玩家线程当前的状态
	public System.Collections.ArrayList m_tingInfo;

	public LocalGameAgent.CallData	m_huData;	//自己可以胡 需要通知服务器的信息
	public bool m_secondChoose;	
	
	//玩家信息
	private System.Collections.ArrayList[] m_handTiles =new ArrayList[2];		//玩家手牌列表
	/// <summary>
	/// Holds every tile createTile makes, including tiles later removed from a hand, so clearData
	/// can destroy them all.
	/// </summary>
	public System.Collections.ArrayList m_totalContainer = new System.Collections.ArrayList();	//所有牌管理容器
	
	private int[] m_discardCount=new int[2];
	
	public Vector3 selfOriginPos = new Vector3();
	GameObject tilePrefab;
	public ThreadState lastStateBeforeDouble;
	private bool _trustRobot;
	/// <summary>
	/// Counter for tile ids. It is incremented before use, so the first tile gets 1, and clearData
	/// resets it to 0.
	/// </summary>
	private int selfID;
	
	public bool TrustRobot {
		get {
			return _trustRobot;
		}
		set {
			_trustRobot = value;
		}
	}
    
	//获得出牌数量
	public int getDiscardCount(int seat)
	{
		return m_discardCount[seat];
	}
	
	public void setDiscardCount(int count,int seat){
		m_discardCount[seat] = count;
	}
	
	/// <summary>
	/// Loads the tile prefab from Resources and allocates both hand lists; createTile needs both.
	/// </summary>
	void Awake () {
		registerNotify(); 
		
		int[] initTiles = new int[]{1,1,1,1,
			1,1,1,1,
			1,1,1,1,1,
			0,0,0,0,0};	//用以初始化发牌

		m_handTiles[0] = new System.Collections.ArrayList(32);
		m_handTiles[1] = new System.Collections.ArrayList(32);

		tilePrefab = Resources.Load<GameObject>("Perfabs/majiang_ThreeUV_high");	

	}

	void registerNotify(){

	}

	/// <summary>
	/// Determines whether this instance have tile of the specified seat.
	/// 判断某位玩家是否已经获取到牌
	/// </summary>
	/// <returns><c>true</c> if this instance have tile of the specified seat; otherwise, <c>false</c>.</returns>
	/// <param name="seat">Seat.</param>
	public bool haveTileOfSeat(int seat){
		return m_handTiles[seat].Count>0;
	}
	
	/// <summary>
	/// 数据清空
	/// </summary>
	public void clearData(){
		m_handTiles[0].Clear();
		m_handTiles[1].Clear();
		m_isZhuang = false;
		m_isAutoPlay = false;
		m_lastDiscardTile = null;
		m_curPickTile = null;
		m_curPickSeat = 0;
		m_threadState = ThreadState.init;
		lastStateBeforeDouble = ThreadState.idle;
		selfID = 0;
		m_discardCount[0]=0;
		m_discardCount[1]=0;
		m_selfTing = false;
		m_otherTing =false;
		m_secondChoose = false;
		m_huData = null;
		_trustRobot = false;
		
		foreach (GameObject child in m_totalContainer) {
			Destroy(child);
		}
		m_totalContainer.Clear();
		
		MessageDispatcher.Instance().Clear();
		
	}
	
	/// <summary>
	/// 返回某个线程牌的的HandTiles队列
	/// </summary>
	/// <returns>The hands.</returns>
	/// <param name="seat">Seat.</param>
	public ArrayList getHands(int seat){
		// Returns the live hand list when the seat has tiles, so changes to it change the model; a
		// seat with no tiles gets a new empty list.
		if(haveTileOfSeat(seat))
			return m_handTiles[seat];
		else
			return new ArrayList();
	}	
	
	/// <summary>
	/// 创建牌对象gameObject
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="id">Identifier.</param>
	/// <param name="seat">Seat.</param>
	public GameObject createTile(Vector3 pos,int id,int seat){
		GameObject newTile = (GameObject)Instantiate(tilePrefab,pos, tilePrefab.transform.rotation);
		Transform newTransform = newTile.transform;
		newTransform.localPosition = pos;
		newTransform.localRotation = tilePrefab.transform.rotation;
		
	 	// Local tiles with an id below 16 are tagged as hand tiles, and those with an id of 16 or
	 	// more as table tiles; every tile of another seat is tagged OtherTile.
	 	if(seat == SELF_SEAT){
			if(id  <16){
                //手牌
                newTile.tag = "MyTile" ;
            }else{
                //doubleTile / tile on Table 
                newTile.tag = "TileOnTable";
            }
 		}else{
 			newTile.tag = "OtherTile";
		}
		
		selfID ++;
		// An id of -1 is shown as face 0.
		if(id == -1){
			id=0;
		}
		
		TileObj obj = newTile.GetComponent<TileObj>();
		obj.tileFace = id;
		obj.tileID = selfID;
		obj.updateFaceMtl(id,false);
		obj.lightTile();
		
		m_handTiles[seat].Add(newTile);
		m_totalContainer.Add(newTile);
       
        // Seat 1's tiles are rotated 180 degrees about the Y axis.
        if(seat==1){
            newTile.transform.rotation= Quaternion.Euler(new Vector3(0,180,0));
        }
		
		// Returned inactive; the caller must call SetActive(true) for the tile to appear.
		newTile.SetActive(false);
		return newTile;
	}
	
	
	/// <summary>
	/// 根据GameObject对象，移除某线程牌
	/// </summary>
	/// <returns><c>true</c>, if tile was removed, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	/// <param name="seat">Seat.</param>
	public bool removeTile(GameObject target,int seat){

		// Returns true whenever the seat holds any tile, even if target was not in its list; the
		// tile object is not destroyed.
		if(haveTileOfSeat(seat)){
			m_handTiles[seat].Remove(target);
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Gets the tile by identifier.
	/// </summary>
	/// <returns>The tile by identifier.</returns>
	/// <param name="seat">Seat.</param>
	/// <param name="face">Face.</param>
	public ArrayList getTileByID(int seat,int face){
		// For the local seat, collects every hand tile with the given face and returns null if
		// there are none. For any other seat the face is ignored and tiles around the middle of
		// the hand are returned. With 13 tiles that means indexes 6 and 5, then 4 and 7, giving
		// four tiles; with 2 or 3 tiles it gives only two.
		ArrayList handQueue= m_handTiles[seat];
		ArrayList ret = new ArrayList();
        if(seat==SELF_SEAT){
			for(int i=0;i<handQueue.Count;i++){
				GameObject obj=handQueue[i] as GameObject;
				if(obj.GetComponent<TileObj>().tileFace == face){
					ret.Add(obj);
				}
			}
			
			if(ret.Count == 0){
				return null;
			}else{
				return ret;
			}
        }else{
 			int cnt = m_handTiles[seat].Count;
			ret.Add(m_handTiles[seat][cnt/2]);
			ret.Add(m_handTiles[seat][cnt/2-1]);
			if(cnt/2 >1){
				ret.Add(m_handTiles[seat][cnt/2-2]);
				ret.Add(m_handTiles[seat][cnt/2+1]);
			}
			return ret;
		}
	}
	
	public ArrayList getTileByIDS(string actType, int seat, ArrayList idList){
		// Chooses tiles for an action from the face ids in idList. Two equal ids need two matching
		// tiles, else null. Two different ids take one tile of each face, except on seat 1, which
		// takes two middle tiles. Three or more ids use the first face and need at least three
		// tiles. A single id is only handled for ting on seat 1 or for gang; any other single-id
		// case returns an empty list, and an empty idList returns null.
		ArrayList ret = new ArrayList();
		if(idList.Count == 2){
			if((int)idList[0]==(int)idList[1]){
				ArrayList tmpret = getTileByID(seat,(int)idList[0]);
				if(tmpret == null || tmpret.Count < 2){
					Debug.LogError("Not enough Tile of " + idList[0]);
					return null;
				}
				Debug.Log("!!!! add to list id is :" + ((GameObject)(tmpret[0])).GetComponent<TileObj>().tileID + "face is :" + ((GameObject)(tmpret[0])).GetComponent<TileObj>().tileFace +
					"\n add to list id is :" + ((GameObject)(tmpret[1])).GetComponent<TileObj>().tileID + "face is :" + ((GameObject)(tmpret[1])).GetComponent<TileObj>().tileFace);
				ret.Add(tmpret[0]);
				ret.Add(tmpret[1]);
			}else if(seat == 1){
				ArrayList tmpret = getTileByID(seat,(int)idList[0]);
				ret.Add(tmpret[0]);
				ret.Add(tmpret[1]);
			}else{
				ArrayList tmpret = getTileByID(seat,(int)idList[0]);
				ret.Add(tmpret[0]);
				tmpret = getTileByID(seat,(int)idList[1]);
				ret.Add(tmpret[0]);
			}
			
			if(seat == 1){//AI position
				Global.changeFace((GameObject)ret[0],(int)idList[0]);
				Global.changeFace((GameObject)ret[1],(int)idList[1]);
			}
		}else if(idList.Count >=3){
			ArrayList myRet = getTileByID(seat,(int)idList[0]);
			if(myRet == null || myRet.Count < 3){
				Debug.LogError("Gang Tile num Error");
				return null;
			}
			ret = myRet;
			if(seat == 1){//AI position
				Global.changeFace((GameObject)ret[0],(int)idList[0]);
				Global.changeFace((GameObject)ret[1],(int)idList[1]);
				Global.changeFace((GameObject)ret[2],(int)idList[2]);
				
				if(idList.Count == 3){
					ret.RemoveAt(3);
				}
			}
		}else if(idList.Count ==1){
			if(actType =="ting" && seat == 1) {
				ArrayList myRet = getTileByID(seat,(int)idList[0]);
				Global.changeFace((GameObject)myRet[0],(int)idList[0]);
				ret = myRet;
			}else if(actType =="gang"){
				ArrayList myRet = getTileByID(seat,(int)idList[0]);
				if(seat == 1) {//AI position
					ret = myRet;
				}else{
					ret.Add(myRet[0]);
					Global.changeFace((GameObject)ret[0],(int)idList[0]);
				}
			}
		}else{
			Debug.LogError("input idList num Error");
			return null;
		}
		return ret;
	}
}

/// <summary>
/// Sorts by face, then by creation id, so equal faces keep creation order. For example, two tiles
/// of face 3 with ids 9 and 4 put id 4 first.
/// </summary>
public class TileSort : IComparer {
	public int Compare( System.Object x,  System.Object y )  {
		GameObject xCast = x as GameObject;
		GameObject yCast = y as GameObject;
		
		int left = xCast.GetComponent<TileObj>().tileFace;
		int right = yCast.GetComponent<TileObj>().tileFace;
		int temp = left - right;
		
		if(temp!=0){
			return temp;
		}
		
		int leftId = xCast.GetComponent<TileObj>().tileID;
		int rightId = yCast.GetComponent<TileObj>().tileID;
		
		return leftId-rightId;
	}
}
