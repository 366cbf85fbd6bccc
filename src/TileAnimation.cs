/*
 * Runs one seat's tile movement animations as coroutines built on iTween: discarding, drawing,
 * inserting and sorting hand tiles, laying down melds, and pushing the whole hand forward at the
 * end. Each coroutine starts tweens, switches the tile's animator state through the PlayerInfo
 * cached in Start, then yields on waitSecond, so a caller that yields on it resumes only after the
 * motion plus a small margin. Camera-shake and touch-check events are broadcast through Messenger,
 * and sound effects play at fixed points in that timing. Seat 1 uses mirrored positions and
 * directions throughout. downAndPush gathers tiles under the shared "total" object, and resetTile
 * undoes its scaling.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TileAnimation : MonoBehaviour 
{
	/// <summary>
	/// Log writes to the console only when this flag is true, so with the default false every Log
	/// call is silent.
	/// </summary>
	private bool logTrigger = false;
	private void Log(string str)
	{
		if(logTrigger)
		{
			Debug.Log("Run " + str +" Animation");
		}
	}
	/// <summary>
	/// Spacing along x between neighbouring tiles for moveSort, moveToUpDown, tipMoveTile and
	/// downAndPush; putTileIn and moveToLineOrder use playerInfo.tileOffset instead.
	/// </summary>
	public float tileOffset = 3.0f;
	public float tileHeight = 4.0f;

	/// <summary>
	/// Durations in seconds; waitSecond adds 0.05 to each wait built on them.
	/// </summary>
	public float sortTileTime = 1.0f;
	public float pickTime = 1.0f;
	public float repickFlowerTime = 0.5f;
	public float releaseToFallBeginTime = 0.5f;
	public float tileFallDelayTime = 0.2f;
	public float tileFallTime = 0.3f;
	public float putPickTile = 1.0f;
	public float preMoveMeld = 0.5f;
	public float moveMeldTime = 0.3f;
	public Vector3 throwStartPos = new Vector3();
	private PlayerInfo playerInfo;
	/// <summary>
	/// Multiplied into the scale of "total" at the end of downAndPush.
	/// </summary>
	public Vector3 tileScale = new Vector3();
	/// <summary>
	/// Parent that downAndPush creates on first use and fills with meld groups and hand tiles;
	/// resetTile restores its scale to one.
	/// </summary>
	[HideInInspector]
	public GameObject total;
	public GameObject effectObj = null;
	void Start()
	{
		// Every coroutine uses playerInfo, so a PlayerInfo must sit on the same GameObject and
		// Start must run before any animation starts.
		playerInfo = gameObject.GetComponent<PlayerInfo>();
	}
	/// <summary>
	/// Plays the face's sound if it has a clip name, flies the tile along a three-point arc to a
	/// randomly jittered spot near endPos within tileFallTime, then slides it to the exact endPos
	/// in 0.3 seconds.
	/// </summary>
	public IEnumerator throwTileAnim(GameObject target, int seat, GameObject discardPath, Vector3 endPos)
	{
		TileObj tileObj = target.GetComponent<TileObj>();
		if(tileObj)
		{
			string strClipName = AudioClipName.Instance.getTileClipName(tileObj.tileFace);
			if(strClipName.Length > 0)
			{
				Utilities.playSoundEffect(strClipName);
			}
		}
		Vector3 offsetPos = getOffsetPos(endPos);
		// The middle point lies one eighth of the way from the start toward the jittered target
		// and 8 units higher; from x 0 to x 8, the middle x is 1.
		Vector3[] path = { target.transform.position , new Vector3((7*target.transform.position.x+offsetPos.x) / 8, (7*target.transform.position.y+offsetPos.y) / 8 + 8, (7*target.transform.position.z+offsetPos.z) / 8), offsetPos, };
		// For seat 1 the peak drops by 6, leaving an arc only 2 units above the weighted height.
		if(seat == 1)
		{
			Vector3 midPath = path[1];
			midPath.y -= 6;
			path[1] = midPath;
		}
		iTween.MoveTo(target,iTween.Hash("path",path,"time",tileFallTime,"easeType",iTween.EaseType.easeOutQuad));
		playerInfo.setAnimEnable(target,playerInfo.throwAnimName);

		yield return StartCoroutine(waitSecond(tileFallTime));
		// This second tween removes the random jitter, so the tile always comes to rest at endPos.
		iTween.MoveTo(target,iTween.Hash("position",endPos,"time",0.3f,"easeType",iTween.EaseType.easeOutQuad));
		Utilities.playSoundEffect("打出牌");
		yield return StartCoroutine(waitSecond(0.3f));
	}

	/// <summary>
	/// Follows only the first three nodes of the iTweenPath on pickPath, so that path needs at
	/// least three nodes. The end-of-frame wait lets the animation switch happen after the current
	/// frame's updates.
	/// </summary>
	public IEnumerator pickTileAnim(GameObject target, GameObject pickPath)
	{
		Debug.Log("pickTileAnim1 " + target);
		yield return new WaitForEndOfFrame();
		Debug.Log("pickTileAnim2");
		playerInfo.setAnimEnable(target, playerInfo.pickAnimName);
		
		List<Vector3> nodes = pickPath.GetComponent<iTweenPath>().nodes;

	
		Vector3[] path = new Vector3[3];

		path[0] = nodes[0];
		path[1] = nodes[1];
		path[2] = nodes[2];
	

		iTween.MoveTo(target, iTween.Hash("path", path, "time", pickTime));
		Debug.Log("pickTileAnim3");
		Utilities.playSoundEffect("抓牌");
		yield return StartCoroutine(waitSecond(pickTime));
		// After the flight, y and z are snapped to playerInfo.firstObject while x is kept, so the
		// drawn tile lines up with the hand row before the touch check is broadcast.
		Vector3 checkYZ = playerInfo.firstObject.transform.position;
		checkYZ.x = target.transform.position.x;
		target.transform.position = checkYZ;
		Messenger.Broadcast<GameObject>("check_touch_down_1", target);
		Debug.Log("pickTileAnim4");
	}

	
	/// <summary>
	/// Unlike the other overload, this one activates the tile first, uses every node in the list
	/// and does no y/z snap afterwards.
	/// </summary>
	public IEnumerator pickTileAnim(GameObject target, List<Vector3> nodes)
	{
		yield return new WaitForEndOfFrame();
		target.SetActive(true);
		playerInfo.setAnimEnable(target, playerInfo.pickAnimName);
		
		
		//使用List传入路径点
		Vector3[] path = nodes.ToArray();

		iTween.MoveTo(target, iTween.Hash("path", path, "time", pickTime));
		Utilities.playSoundEffect("抓牌");
		yield return StartCoroutine(waitSecond(pickTime));
		Messenger.Broadcast<GameObject>("check_touch_down_1", target);		
	}
	/// <summary>
	/// Moves the drawn tile to its sorted slot in an arc. A tile already at the last index needs no
	/// move and returns at once; an empty list also returns early, because IndexOf gives -1, which
	/// equals Count - 1.
	/// </summary>
	public IEnumerator putTileIn(ArrayList handTiles,GameObject currentPickTile, Vector3 firstPosition)
	{
		Log("putTileIn");
		int pos = handTiles.IndexOf(currentPickTile);
		if(pos == handTiles.Count - 1)
		{
			Debug.Log("last shouldn't put in");
			yield return StartCoroutine(waitSecond(0.0f));
			yield break;
		}
		//put postion after sorting
		Vector3 targetPos = new Vector3(firstPosition.x + pos * playerInfo.tileOffset, currentPickTile.transform.position.y, currentPickTile.transform.position.z);
		// The target x is the slot index times playerInfo.tileOffset; with pos 5, offset 3 and
		// first x -10, the tile ends at x 5.
		Vector3 middlePos = new Vector3();
		Vector3[] put = new Vector3[3];
		put[0] = currentPickTile.transform.localPosition;
		put[2] = targetPos;
		float middleOffset = (put[2].x + put[0].x)/2;
		// The lift point is tileHeight along the tile's own back axis, and the middle waypoint
		// uses its y and z with the halfway x, so the tile arcs over its neighbours.
		Vector3 upPos = currentPickTile.transform.TransformPoint(Vector3.back * tileHeight);
		middlePos = new Vector3(middleOffset, upPos.y, upPos.z);
		put[1] = middlePos;
		iTween.MoveTo(currentPickTile, iTween.Hash("path", put, "time", putPickTile));
		yield return StartCoroutine(waitSecond(putPickTile));
	}

	/// <summary>
	/// Lays every tile in a row from firstPos at playerInfo.tileOffset spacing, all sharing
	/// firstPos y and z; tiles already in place are not tweened.
	/// </summary>
	public IEnumerator moveToLineOrder(ArrayList targetTile ,Vector3 firstPos)
	{
		Log("Line Order");
		int pos = 0;
		for(int i = 0;i < targetTile.Count;++i)
		{
			GameObject tile = targetTile[i] as GameObject;
			Vector3 newPos = new Vector3(firstPos.x + pos * playerInfo.tileOffset, firstPos.y, firstPos.z);
			if(newPos != tile.transform.localPosition)
			{
				iTween.MoveTo(tile,iTween.Hash("position",newPos,"time",moveMeldTime,"easeType",iTween.EaseType.easeInExpo));
			}
			++pos;
		}
		// The 0.2-second split puts the shake and sound partway through the tween; with
		// moveMeldTime 0.3 the remaining wait is 0.1.
		yield return StartCoroutine(waitSecond(0.2f));
		Messenger.Broadcast("shake_camera");
		Utilities.playSoundEffect("吃碰杠 牌倒下");
		yield return StartCoroutine(waitSecond(moveMeldTime - 0.2f));
	}
	////////////////////////////sort---------------------------------
	public IEnumerator moveSort(ArrayList targetTile ,Vector3 firstPos, GameObject passTile)
	{
		// pos still advances for passTile, so its slot stays free while that tile itself is left
		// untouched. Each tile keeps its own y and z.
		int pos = 0;
		for(int i = 0;i < targetTile.Count;++i)
		{
			GameObject tile = targetTile[i] as GameObject;
			if(tile != passTile)
			{
				Vector3 newPos = new Vector3(firstPos.x + pos * tileOffset, tile.transform.position.y, tile.transform.position.z);
				if(newPos != tile.transform.localPosition)
				{
					iTween.MoveTo(tile,iTween.Hash("position",newPos,"time",sortTileTime));
				}
			}
			++pos;
		}
		yield return StartCoroutine(waitSecond(sortTileTime));
	}

	public IEnumerator moveSort(ArrayList targetTile ,Vector3 firstPos)
	{
		// Broadcast before moving so hover handling is locked for the sort; after it, the self
		// seat's hand is checked for tiles left raised.
		Messenger.Broadcast("lock_hover_in_sort");
		int pos = 0;
		for(int i = 0;i < targetTile.Count;++i)
		{
			GameObject tile = targetTile[i] as GameObject;
			Vector3 newPos = new Vector3(firstPos.x + pos * tileOffset, tile.transform.position.y, tile.transform.position.z);
			if(newPos != tile.transform.localPosition)
			{
				iTween.MoveTo(tile,iTween.Hash("position",newPos,"time",sortTileTime));
			}
			pos++;
		}
		yield return StartCoroutine(waitSecond(sortTileTime));
		if(playerInfo.seat == GameModel.SELF_SEAT)
		{
			GameModel gm = Singleton.getInstance("GameModel") as GameModel;
			ArrayList hands = gm.getHands(playerInfo.seat);
			foreach(GameObject tile in hands)
			{
				TileObj ts = tile.GetComponent<TileObj>();
				if(ts)
				{
					Vector3 tilePos = tile.transform.localPosition;
					// Only tiles whose local y is more than 0.2 from originPos are handled:
					// selected ones get a hover recheck broadcast, the rest drop back to originPos
					// y and z while keeping x.
					if(Math.Abs(tilePos.y - ts.originPos.y) > 0.2f)//hove in sort can modify good position
					{
						if(ts.Select == SelectedState.SELECTED)//hand on should be adjust
						{
							Messenger.Broadcast<GameObject>("check_sort_hover_1", tile);
						}else
						{
							tile.transform.localPosition = new Vector3(tilePos.x, ts.originPos.y, ts.originPos.z);
						}
					}
				}
			}
		}
	}	
	/// <summary>
	/// All tiles but the last form a row from firstPos; the last one is then raised by moveUpTile.
	/// The list must hold at least one tile.
	/// </summary>
	public IEnumerator moveToUpDown(ArrayList targetTile ,Vector3 firstPos)
	{
		Log("Up Down");
		int pos = 0;
		for(int i = 0;i < targetTile.Count - 1;++i)
		{
			GameObject tile = targetTile[i] as GameObject;
			Vector3 newPos = new Vector3(firstPos.x + pos * tileOffset, firstPos.y, firstPos.z);
			if(newPos != tile.transform.localPosition)
			{
				iTween.MoveTo(tile,iTween.Hash("position",newPos,"time",moveMeldTime,"easeType",iTween.EaseType.easeInExpo));
			}
			++pos;
		}
		GameObject upTile = targetTile[targetTile.Count - 1] as GameObject;
		yield return StartCoroutine(waitSecond(0.2f));
		Utilities.playSoundEffect("吃碰杠 牌倒下");
		Messenger.Broadcast("shake_camera");
		yield return StartCoroutine(moveUpTile(upTile, firstPos));
	}

	public IEnumerator moveUpTile(GameObject upTile, Vector3 firstPos)
	{
		Debug.LogWarning("move up Tile:" + firstPos);
		// The raised tile sits over the second slot, 2 units higher; with firstPos (0,0,0) and
		// offset 3 it goes to (3,2,0).
		Vector3 upPos = new Vector3(firstPos.x + tileOffset, firstPos.y + 2.0f, firstPos.z);
		iTween.MoveTo(upTile,iTween.Hash("position",upPos,"time",moveMeldTime,"easeType",iTween.EaseType.easeInExpo));
		// With moveMeldTime 0.3 this waits 0.15 seconds; moveToUpDown has already waited 0.2
		// before calling here.
		yield return StartCoroutine(waitSecond(moveMeldTime - 0.2f));
	}

	/// <summary>
	/// Shifts the last hand tile half a tileOffset along its local right axis (left for seat 1)
	/// only when the count mod 3 is 2: 14 tiles moves it, 13 does not. The hand must not be empty,
	/// since the last tile is read first.
	/// </summary>
	public IEnumerator tipMoveTile(int seat)
	{
		Debug.LogWarning("-----tip Move Tile of seat-----"+seat);
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		var hands = gm.getHands(seat);
		GameObject last = hands[hands.Count-1] as GameObject;
		if(hands.Count % 3 == 2)
		{
			Vector3 newPos = last.transform.TransformPoint(Vector3.right * tileOffset / 2);
			if(seat == 1)
			{
				newPos = last.transform.TransformPoint(-Vector3.right * tileOffset / 2);
			}
			iTween.MoveTo(last, newPos, 0.5f);
		}
		yield return StartCoroutine(waitSecond(0.5f));
	}
	/// <summary>
	/// Every tile but the last gets the meld animation; the last gets the other-player animation.
	/// </summary>
	public IEnumerator turnFaceOut(ArrayList tiles,bool isFinish)
	{
		for(int i = 0;i < tiles.Count - 1;++i)
		{
			playerInfo.setAnimEnable(tiles[i] as GameObject,playerInfo.meldAnimName);
		}
		playerInfo.setAnimEnable(tiles[tiles.Count - 1] as GameObject,playerInfo.getOtherAnimName);
		yield return StartCoroutine(waitSecond(preMoveMeld));
	}
	public IEnumerator turnGangFace(ArrayList tiles,bool faceOutside)
	{
		// Face-out gangs animate like turnFaceOut; the else branch handles concealed gangs.
		if(faceOutside)
		{
			for(int i = 0;i < tiles.Count - 1;++i)
			{
				playerInfo.setAnimEnable(tiles[i] as GameObject,playerInfo.meldAnimName);
			}
			playerInfo.setAnimEnable(tiles[tiles.Count - 1] as GameObject,playerInfo.getOtherAnimName);
			yield return StartCoroutine(waitSecond(preMoveMeld));
		}
		else//An gang
		{
			for(int i = 0;i < tiles.Count - 1;++i)
			{
				playerInfo.setAnimEnable(tiles[i] as GameObject,playerInfo.meldAnGangAnimName);
			}
			GameModel gm = Singleton.getInstance("GameModel") as GameModel;
			if(gm.m_threadState == ThreadState.discard)//不是别人打的牌，自己摸到后效果要特殊处理
			{
				playerInfo.setAnimEnable(tiles[tiles.Count - 1] as GameObject,playerInfo.getOtherAnimName);
			}else // Local
			{
				// For a concealed gang the last tile's animation depends on thread state and seat;
				// for other seats the highest tile by world y is also recorded in upAnGangTile.
				if(playerInfo.seat == GameModel.SELF_SEAT)
				{	
					playerInfo.setAnimEnable(tiles[tiles.Count - 1] as GameObject,playerInfo.meldAnGangShowAnimName);
				}else
				{
					playerInfo.setAnimEnable(tiles[tiles.Count - 1] as GameObject,playerInfo.meldAnGangAnimName);
					// Starting maxY at -1 means index stays 0 if no tile is above y -1.
					float maxY = -1.0f;
					int index = 0;
					for(int i = 0;i < tiles.Count;++i)
					{
						GameObject tile = tiles[i] as GameObject;
						if(maxY <tile.transform.position.y)
						{
							maxY = tile.transform.position.y;
							index = i;
						}
					}
					Debug.Log("maxY in An Gang Meld is:" + maxY + " index is: "+index);
					playerInfo.upAnGangTile.Add(tiles[index]);
				}
			}
			yield return StartCoroutine(waitSecond(preMoveMeld));
		}
	}
	/// <summary>
	/// With a null winTile the last hand tile is used. The tile drops to a fixed table spot,
	/// mirrored for seat 1, and the camera shakes; only seat 1 then waits for the hu effect, other
	/// seats return while it is still playing.
	/// </summary>
	public IEnumerator downMyWinTile(GameObject winTile, int seat)
	{
		Vector3 tarPos = new Vector3(24.0f,1.0f,-22.5f);
		float downTime = 0.2f;
		GameModel gm = Singleton.getInstance("GameModel") as GameModel;
		if(winTile == null)
		{
			ArrayList hands = gm.getHands(seat);
			winTile = hands[hands.Count - 1] as GameObject;
		}
		playerInfo.setAnimEnable(winTile, playerInfo.meldAnimName);
		if(seat == 1)
		{
			tarPos = new Vector3(-24.0f,1.0f,22.5f);
		}
		Debug.Log("Move My Tile");
		iTween.MoveTo(winTile,iTween.Hash("position",tarPos,"time",downTime,"easeType",iTween.EaseType.easeInExpo));
		yield return StartCoroutine(waitSecond(0.2f));
		Messenger.Broadcast("shake_camera");
		yield return StartCoroutine(waitSecond(downTime - 0.2f));
		Coroutine effect = StartCoroutine(huTileEffect(winTile.transform.localPosition));
		if(seat == 1)
		{
			yield return effect;
		}
	}
	public IEnumerator huTileEffect(Vector3 effPos)
	{
		Debug.Log("Call Play effect");
		// Loads the effect prefab from Resources, places it one unit below effPos and destroys it
		// after about 1.05 seconds.
		GameObject fire = Instantiate(Resources.Load("Perfabs/TileGround")) as GameObject;
		effPos = effPos + new Vector3(0.0f,-1.0f,0.0f);
		fire.transform.position = effPos;
		fire.name = "fire";
		yield return StartCoroutine(waitSecond(1.0f));
		Destroy(fire);
	}
	public IEnumerator downAndPush(ArrayList tableMeldTile,ArrayList hands, int seat,bool isZiMo)
	{
		int index = 0;
		Vector3 orgTablePos = new Vector3(-19.5f,1.0f,-26.5f);
		int direction = 1;
		GameObject tile = hands[0] as GameObject;
		if(seat == 1)
		{	
			orgTablePos = new Vector3(19.5f,1.0f,23.0f);
			direction = -1;
		}
		// Hand tiles start past three tile widths per meld; with 2 melds and tileOffset 3, they
		// start 18 units right of orgTablePos.
		Vector3 tileFirstPos = orgTablePos + new Vector3(tableMeldTile.Count * 3 * tileOffset,0.0f,0.0f);
		Vector3 upPos = new Vector3(0.0f,0.0f,-2.0f);
		if(total == null)
		{
			total = new GameObject();
			total.name = "total";
		}
		Debug.Log("orgTilePos:"+tileFirstPos+ " orgTablePos:"+orgTablePos+" upPos:"+upPos);
		total.transform.localPosition = new Vector3(0.0f,orgTablePos.y,orgTablePos.z);
		float hebingTime = 0.3f;
		float dengTuiTime = 0.6f;
		float tuiTime = 0.3f;
		float dengFangDaTime = 0.01f;
		float fangdaTime = 0.3f;
		// The first meld's child with the smallest x (seat 0 side) or largest x (seat 1) is moved
		// onto orgTablePos, and group i shifts a further i units in the seat's direction. The
		// first meld must have at least one child.
		if(tableMeldTile.Count > 0){
			
			GameObject firstTile = tableMeldTile[0] as GameObject;
			Vector3 lessPos = firstTile.transform.GetChild(0).transform.position;
			foreach(Transform child in firstTile.transform)
			{
				if(seat == 1 && lessPos.x < child.gameObject.transform.position.x)
				{
					lessPos = child.gameObject.transform.position;
				}
				if(seat == GameModel.SELF_SEAT && lessPos.x > child.gameObject.transform.position.x )
				{
					lessPos = child.gameObject.transform.position;
				}
			}
			Vector3 offset  = orgTablePos - lessPos;
			Debug.Log("lessPos is : "+lessPos);

			for(int i = 0;i < tableMeldTile.Count;++i)
			{
				GameObject group = tableMeldTile[i] as GameObject;
				Vector3 selfOffset = offset - new Vector3(i * direction,0.0f,0.0f);
				Debug.Log("Meld offset" + offset + "orgPos is: "+group.transform.position);
				iTween.MoveBy(group,iTween.Hash("amount",selfOffset,"time",hebingTime,"easeType",iTween.EaseType.easeInExpo));
				// After merging and waiting dengTuiTime, meld groups move by -upPos times
				// direction over tuiTime, while hand tiles move by upPos.
				iTween.MoveBy(group,iTween.Hash("amount",-upPos * direction,"delay",hebingTime+dengTuiTime,"time",tuiTime,"easeType",iTween.EaseType.easeInExpo));
				
				group.transform.parent = total.transform;
			}
		}
		for(int i =0; i < hands.Count; ++i)
		{
			GameObject go = hands[i] as GameObject;
			Vector3 newPos = tileFirstPos + Vector3.right * (tileOffset * index);
			// The last hand tile is set one unit apart from the rest: to the right for the self
			// seat, to the left otherwise.
			if(i == hands.Count - 1)//Append tile
			{
				if(seat == GameModel.SELF_SEAT)
				{
					newPos += Vector3.right;
				}else
				{
					newPos -= Vector3.right;
				}
			}
			Debug.LogWarning("hands move :"+"id:"+i+" position:"+newPos);
			iTween.MoveTo(go,iTween.Hash("position",newPos,"time",hebingTime,"easeType",iTween.EaseType.easeInExpo));
			iTween.MoveBy(go,iTween.Hash("amount",upPos,"delay",hebingTime+dengTuiTime,"time",tuiTime,"easeType",iTween.EaseType.easeInExpo));
			go.tag = "TileOnTable";
			go.transform.parent = total.transform;
			
			++index;
		}
		yield return StartCoroutine(waitSecond(0.2f));
		Messenger.Broadcast("shake_camera");
		Utilities.playSoundEffect("结算前推牌");
		yield return StartCoroutine(waitSecond(hebingTime - 0.2f));
		// For a self-drawn win the hu effect plays at the last hand tile before the final wait.
		if(isZiMo)
		{
			Vector3 effPos = (hands[hands.Count - 1] as GameObject).transform.position;
			yield return StartCoroutine(huTileEffect(effPos));
			yield return StartCoroutine(waitSecond(dengTuiTime - 1.0f + tuiTime + dengFangDaTime));
		}else
		{
			yield return StartCoroutine(waitSecond(dengTuiTime + tuiTime + dengFangDaTime));
		}
		// ScaleBy multiplies the current scale of "total", so repeated calls compound until
		// resetTile sets it back to one.
		iTween.ScaleBy(total,tileScale,fangdaTime);
		yield return StartCoroutine(waitSecond(fangdaTime));
	}
	private IEnumerator waitSecond(float time) 
	{ 
		// Every wait runs 0.05 seconds longer than asked, so a wait matching a tween's time ends
		// after that tween's duration.
		yield return new WaitForSeconds(time + 0.05f); 
	}
	/// <summary>
	/// Jitters x toward zero and z away from zero by random amounts in 0 to 1, leaving y unchanged;
	/// (5,0,-4) with draws 0.3 and 0.6 becomes (4.7,0,-4.6).
	/// </summary>
	private Vector3 getOffsetPos(Vector3 orgPosition)
	{
		float xoffset = 0.0f;
		float zoffset = 0.0f;
		Vector3 result = new Vector3();
		result = orgPosition;
		xoffset = UnityEngine.Random.Range(0.0f,1.0f);
		zoffset = UnityEngine.Random.Range(0.0f,1.0f);
		Debug.LogWarning("x:"+xoffset+",z = "+zoffset);
		if(orgPosition.x > 0.0f)
		{
			result.x -= xoffset;
		}else
		{
			result.x += xoffset;
		}
		if(orgPosition.z > 0.0f)
		{
			result.z += zoffset;
		}else
		{
			result.z-=zoffset;
		}
		return result;
	}
	public void resetTile()
	{
		if(total != null)
		{
			total.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
	}
}
