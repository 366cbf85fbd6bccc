/*
 * Animates and tracks one seat's tiles on a tile-game table: the opening deal, draws, discards,
 * flower replacements, melds, reconnect rebuilds, the doubling counter and the end-of-hand result.
 * Public entry points start coroutines that move tiles through the TileAnimation component, update
 * the shared GameModel singleton (hands, discard counts, thread state, current pick and last
 * discard) and broadcast Messenger events that drive UI buttons and tile-touch locking.
 * pickTileAnimation, throwAnimation and checkMessage call MessageDispatcher.pauseMsg, and most
 * sequences end with pauseFinsh, which calls continueMsg, so the next message waits for the
 * animation. Anchor objects such as firstObject, tableMeldFirst and flowerFirst move as tiles are
 * laid down; Start records their starting positions and resetPosition puts them back for a new
 * hand. The local seat (GameModel.SELF_SEAT) and seat 1 get mirrored directions and different face
 * visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player info
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Spacing between neighbouring tiles in a row, used for the hand, discard columns, melds and
    /// anchor advances. Example: with 3.0, the fifth discard of the first row (count 4) sits 4 * 3
    /// = 12 units right of tableFirst.
    /// </summary>
    public float tileOffset = 3.0f;
    /// <summary>
    /// Depth between discard rows in getTablePosition: the second row is offset by -tileHeight on z
    /// and the third by -2 * tileHeight.
    /// </summary>
    public float tileHeight = 4.0f;

    /// <summary>
    /// Animator bool parameter names handed to setAnimEnable, which only ever sets them to true.
    /// </summary>
    public string initAnimName   = "turnFace";
    public string pickAnimName   = "turnFace";
    public string throwAnimName  = "discard";
    public string meldAnimName   = "makeSelfAct";
    public string getOtherAnimName="makeOtherAct";
    public string meldAnGangAnimName  = "TileBack";
    public string meldAnGangShowAnimName = "TileBackShow";

    //waite  time second
    public float waitTurnDuration = 0.9f;

    /// <summary>
    /// Spawn point for drawn and replacement tiles; its local position is passed to
    /// GameModel.createTile.
    /// </summary>
    public GameObject fromObject;
    /// <summary>
    /// Left anchor of the hand row: sorting, putTileIn and reConnHands lay tiles out from it, and
    /// each meld moved to the table shifts it right by three tile widths.
    /// </summary>
    public GameObject firstObject;
    public GameObject lastObject;

    /// <summary>
    /// Origin of the discard grid that getTablePosition offsets from.
    /// </summary>
    public GameObject tableFirst;
    /// <summary>
    /// Path holder passed to TileAnimation.throwTileAnim for discards and flowers.
    /// </summary>
    public GameObject discardPath;
    /// <summary>
    /// Path holder for draws; changeTile copies its iTweenPath nodes to build a custom draw path.
    /// </summary>
    public GameObject pickcardPath;

    /// <summary>
    /// Where the next meld is laid; downInLine and reConnMeld advance it after each meld.
    /// </summary>
    public GameObject tableMeldFirst;
    /// <summary>
    /// Next free flower slot; it moves one tileOffset after each flower is placed.
    /// </summary>
    public GameObject flowerFirst;

    /// <summary>
    /// TextMesh whose text holds the current fan number. doubleAction reads it back with int.Parse,
    /// so it must always contain an integer; its parent object is the badge that gets shown or
    /// hidden.
    /// </summary>
    public GameObject fanLabel;
    /// <summary>
    /// Renderer whose main texture is swapped to the jiabei_ci image matching the current double
    /// count.
    /// </summary>
    public GameObject doubleTimesObject;
    public GameObject doubleTiao;

    /// <summary>
    /// One "Meld" parent object per meld, added by addMeld; makeGroup4 searches their children for
    /// bu gang and fallDownToTable passes the list to downAndPush.
    /// </summary>
    public ArrayList tableMeldTile   = new ArrayList();
    /// <summary>
    /// Tiles that trunAnGangFace flips face up; its count must equal the number of faces it
    /// receives.
    /// </summary>
    public ArrayList upAnGangTile    = new ArrayList();

    /// <summary>
    /// Seat index of this component; it is compared with GameModel.SELF_SEAT and with 1 to choose
    /// directions, face visibility and whether a discard is sent to the server.
    /// </summary>
    public int seat;
    /// <summary>
    /// Starting local positions of the anchors, captured in Start and written back by
    /// resetPosition.
    /// </summary>
    private Vector3 fromObjectPos;
    public  Vector3 firstObjectPos;
    private Vector3 lastObjectPos;
    private Vector3 tableFirstPos;
    private Vector3 discardPathPos;
    private Vector3 pickcardPathPos;
    private Vector3 tableMeldFirstPos;
    private Vector3 flowerFirstPos;

    public GameObject tingObj;
    public GameObject selfTurnObj;
    public GameObject otherTurnObj;

    /// <summary>
    /// TileAnimation on the same GameObject, cached in Start and used for every tile movement.
    /// </summary>
    private TileAnimation tileAnim;

    /// <summary>
    /// Counter state for the rolling fan number: rollCur counts FixedUpdate ticks, rollPreInc is
    /// the per-tick step, rollNum is the value shown, rollEnd is the final value and rollFlag marks
    /// a roll in progress.
    /// </summary>
    private int rollCur ;
    private int rollPreInc ;
    private int rollEnd ;
    /// <summary>
    /// Number of FixedUpdate ticks a roll takes before the exact final value is written.
    /// </summary>
    public int rollTotal = 30;
    private int rollNum ;
    /// <summary>
    /// Prefab that createOnTableTile instantiates, loaded in Start.
    /// </summary>
    private GameObject tilePrefab;
    private bool rollFlag;

    /// <summary>
    /// Caches the animator component, the anchor positions and the tile prefab; it must run before
    /// any reconnect or reset call, since those use the cached values.
    /// </summary>
    void Start()
    {
        this.tileAnim = this.gameObject.GetComponent<TileAnimation>();

        this.fromObjectPos = this.fromObject.transform.localPosition;
        this.firstObjectPos = this.firstObject.transform.localPosition;
        this.lastObjectPos = this.lastObject.transform.localPosition;
        this.tableFirstPos = this.tableFirst.transform.localPosition;
        this.discardPathPos = this.discardPath.transform.localPosition;
        this.pickcardPathPos = this.pickcardPath.transform.localPosition;
        this.tableMeldFirstPos = this.tableMeldFirst.transform.localPosition;
        this.flowerFirstPos = this.flowerFirst.transform.localPosition;
        // Loaded from Resources; createOnTableTile depends on it, so reconnect methods fail if
        // this load returns null.
        this.tilePrefab = Resources.Load<GameObject>("Perfabs/majiang_ThreeUV_high");
    }


    /// <summary>
    /// Returns this seat to its start-of-hand state: anchors back to their Start positions, tile
    /// animation reset, meld bookkeeping emptied and turn, ting, double and fan indicators hidden.
    /// </summary>
    public void resetPosition()
    {
        // Stops coroutines owned by the TileAnimation component before the anchors are moved back.
        this.gameObject.GetComponent<TileAnimation>().StopAllCoroutines();
        this.fromObject.transform.localPosition = this.fromObjectPos;
        this.firstObject.transform.localPosition = this.firstObjectPos;
        this.lastObject.transform.localPosition = this.lastObjectPos;
        this.tableFirst.transform.localPosition = this.tableFirstPos;
        this.discardPath.transform.localPosition = this.discardPathPos;
        this.pickcardPath.transform.localPosition = this.pickcardPathPos;
        this.tableMeldFirst.transform.localPosition = this.tableMeldFirstPos;
        this.flowerFirst.transform.localPosition = this.flowerFirstPos;
        // Runs after the anchors are restored, so TileAnimation resets against the original
        // positions.
        this.gameObject.GetComponent<TileAnimation>().resetTile();
        // Meld groups and pending an-gang tiles from the previous hand are forgotten here.
        this.tableMeldTile.Clear();
        this.upAnGangTile.Clear();

        this.tingObj.SetActive(false);
        this.selfTurnObj.SetActive(false);
        this.otherTurnObj.SetActive(false);

        this.doubleTimesObject.SetActive(false);
        // Writes 0 so that the int.Parse in doubleAction starts from a valid number in the next
        // hand.
        this.fanLabel.GetComponent<TextMesh>().text = "" + 0;
        this.fanLabel.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Wraps WaitForSeconds so callers can chain a delay with yield return StartCoroutine.
    /// </summary>
    IEnumerator WaitSecond(float time)
    {
        yield return new WaitForSeconds(time);

    }

   /// <summary>
   /// Resumes MessageDispatcher processing; nearly every animation sequence here ends with this
   /// call so the next queued message is handled only after the tiles stop moving.
   /// </summary>
   public void pauseFinsh()
   {
        Debug.Log(DateTime.Now.ToString("hh:mm:ss.fff") + " unlock Msg");
        MessageDispatcher.Instance().continueMsg();
   }
    //Run Init Tile Anim
    public void runInitTile(bool soundOn = true)
    {
        // Starts the four-round opening deal; it returns at once while the rounds play over time.
        this.StartCoroutine(this.onHandInit(soundOn));
    }

    /// <summary>
    /// Runs the deal rounds strictly one after another, because each round is yielded before the
    /// next starts.
    /// </summary>
    IEnumerator onHandInit(bool soundOn)
    {
        for (int i = 0; i < 4; i++)
        {
            yield return (this.StartCoroutine(this.handAnimation(i, soundOn)));
        }
    }

    //hand animation first time
    IEnumerator handAnimation(int times, bool soundOn)
    {
        // The hand list comes from GameModel; dealing only flips tiles that already exist in it.
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList curHandTile = gm.getHands(this.seat);
        // With an empty hand the round logs, yields once and ends; the remaining rounds reach the
        // same check.
        if (curHandTile.Count == 0)
        {
            Debug.LogError("Can't find Hand Tile of seat:" + this.seat);
            yield return this.StartCoroutine(this.WaitSecond(0.0f));
            yield break;
        }

        //normal hands
        if (times != 3)
        {
            // Rounds 0 to 2 flip four tiles each. Example: round 1 gives index 8, so tiles 7, 6, 5
            // and 4 turn over; after three rounds tiles 0 to 11 are shown.
            int index = (times + 1) * 4;
            this.setAnimEnable((GameObject)curHandTile[index - 1], this.initAnimName);
            this.setAnimEnable((GameObject)curHandTile[index - 2], this.initAnimName);
            this.setAnimEnable((GameObject)curHandTile[index - 3], this.initAnimName);
            this.setAnimEnable((GameObject)curHandTile[index - 4], this.initAnimName);
            if (soundOn)
            {
                Utilities.playSoundEffect("发牌");
            }
            yield return (this.StartCoroutine(this.WaitSecond(waitTurnDuration)));
        }
        //Fourth hand
        else
        {
            // The dealer side receives the 14th tile: the local seat when m_isZhuang is true,
            // otherwise seat 1.
            if ((gm.m_isZhuang && this.seat == GameModel.SELF_SEAT) || (!gm.m_isZhuang && this.seat == 1))
            {
                // Dealer side flips tiles 12 and 13; the other side has only tile 12 to flip, so
                // its hand must hold at least 13 tiles.
                this.setAnimEnable((GameObject)curHandTile[13], this.initAnimName);
                this.setAnimEnable((GameObject)curHandTile[12], this.initAnimName);
            }
            else
            {
                this.setAnimEnable((GameObject)curHandTile[12], this.initAnimName);
            }

            if (soundOn)
            {
                Utilities.playSoundEffect("发牌");
            }

            //sort tiles
            yield return (this.StartCoroutine(this.sortTile()));

            //let zhuang twist arounds
            if ((gm.m_isZhuang && this.seat == GameModel.SELF_SEAT) || (!gm.m_isZhuang && this.seat == 1))
            {
                // After the sort, the last tile in the hand list is pushed half a tile away from
                // the row. Example: with tileOffset 3 it moves 1.5 units along the tile's local
                // right, or its local left for seat 1.
                yield return (this.StartCoroutine(this.WaitSecond(0.1f)));

                GameObject go = (GameObject)(curHandTile[curHandTile.Count-1]);
                Vector3 newPos = go.transform.TransformPoint(Vector3.right * this.tileOffset / 2);

                if (this.seat == 1)
                {
                    newPos = go.transform.TransformPoint(-Vector3.right * this.tileOffset / 2);

                }
                iTween.MoveTo(go, newPos, 0.5f);


                yield return (this.StartCoroutine(this.WaitSecond(0.5f)));

                // Tile touch is unlocked only when the local player is the dealer; for seat 1 as
                // dealer the local player keeps waiting.
                if (gm.m_isZhuang)
                {
                    Messenger.Broadcast("unlock_tile_touch");
                    Messenger.Broadcast("notify_select_last_tile");
                }

                // Shows the turn marker on the dealer side's own component.
                this.setTurnFlag(true);

                Messenger.Broadcast<bool>("set_back_button_visible", true);

                // Only the dealer branch resumes the dispatcher at the end of the deal.
                this.pauseFinsh();
            }
        }
    }

    /// <summary>
    /// Activates the tile if it is hidden, then sets the named Animator bool to true; any
    /// exception, such as a missing Animator, is caught and only its stack trace is logged.
    /// </summary>
    public void setAnimEnable(GameObject obj, string name)
    {
        try
        {
            if (!obj.activeInHierarchy)
            {
                obj.SetActive(true);
            }
            obj.GetComponent<Animator>().SetBool(name, true);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.StackTrace);
        }
    }

    /// <summary>
    /// Replaces flowers in the hand one by one: flowers[i] is swapped for a new tile with face
    /// targetID[i], so both lists must be index-aligned and flowers at least as long as targetID.
    /// </summary>
    public void initRepickFlower(ArrayList flowers, ArrayList targetID)
    {
        this.StartCoroutine(changeTile(flowers, targetID));
    }

    /// <summary>
    /// For each replacement: wait one second, throw the flower to the flower slot, play the flower
    /// effect, create the new tile at fromObject and draw it along a path that ends where the
    /// flower was.
    /// </summary>
    private IEnumerator changeTile(ArrayList flowers, ArrayList targetID)
    {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        for (int i = 0; i < targetID.Count; i++)
        {
            yield return (this.StartCoroutine(this.WaitSecond(1.0f)));
            GameObject flower = flowers[i] as GameObject;

            List<Vector3> nodes = new List<Vector3>();
            // The draw path is copied before editing so the iTweenPath nodes shared with other
            // draws stay unchanged.
            Utilities.copyList<Vector3>(this.pickcardPath.GetComponent<iTweenPath>().nodes, nodes);
            // The path's last node is swapped for the flower's local position, so the replacement
            // lands in the slot the flower leaves.
            nodes.RemoveAt(nodes.Count - 1);
            nodes.Add(flower.transform.localPosition);
            flower.tag = "TileOnTable";
            //Flower Up
            yield return (this.StartCoroutine(this.tileAnim.throwTileAnim(flower, this.seat, this.discardPath, this.flowerFirst.transform.localPosition)));
            // Advances the flower slot one tile width for the next flower.
            this.flowerFirst.transform.localPosition = this.flowerFirst.transform.TransformPoint(Vector3.right * this.tileOffset);

            Vector3 pos = flower.transform.position - new Vector3(0, 1, 0);
            // Not yielded: the two-second effect runs alongside the replacement draw.
            this.StartCoroutine(this.flowerEffect(pos));


            int newFace = (int)targetID[i];
            // The replacement is created before the flower is removed from the hand in GameModel.
            GameObject obj = gm.createTile(this.fromObject.transform.localPosition, newFace, this.seat);
            gm.removeTile(flower, this.seat);
            yield return (this.StartCoroutine(this.tileAnim.pickTileAnim(obj, nodes)));

        }
        // After all replacements the hand is sorted once; for the local seat with a full 14-tile
        // hand, tipMoveTile is played on top of that.
        yield return (this.StartCoroutine(this.sortTile()));
        ArrayList hands = gm.getHands(GameModel.SELF_SEAT);
        if ((this.seat == GameModel.SELF_SEAT) && (hands.Count == 14))
        {
            yield return (this.StartCoroutine(this.tileAnim.tipMoveTile(GameModel.SELF_SEAT)));
        }

        // The local dealer gets tile touch back and the last tile selected; the dispatcher is
        // resumed for every seat.
        if (gm.m_isZhuang)
        {
            Messenger.Broadcast("unlock_tile_touch");
            Messenger.Broadcast("notify_select_last_tile");
        }

        this.pauseFinsh();
    }

    /// <summary>
    /// Spawns the flower effect at the given point, names it FlowerLight and destroys it after two
    /// seconds.
    /// </summary>
    IEnumerator flowerEffect(Vector3 pos)
    {
        GameObject fire = Instantiate(Resources.Load("Perfabs/tingtexiao")) as GameObject;
        fire.transform.position = pos;
        fire.name = "FlowerLight";
        yield return new WaitForSeconds(2.0f);

        Destroy(fire);
    }

    /// <summary>
    /// Rebuilds this seat's hand after a reconnect: the hand anchor is shifted to leave room for
    /// melds already on the table, one tile is created per face id, and all are then flipped face
    /// up.
    /// </summary>
    public void reConnHands(ArrayList hands)
    {
        Debug.LogWarning("------ReconnHands of seat:" + this.seat + "hands is " + hands + "--------");
        // Each missing group of three moves the hand anchor by 3 units. Example: 13 tiles give 4 -
        // 13 / 3 = 0, 10 tiles give 1, 7 tiles give 2, using integer division.
        int distance = 4 - hands.Count / 3;
        float offset = this.tileOffset;

        // Seat 1 lays its hand in the mirrored direction, so the shift is reversed.
        if (this.seat == 1)
        {
            distance = -distance;
        }

        //first hand object tile
        this.firstObject.transform.localPosition = this.firstObject.transform.TransformPoint(Vector3.right * 3.0f * distance);
        Debug.Log("new pos of first Object is " + this.firstObject.transform.position);
        int count = 0;
        Vector3 basePos = this.firstObject.transform.position;

        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        for (int i = 0; i < hands.Count; i++)
        {
            // Tiles are spaced by tileOffset along world x from the anchor's world position.
            Vector3 pos = new Vector3(basePos.x + count * offset, basePos.y, basePos.z);
            gm.createTile(pos, (int)hands[i], this.seat);
            count++;
        }

        // Flipping starts on the following frames, after every tile has been created.
        this.StartCoroutine(this.reConnTurnFace());
    }


    /// <summary>
    /// Sets the initial flip flag on every tile of this seat's hand at once, then waits
    /// waitTurnDuration.
    /// </summary>
    private IEnumerator reConnTurnFace()
    {
        Debug.LogWarning("----run Conn Turn face anim----");
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList hands = gm.getHands(this.seat);
        for (int i = 0; i < hands.Count; i++)
        {
            GameObject tile = (GameObject)hands[i];
            this.setAnimEnable(tile, this.initAnimName);
        }
        yield return (this.StartCoroutine(this.WaitSecond(this.waitTurnDuration)));
    }

    /// <summary>
    /// Rebuilds this seat's discards after a reconnect, placing each at the next grid slot.
    /// </summary>
    public void reConnTableTile(ArrayList tableTile)
    {
        Debug.LogWarning("------ReconnHands of seat:" + this.seat + "hands is " + tableTile + "--------");
        for (int i = 0; i < tableTile.Count; i++)
        {
            // getTablePosition also increments this seat's discard count, so the counter ends
            // equal to the number of rebuilt discards.
            Vector3 pos = this.getTablePosition(this.seat);
            GameObject obj = this.createOnTableTile(pos, (int)tableTile[i]);
            obj.tag = "TileOnTable";
            // Both flags are set so the tile goes through the flip and the discard animation and
            // ends in its discard pose.
            this.setAnimEnable(obj, this.initAnimName);
            this.setAnimEnable(obj, this.throwAnimName);
        }
    }

    /// <summary>
    /// Rebuilds the flower row after a reconnect, advancing flowerFirst one tile width per flower:
    /// rightward normally, leftward for seat 1.
    /// </summary>
    public void reConnFlower(ArrayList flowers)
    {
        int change = 1;
        if (this.seat == 1)
        {
            change = -1;
        }

        for (int i = 0; i < flowers.Count; i++)
        {
            GameObject obj = this.createOnTableTile(this.flowerFirst.transform.localPosition, (int)flowers[i]);
            obj.tag = "TileOnTable";
            this.setAnimEnable(obj, this.initAnimName);
            this.setAnimEnable(obj, this.throwAnimName);
            this.flowerFirst.transform.localPosition = this.flowerFirst.transform.TransformPoint(Vector3.right * change * this.tileOffset);
        }
    }

    /// <summary>
    /// Rebuilds melds after a reconnect. Each meld is a list of face ids whose length picks the
    /// kind: 3 is a plain group, 4 adds a tile stacked on the middle, 5 is a face-down gang; its
    /// first three ids are always laid in a row.
    /// </summary>
    public void reConnMeld(ArrayList melds)
    {
        for (int j = 0; j < melds.Count; j++)
        {
            ArrayList meld = melds[j] as ArrayList;
            Vector3 basePos = this.tableMeldFirst.transform.localPosition;
            int count = 0;
            ArrayList list = new ArrayList();
            // Example: with tileOffset 3 and base x 0, the three tiles land at x 0, 3 and 6.
            for (int i = 0; i < 3; i++)
            {
                Vector3 pos = new Vector3(basePos.x + count * this.tileOffset, basePos.y, basePos.z);
                GameObject obj = this.createOnTableTile(pos, (int)meld[i]);
                obj.tag = "TileOnTable";

                this.setAnimEnable(obj, this.initAnimName);
                //if cpg
                if (meld.Count != 5)
                {
                    this.setAnimEnable(obj, this.meldAnimName);
                }
                list.Add(obj);
                count++;
            }

            //Ming Gang
            if (meld.Count == 3)
            {
                // A three-tile meld is grouped as it is.
                this.addMeld(list);
            }
            //Bu Gang
            else if (meld.Count == 4)
            {
                // The fourth tile sits above the middle tile: one tileOffset right of the base and
                // 2 units higher.
                Vector3 bugPos = new Vector3(basePos.x + this.tileOffset, basePos.y + 2.0f, basePos.z);
                GameObject bugObj = this.createOnTableTile(bugPos, (int)meld[3]);
                bugObj.tag = "TileOnTable";

                this.setAnimEnable(bugObj, this.initAnimName);

                this.setAnimEnable(bugObj, this.meldAnimName);
                list.Add(bugObj);

                this.addMeld(list);
            }
            //An Gang
            else if (meld.Count == 5)
            {
                // The three row tiles of a five-entry meld are turned face down.
                for (int i = 0; i < 3; i++)
                {
                    this.setAnimEnable((GameObject)list[i], this.meldAnGangAnimName);
                }

                Vector3 angPos = new Vector3(basePos.x + this.tileOffset, basePos.y + 2.0f, basePos.z);
                GameObject angObj = this.createOnTableTile(angPos, (int)meld[3]);
                angObj.tag = "TileOnTable";
                this.setAnimEnable(angObj, this.initAnimName);
                // The top tile of a face-down gang shows its face only to the local seat; other
                // seats see it face down too.
                if (this.seat == GameModel.SELF_SEAT)
                {
                    this.setAnimEnable(angObj, this.meldAnGangShowAnimName);
                }
                else
                {
                    this.setAnimEnable(angObj, this.meldAnGangAnimName);
                }
                list.Add(angObj);

                this.addMeld(list);
            }

            // Advances the meld anchor by three tile widths plus 1 for the local seat, or minus 1
            // for others. Example: tileOffset 3 gives 10 or 8.
            if (this.seat == GameModel.SELF_SEAT)
            {
                this.tableMeldFirst.transform.localPosition = this.tableMeldFirst.transform.TransformPoint(Vector3.right * (3.0f * this.tileOffset + 1));
            }
            else
            {
                this.tableMeldFirst.transform.localPosition = this.tableMeldFirst.transform.TransformPoint(Vector3.right * (3.0f * this.tileOffset - 1));
            }
        }
    }

    /// <summary>
    /// Restores the fan badge and double texture after a reconnect; a zero fan or zero double count
    /// leaves that part hidden.
    /// </summary>
    public void reConnDouble(int fan, int doubleCount)
    {
        if (fan != 0)
        {
            this.fanLabel.transform.parent.gameObject.SetActive(true);

            this.fanLabel.GetComponent<TextMesh>().text = "" + fan;
        }

        if (doubleCount != 0)
        {
            this.doubleTimesObject.SetActive(true);
            // The texture name ends in the double count, so each count needs a matching texture
            // under Resources.
            string texturePath = "Model/Texture/Diffuse/jiabei_ci" + doubleCount.ToString();
            this.doubleTimesObject.renderer.material.mainTexture = Resources.Load<Texture>(texturePath);
        }
    }

    /// <summary>
    /// Instantiates a table tile from the cached prefab, sets its face and id, registers it in
    /// GameModel.m_totalContainer and updates its face material.
    /// </summary>
    private GameObject createOnTableTile(Vector3 pos, int id)
    {
        GameObject obj = Instantiate(this.tilePrefab, pos,
            this.tilePrefab.transform.rotation) as GameObject;


        // An id of -1 is stored as face 0.
        if (id == -1)
        {
            id = 0;
        }

        TileObj tarInfo = obj.GetComponent<TileObj>();
        tarInfo.tileFace = id;
        tarInfo.tileID = id;
        (Singleton.getInstance("GameModel") as GameModel).m_totalContainer.Add(obj);

        // The material update runs after the face is stored on the tile.
        tarInfo.updateFaceMtl(id, true);
        return obj;
    }

    /// <summary>
    /// Plays the doubling effect for this seat. A fan of -1 means no effect; it only resumes the
    /// dispatcher after a short delay.
    /// </summary>
    public void doubleAction(int fan, int doubles)
    {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        if (this.seat == GameModel.SELF_SEAT)
        {
            // The local player regains tile touch when the game is in the pick or init state.
            if (gm.m_threadState == ThreadState.pick || gm.m_threadState == ThreadState.init)
            {
                Messenger.Broadcast("unlock_tile_touch");
            }
        }

        if (fan != -1)
        {
            Debug.LogWarning("---run double effect------");
            // The current label text is the starting point of the roll, so the label must hold an
            // integer here.
            int old = int.Parse(this.fanLabel.GetComponent<TextMesh>().text);


            this.fanLabel.transform.parent.gameObject.SetActive(true);
            this.doubleTimesObject.SetActive(true);
            string texturePath = "Model/Texture/Diffuse/jiabei_ci" + doubles.ToString();
            this.doubleTimesObject.renderer.material.mainTexture = Resources.Load<Texture>(texturePath);
            // Starts the number roll from the old value to the new fan while doubleShow runs.
            this.startToRollNum(old, fan);
            this.StartCoroutine(doubleShow());
        }
        else
        {
            Debug.LogWarning("------Unlock Msg -------");
            this.StartCoroutine(this.makePassMsg());
        }
    }

    /// <summary>
    /// Shows the double effect under doubleTiao for one second, then either auto-discards the drawn
    /// tile or resumes the dispatcher.
    /// </summary>
    IEnumerator doubleShow()
    {
        this.doubleTiao.transform.parent.gameObject.SetActive(true);
        GameObject fire = Instantiate(Resources.Load("Perfabs/jiabeitexiao")) as GameObject;
        fire.transform.parent = this.doubleTiao.transform;

        fire.transform.localPosition = new Vector3(0, 0, 0);

        this.doubleTiao.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        this.doubleTiao.SetActive(false);
        Destroy(fire);

        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        // In auto play during the pick state the local seat requests a discard of the current pick
        // tile instead of resuming; every other case resumes after a short delay.
        if (gm.m_isAutoPlay && gm.m_threadState == ThreadState.pick)
        {
            if (this.seat == GameModel.SELF_SEAT)
            {
                Messenger.Broadcast<GameObject, int, string>("discard_tile_req_3", gm.m_curPickTile, this.seat, string.Empty);
            }
            else
            {
                Debug.LogWarning("------Unlock Msg -------");
                this.StartCoroutine(this.makePassMsg());
            }
        }
        else
        {
            Debug.LogWarning("------Unlock Msg -------");
            this.StartCoroutine(this.makePassMsg());
        }
    }

    /// <summary>
    /// Sets up a roll over rollTotal ticks with integer steps. Example: from 0 to 60 with rollTotal
    /// 30 gives a step of 2; a remainder is not stepped, and the final tick writes the exact
    /// target. Calling it mid-roll restarts from the new values.
    /// </summary>
    private void startToRollNum(int from, int to)
    {
        this.rollCur = 0;
        this.rollPreInc = (to - from) / this.rollTotal;
        this.rollEnd = to;
        this.rollNum = from;
        // Ends with rollFlag set to true either way.
        if (!this.rollFlag)
        {
            this.rollFlag = true;
        }
    }


    /// <summary>
    /// Advances the fan roll once per fixed step: rollTotal steps of rollPreInc, then one more tick
    /// writes rollEnd and stops, so a roll takes rollTotal + 1 fixed steps.
    /// </summary>
    void FixedUpdate()
    {
        if (this.rollFlag)
        {
            if (this.rollCur < this.rollTotal)
            {
                this.rollNum += this.rollPreInc;
                this.fanLabel.GetComponent<TextMesh>().text = "" + this.rollNum;

                this.rollCur++;
            }
            else if (this.rollCur == this.rollTotal)
            {
                // Writing rollEnd here corrects any remainder left by the integer step.
                this.fanLabel.GetComponent<TextMesh>().text = "" + this.rollEnd;
                this.rollFlag = false;
            }
        }
    }

    /// <summary>
    /// Starts the draw of one tile with the given face; the server action message for the draw is
    /// checked once the tile arrives.
    /// </summary>
    public void pickTile(int id, string message)
    {
        this.StartCoroutine(this.pickTileAnimation(id, message));
    }

    /// <summary>
    /// Creates the drawn tile at fromObject, pauses the dispatcher, animates it along the draw
    /// path, records it as the current pick and then checks the message for available actions.
    /// </summary>
    IEnumerator pickTileAnimation(int id, string message)
    {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;

        GameObject obj  = gm.createTile(this.fromObject.transform.localPosition, id, this.seat);

        // Paused here; the pause is lifted by pauseFinsh at the end, or by the auto discard's own
        // sequence.
        MessageDispatcher.Instance().pauseMsg();
        Debug.Log("Create obj id is " + id);
        Debug.Log("======> will pickTile Animation 1------->>>>>>>!");
        Utilities.LogInfo( false, 1 );
             
        //Do Pick Animation
        yield return (this.StartCoroutine(this.tileAnim.pickTileAnim(obj, this.pickcardPath)));
        if (this.seat == GameModel.SELF_SEAT)
        {
            Messenger.Broadcast<GameObject>("notify_tv_pick_card_1", obj);
        }
        // The round-begin event is sent whenever the current pick seat is the local seat,
        // whichever seat this component is.
        if (gm.m_curPickSeat == GameModel.SELF_SEAT)
        {
            Messenger.Broadcast<int, int>("table_round_begin_1", GameModel.SELF_SEAT, (int)ThreadState.pick);
        }
        Debug.Log("======> will pickTile Animation 2------->>>>>>>!");
        // State and current pick must be set before checkMessage, which relies on the pick state
        // to unlock touch or auto-discard the tile.
        gm.m_threadState = ThreadState.pick;
        gm.m_curPickTile = obj;

        Debug.Log("pickTileAnimation Message : " + message);
        bool canHu = this.checkMessage(obj, message);

        // Equivalent to resuming unless the local seat is in auto play with no win. In that case
        // checkMessage has already broadcast a discard for this tile, and the dispatcher stays
        // paused.
        bool selfAutoPlay = gm.m_isAutoPlay && this.seat == GameModel.SELF_SEAT;
        if ((!selfAutoPlay) || (selfAutoPlay && canHu))
        {
            this.pauseFinsh();
        }
    }

    /// <summary>
    /// Plays each flower draw and placement, then the final normal draw that carries the message.
    /// </summary>
    public void pickFlowers(ArrayList flowers, string message)
    {
        this.StartCoroutine(this.pickFlowersAnimation(flowers, message));
    }

    IEnumerator pickFlowersAnimation(ArrayList flowers, string message)
    {
        // Every entry but the last is a flower; the last is the real drawn tile handed to
        // pickTile.
        for (int i = 0; i < (flowers.Count - 1); i++)
        {
            GameModel gm = Singleton.getInstance("GameModel") as GameModel;
            GameObject obj = gm.createTile(this.fromObject.transform.localPosition, (int)flowers[i], this.seat);
            // The flower is removed from the hand model right after creation, so it never counts
            // as a hand tile.
            gm.removeTile(obj, this.seat);
            obj.tag = "TileOnTable";

            //Pick Flower
            yield return (this.StartCoroutine(this.tileAnim.pickTileAnim(obj, this.pickcardPath)));

            //Flower Up
            yield return (this.StartCoroutine(this.tileAnim.throwTileAnim(obj, this.seat, this.discardPath, this.flowerFirst.transform.localPosition)));

            Vector3 pos = obj.transform.position - new Vector3(0, 1, 0);
            this.StartCoroutine(this.flowerEffect(pos));

            // Advances the flower slot one tile width after each flower.
            this.flowerFirst.transform.localPosition = this.flowerFirst.transform.TransformPoint(Vector3.right * this.tileOffset);
        }

        // The final draw runs as its own coroutine, started only after all flowers are placed.
        this.pickTile((int)flowers[flowers.Count - 1], message);
    }

    /// <summary>
    /// Shows exactly one of the two turn markers on this seat.
    /// </summary>
    private void setTurnFlag(bool isSeflTurn)
    {
        Debug.Log("curr seat is :" + this.seat + " selfTurn is " + isSeflTurn);
        this.selfTurnObj.SetActive(isSeflTurn);
        this.otherTurnObj.SetActive(!isSeflTurn);
    }

    /// <summary>
    /// Starts the discard of a dragged tile and ends this seat's turn; a null tile only logs an
    /// error.
    /// </summary>
    public void throwTile(GameObject dragObject, string message)
    {
        Debug.Log("==>thowTile 1, message : " + message);
        if (dragObject == null)
        {
            Debug.LogError("Error! can't FindObj");
            return;
        }
        //Do Throw Animation
        this.StartCoroutine(this.throwAnimation(dragObject, message));

        // Sent right after the coroutine starts. A Unity coroutine runs synchronously up to its
        // first yield, so by now the tile is out of the hand, the state is discard and the throw
        // has been sent.
        Messenger.Broadcast("table_round_finish");
        this.setTurnFlag(false);
    }

    /// <summary>
    /// Re-checks an action message against the relevant tile: the current pick in the pick state,
    /// otherwise the last discard.
    /// </summary>
    public void extAction(int fromSeat, string message)
    {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        Debug.Log("extAction 0 =>from seat : " + fromSeat + ", gm.m_threadState : " + gm.m_threadState);

        GameObject obj;
        if (gm.m_threadState == ThreadState.pick)
        {
            Debug.Log("extAction 1 =>from seat : " + fromSeat + ", gm.m_threadState : " + gm.m_threadState);
            obj = gm.m_curPickTile;
        }
        else
        {
            Debug.Log("extAction 2 =>from seat : " + fromSeat + ", gm.m_threadState : " + gm.m_threadState);
            obj = gm.m_lastDiscardTile;
        }
        Debug.Log("extAction 3 =>from seat : " + fromSeat + ", gm.m_threadState : " + gm.m_threadState);

        // A message claiming the local seat while the state is still discard is only logged, and
        // no action buttons are shown.
        if (fromSeat == GameModel.SELF_SEAT && gm.m_threadState == ThreadState.discard)
        {
            Debug.LogError("You throw too fast");
        }
        else
        {
            this.checkMessage(obj, message);
        }
    }
    //This is Throw Animation
    IEnumerator throwAnimation(GameObject dragObject, string message)
    {
        // Records the discard, removes it from the hand, reports it to the server, animates it to
        // the next discard slot, checks the message, re-sorts the hand when the discard was not
        // the drawn tile, then clears the current pick and resumes the dispatcher.
        Debug.Log("==>1 + message " + message);

        GameModel gm = Singleton.getInstance("GameModel") as GameModel;

        // The last discard is recorded before anything else so makeGroup3, makeGroup4 and
        // fallDownToTable can find it.
        gm.m_lastDiscardTile = dragObject;
        // The previous state is kept so a discard made from ting selection is not sent to the
        // server again.
        ThreadState lastState = gm.m_threadState;
        gm.m_threadState = ThreadState.discard;
        gm.removeTile(dragObject, this.seat);

        Debug.Log("==>2");

        MessageDispatcher.Instance().pauseMsg();
        // Seat 1 never reports its discards; the server message is sent only for other seats
        // outside ting selection.
        if (this.seat != 1 && lastState != ThreadState.tingSelect)
        {
            Debug.Log("==>3");

            // The server receives the tile's face value in a one-item list.
            int tileID = dragObject.GetComponent<TileObj>().tileFace;
            ArrayList list = new ArrayList();
            list.Add(tileID);

            Debug.Log("==>4");
            MJMessageHelper.sendActionToServer("throw", list);
        }
        Debug.Log("==>5");
        Global.highLightClose(dragObject);
        // Reserves the next discard slot and increments this seat's discard count.
        Vector3 endPos = this.getTablePosition(this.seat);
        dragObject.tag = "TileOnTable";
        yield return (this.StartCoroutine(this.gameObject.GetComponent<TileAnimation>().throwTileAnim(dragObject, this.seat, this.discardPath, endPos)));

        Debug.Log("==>6");
        // Actions other seats may take on this discard are checked after the tile lands.
        this.checkMessage(dragObject, message);


        //sort tile 
        GameObject currentPickTile = gm.m_curPickTile;
        // Discarding the drawn tile itself leaves the hand order intact, so the sort is skipped.
        if (dragObject != currentPickTile)
        {
            Debug.Log("==>7");

            // Hover handling is locked while the hand is re-sorted.
            Messenger.Broadcast("lock_hover_in_sort");

            //move tiles
            yield return (this.StartCoroutine(this.sortTile(currentPickTile)));
            // When a drawn tile exists it is inserted into the sorted hand after the others move,
            // and the wait covers the rest of sortTileTime. Example: sortTileTime 0.5 and
            // putPickTile 0.2 give a further 0.2 + 0.3 seconds after the insert.
            if (currentPickTile != null)
            {

                Debug.Log("==>8");

                ArrayList targetTile = gm.getHands(this.seat);
                Vector3 firstPosition = this.firstObject.transform.localPosition;
                yield return (this.StartCoroutine(this.tileAnim.putTileIn(targetTile, currentPickTile, firstPosition)));
                yield return new WaitForSeconds(this.tileAnim.sortTileTime - this.tileAnim.putPickTile);
            }
            else
            {
                yield return new WaitForSeconds(this.tileAnim.sortTileTime);
            }

            //list hover callback

            if (this.seat == GameModel.SELF_SEAT)
            {
                // For the local seat, the highest tile on y is treated as the hovered tile and
                // reported; it starts from hands[0], so the hand must not be empty.
                ArrayList hands = gm.getHands(this.seat);
                Vector3 curPos = (hands[0] as GameObject).transform.position;
                float upPos = curPos.y;
                GameObject tarTile = hands[0] as GameObject;
                foreach (GameObject tile in hands)
                {
                    Debug.Log("pos:" + tile.transform.position.y);
                    if (upPos < tile.transform.position.y)
                    {
                        upPos = tile.transform.position.y;
                        tarTile = tile;
                    }
                }

                Messenger.Broadcast("check_sort_hover_1", tarTile);
            }
        }

        Debug.Log("==>9");

        // The current pick is cleared in GameModel so the next turn starts without a drawn tile.
        currentPickTile = null;
        gm.m_curPickTile = null;

        Debug.Log("==>10");

        this.pauseFinsh();
    }

    /// <summary>
    /// Sorts this seat's hand with TileSort and moves the tiles into order from firstObject,
    /// passing pickTile so moveSort can treat the drawn tile apart.
    /// </summary>
    IEnumerator sortTile(GameObject pickTile)
    {
        IComparer myComparer = new TileSort();
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList targetTile = gm.getHands(this.seat);
        // The sort works on the list returned by getHands.
        targetTile.Sort(myComparer);
        Vector3 firstPosition = this.firstObject.transform.localPosition;
        yield return (this.StartCoroutine(this.tileAnim.moveSort(targetTile, firstPosition, pickTile)));
    }

    /// <summary>
    /// Same as the overload above, without a drawn tile to treat apart.
    /// </summary>
    IEnumerator sortTile()
    {
        IComparer myComparer = new TileSort();
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList targetTile = gm.getHands(this.seat);
        targetTile.Sort(myComparer);
        Vector3 firstPosition = this.firstObject.transform.localPosition;
        yield return (this.StartCoroutine(this.tileAnim.moveSort(targetTile, firstPosition)));
    }

    /// <summary>
    /// Forms a three-tile meld from two hand tiles matching the id list plus the last discard, then
    /// plays the chi or peng animation.
    /// </summary>
    public void makeGroup3(string actType, ArrayList idlist)
    {
        Debug.LogWarning("----------group3------" + actType + "count:" + idlist.Count);
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;

        ArrayList list = gm.getTileByIDS(actType, this.seat, idlist);

        // The last discard is appended after the hand tiles, so list indexes 0 and 1 are the hand
        // tiles.
        list.Add(gm.m_lastDiscardTile);

        Debug.Log("Tile 0 :" + ((GameObject)list[0]).transform.position + "Tile 1 :" + ((GameObject)list[1]).transform.position);
        Debug.Log("list id is :" + ((GameObject)list[0]).GetComponent<TileObj>().tileID + "face is :" + ((GameObject)list[0]).GetComponent<TileObj>().tileFace +
                  "\n list id is :" + ((GameObject)list[1]).GetComponent<TileObj>().tileID + "face is :" + ((GameObject)list[1]).GetComponent<TileObj>().tileFace);

        ((GameObject)list[0]).tag = "TileOnTable";
        ((GameObject)list[1]).tag = "TileOnTable";

        // Only the two hand tiles are removed from this seat's hand.
        gm.removeTile((GameObject)list[0], this.seat);
        gm.removeTile((GameObject)list[1], this.seat);
        this.StartCoroutine(this.moveChiPeng(list));
    }

    /// <summary>
    /// Forms a gang; the length of the id list picks the kind: 4 for a concealed gang from the
    /// hand, 3 for an exposed gang with the last discard, 1 for adding a tile to an existing meld.
    /// Any other length does nothing.
    /// </summary>
    public void makeGroup4(string actType, ArrayList idlist)
    {
        Debug.LogWarning("----------group4------" + actType + "count:" + idlist.Count);
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;

        ArrayList list = gm.getTileByIDS(actType, this.seat, idlist);
        for (int i = 0; i < list.Count; i++)
        {
            Global.highLightClose((GameObject)list[i]);
        }

        //Ang Gang
        if (idlist.Count == 4)
        {
            Debug.Log("An Gang");

            ((GameObject)list[0]).tag = "TileOnTable";
            ((GameObject)list[1]).tag = "TileOnTable";
            ((GameObject)list[2]).tag = "TileOnTable";
            ((GameObject)list[3]).tag = "TileOnTable";

            // All four tiles leave the hand and are laid face down, since faceOutside is false.
            gm.removeTile((GameObject)list[0], this.seat);
            gm.removeTile((GameObject)list[1], this.seat);
            gm.removeTile((GameObject)list[2], this.seat);
            gm.removeTile((GameObject)list[3], this.seat);
            this.StartCoroutine(this.moveGang(list, false));
        }

        //Ming Gang
        else if (idlist.Count == 3)
        {
            Debug.Log("Nor Gang");

            // The discarded tile completes the four, and the meld is shown face out.
            list.Add(gm.m_lastDiscardTile);
            ((GameObject)list[0]).tag = "TileOnTable";
            ((GameObject)list[1]).tag = "TileOnTable";
            ((GameObject)list[2]).tag = "TileOnTable";
            gm.removeTile((GameObject)list[0], this.seat);
            gm.removeTile((GameObject)list[1], this.seat);
            gm.removeTile((GameObject)list[2], this.seat);

            Global.highLightClose(gm.m_lastDiscardTile);
            this.StartCoroutine(this.moveGang(list, true));
        }

        //Bu Gang
        else if (idlist.Count == 1)
        {
            Debug.Log("Bu Gang");

            // The single id is the face of the tile being added to an existing meld.
            int face = (int)idlist[0];

            Debug.LogWarning("face is : " + face);

            GameObject tarObj = null;
            // Walks every meld group's children for a tile with the same face; the search
            // continues through later groups after a match.
            for (int i = 0; i < this.tableMeldTile.Count; i++)
            {
                GameObject meld = this.tableMeldTile[i] as GameObject;

                foreach (Transform trans in meld.transform)
                {
                    GameObject tile = trans.gameObject;
                    if (tile.GetComponent<TileObj>().tileFace == face)
                    {
                        tarObj = tile;
                        break;
                    }
                }
            }

            Debug.LogWarning("tarObj is " + tarObj);
            // With no matching meld tile nothing is moved and the dispatcher is not resumed here.
            if (tarObj != null)
            {
                gm.removeTile((GameObject)list[0], this.seat);
                // Seat 1's tile gets its face set before being shown, so the local player can see
                // what was added.
                if (this.seat == 1)
                {
                    Global.changeFace((GameObject)list[0], face);
                }
                this.setAnimEnable((GameObject)list[0], this.meldAnimName);
                Global.highLightClose((GameObject)list[0]);
                this.StartCoroutine(this.buGang((GameObject)list[0], tarObj));
            }
        }
    }
    /// <summary>
    /// Moves the added tile onto the matched meld tile, reparents it into that meld group, re-lays
    /// the hand from firstObject and resumes the dispatcher.
    /// </summary>
    IEnumerator buGang(GameObject srcObj, GameObject tarObj)
    {
        yield return (this.StartCoroutine(this.tileAnim.moveUpTile(srcObj, tarObj.transform.localPosition)));

        // Reparenting makes the tile part of the meld group that downAndPush later moves.
        srcObj.transform.parent = tarObj.transform.parent;

        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList hands = gm.getHands(this.seat);

        yield return (this.StartCoroutine(this.tileAnim.moveSort(hands, this.firstObject.transform.localPosition)));

        this.pauseFinsh();
    }

    /// <summary>
    /// Turns the gang tiles face in or out, lays them in the meld area, re-sorts the hand, groups
    /// them as a meld and resumes the dispatcher.
    /// </summary>
    IEnumerator moveGang(ArrayList tiles, bool faceOutside)
    {
        yield return (this.StartCoroutine(this.tileAnim.turnGangFace(tiles, faceOutside)));
        yield return (this.StartCoroutine(this.downInLine(tiles, true)));
        yield return (this.StartCoroutine(this.sortTile()));

        // Grouping follows the move so the tiles are reparented in their final table positions.
        this.addMeld(tiles);

        this.pauseFinsh();
    }

    //add meld to meld group
    private void addMeld(ArrayList tiles)
    {
        // Creates a new Meld parent, sorts the tiles with TileSort and reparents them under it;
        // the parent is what tableMeldTile keeps.
        GameObject theParent = new GameObject();
        theParent.name = "Meld";
        IComparer myComparer = new TileSort();
        tiles.Sort(myComparer);

        for (int i = 0; i < tiles.Count; i++)
        {
            GameObject obj = tiles[i] as GameObject;
            obj.transform.parent = theParent.transform;
        }
        this.tableMeldTile.Add(theParent);
    }

    /// <summary>
    /// Sorts the meld tiles and moves them to tableMeldFirst, stacked when upDown is true or in a
    /// row otherwise, then shifts the hand anchor and meld anchor.
    /// </summary>
    private IEnumerator downInLine(ArrayList tiles, bool upDown = false)
    {

        Debug.Log("Down in Line:" + tiles + " upDown is :" + upDown);

        IComparer myComparer = new TileSort();
        tiles.Sort(myComparer);

        if (upDown)
        {
            yield return (this.StartCoroutine(this.tileAnim.moveToUpDown(tiles, this.tableMeldFirst.transform.localPosition)));
        }
        else
        {
            yield return (this.StartCoroutine(this.tileAnim.moveToLineOrder(tiles, this.tableMeldFirst.transform.localPosition)));
        }
        // The hand anchor moves right by three tile widths for every meld, a four-tile gang
        // included.
        this.firstObject.transform.localPosition = this.firstObject.transform.TransformPoint(Vector3.right * 3.0f * this.tileOffset);

        // Example: with tileOffset 3 the meld anchor advances 10 for the local seat and 8 for
        // others.
        if (this.seat == GameModel.SELF_SEAT)
        {
            this.tableMeldFirst.transform.localPosition = this.tableMeldFirst.transform.TransformPoint(Vector3.right * (3.0f * this.tileOffset + 1));
        }
        else
        {
            this.tableMeldFirst.transform.localPosition = this.tableMeldFirst.transform.TransformPoint(Vector3.right * (3.0f * this.tileOffset - 1));
        }
    }

    /// <summary>
    /// Plays chi or peng: highlights off, tiles face out, laid in a row, hand re-sorted and nudged,
    /// tiles grouped, touch restored for the local seat, then the dispatcher resumes.
    /// </summary>
    IEnumerator moveChiPeng(ArrayList tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            Global.highLightClose((GameObject)tiles[i]);
        }
        Debug.Log("-----------IEnumerator moveChiPeng :> 1");
        yield return (this.StartCoroutine(this.tileAnim.turnFaceOut(tiles, false)));

        Debug.Log("-----------IEnumerator moveChiPeng :> 2");
        yield return (this.StartCoroutine(this.downInLine(tiles)));

        Debug.Log("-----------IEnumerator moveChiPeng :> 3");

        yield return (this.StartCoroutine(this.sortTile()));

        Debug.Log("-----------IEnumerator moveChiPeng :> 4");

        // The tip move plays after the sort so it starts from the sorted layout.
        yield return (this.StartCoroutine(this.tileAnim.tipMoveTile(this.seat)));

        Debug.Log("-----------IEnumerator moveChiPeng :> 5");

        this.addMeld(tiles);

        Debug.Log("-----------IEnumerator moveChiPeng :> 6");


        // The local player gets touch back and the last tile selected, since a discard is due
        // after a chi or peng.
        if (this.seat == GameModel.SELF_SEAT)
        {
            Messenger.Broadcast("unlock_tile_touch");
            Messenger.Broadcast("notify_select_last_tile");
        }

        Debug.Log("-----------IEnumerator moveChiPeng :> 7");

        this.pauseFinsh();

        Debug.Log("-----------IEnumerator moveChiPeng :> 8");

    }

    /// <summary>
    /// Starts the win sequence for this seat.
    /// </summary>
    public void finishGame()
    {
        this.StartCoroutine(this.fallDownToTable());
    }

    /// <summary>
    /// Passing only resumes the dispatcher after a short delay.
    /// </summary>
    public void qiAction()
    {
        Debug.Log("qi Action");
        this.StartCoroutine(this.makePassMsg());
    }

    /// <summary>
    /// Flips the tiles in upAnGangTile to the given faces; a count mismatch logs an error and flips
    /// nothing.
    /// </summary>
    public void trunAnGangFace(ArrayList tiles)
    {
        if (upAnGangTile.Count != tiles.Count)
        {
            Debug.LogError("An Gang Turn Num is not Equal,AnGangTile is:" + upAnGangTile.Count + "need change Count is:" + tiles.Count);
        }
        else
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                GameObject obj = upAnGangTile[i] as GameObject;
                Debug.LogWarning("turn Enemy Up Tile,face is " + (int)tiles[i]);
                Global.changeFace(obj, (int)tiles[i]);
                // The TingToShow bool drives the flip animation after the face is changed.
                obj.GetComponent<Animator>().SetBool("TingToShow", true);
            }
        }
    }

    /// <summary>
    /// Only seat 1 reacts: it shows the ting marker and resumes the dispatcher; other seats do
    /// nothing here.
    /// </summary>
    public void tingAction(GameObject tingTile)
    {
        if (this.seat == 1)
        {
            Debug.Log(" tingAction ==================>");
            this.StartCoroutine(this.makePassMsg());
            this.tingObj.SetActive(true);
        }
    }

    /// <summary>
    /// Another seat's double only needs the dispatcher resumed.
    /// </summary>
    public void otherDouble()
    {
        Debug.Log("other double");
        this.StartCoroutine(this.makePassMsg());
    }

    /// <summary>
    /// Waits 0.05 seconds before resuming the dispatcher, so the resume happens on a later frame
    /// than the call.
    /// </summary>
    IEnumerator makePassMsg()
    {
        yield return new WaitForSeconds(0.05f);
        this.pauseFinsh();
    }

    //========No.1 For Hu========
    private IEnumerator fallDownToTable()
    {
        // Shows the winning hand: on a self draw the drawn tile is moved aside; on a win off a
        // discard an effect plays at that tile and it joins the hand list. Then the hand flips
        // face out, drops down with the melds and the result is built.
        Debug.Log("Fall to Table");

        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList hands = gm.getHands(this.seat);

        // All hand tiles are lit before the reveal.
        Global.lightAllHands();

        if (this.isSelfDraw())
        {

            Debug.Log("Self draw win");
            yield return (this.StartCoroutine(this.tileAnim.downMyWinTile(gm.m_curPickTile, this.seat))); //Important! move important tile to behind
        }
        else
        {
            Debug.Log("other make me win");
            Vector3 effPos = gm.m_lastDiscardTile.transform.position;
            yield return (this.StartCoroutine(this.tileAnim.huTileEffect(effPos)));
            // Adds the discard to the list getHands returned, so the flip and drop below include
            // it.
            hands.Add(gm.m_lastDiscardTile);
        }
        //--------Turn Face-------

        yield return (this.StartCoroutine(this.tileAnim.turnFaceOut(hands, true)));

        //--------Down To Bottom-------
        yield return (this.StartCoroutine(this.tileAnim.downAndPush(this.tableMeldTile, hands, this.seat, this.isSelfDraw())));

        // The result dialog is requested only after every tile animation has finished.
        this.requestResultMsg();
    }

    /// <summary>
    /// Returns the self-draw flag of the stored hu data.
    /// </summary>
    private bool isSelfDraw()
    {
        if (AppGameData.getInstance().HuData.SelfDraw)
        {
            return true;
        }

        return false;
    }

    // For Win
    private void requestResultMsg()
    {
        // Builds the end-of-hand result from the stored hu data, updates chip totals when online,
        // records the practice metric, converts fan ids and flower ids into display items and
        // broadcasts the dialog.
        HandResult ret = new HandResult();
        ret.doubleCnt = AppGameData.getInstance().HuData.Double;
        ret.totalChips = AppGameData.getInstance().HuData.Chips;
        // The result is +1, or -1 when this component's seat is 1; the chip updates multiply
        // totalChips by it.
        ret.result = 1;

        //update chips
        if (this.seat == 1)
        {
            ret.result = -1;
            // For seat 1 the loss is compared with the local chips on the table, otherwise with
            // the other side's; reaching or passing them marks the hand as defeated.
            if (ret.totalChips >= MiscData.Instance().ChipsOnTable)
            {
                ret.defeated = true;
            }
            else
            {
                ret.defeated = false;
            }

        }
        else
        {
            if (ret.totalChips >= MiscData.Instance().enemyChipsOnTable)
            {
                ret.defeated = true;
            }
            else
            {
                ret.defeated = false;
            }

        }

        //for offline
        GameController gc = Singleton.getInstance("GameController") as GameController;
        // Offline play never marks a defeat and leaves chip totals unchanged.
        if (gc.m_isOffLine)
        {
            ret.defeated = false;
        }
        else
        {
            // Example: totalChips 200 with seat 1 gives result -1, so ChipsOnTable and Chips fall
            // by 200 and enemyChipsOnTable rises by 200.
            MiscData.Instance().ChipsOnTable += ret.result * ret.totalChips;
            MiscData.Instance().Chips += ret.result * ret.totalChips;
            MiscData.Instance().enemyChipsOnTable -= ret.result * ret.totalChips;
        }

        //Update Local Value
        if (gc.matchType == (int)MATCH_TYPE.Practice)
        {

            // In practice matches the metric is sent only while task "101" is held, and the local
            // enemy info is refreshed either way.
            if (MiscData.Instance().hasTask("101"))
            {
                MiscData.Instance().UpdateMetricToServer("1001", 1);
            }

            Messenger.Broadcast("show_local_enemy_info");
        }

        // Any exception while reading fans is logged, and the dialog still shows the items added
        // before it.
        ret.fanList = new List<FanItem>();
        try
        {
            // Each fan id becomes one item whose number and name come from FanLogic.
            List<int> fans = AppGameData.getInstance().HuData.Hu.fanDetail;
            List<int> flowers = AppGameData.getInstance().HuData.Flowers;
            for (int i = 0; i < fans.Count; i++)
            {
                int fan = fans[i];
                FanItem fanItem = new FanItem();
                fanItem.fanNum = FanLogic.getNum(fan);
                fanItem.fanName = FanLogic.getName(fan);
                Debug.Log("got fan name " + fanItem.fanName+ " fan: " + fanItem.fanNum );
                ret.fanList.Add(fanItem);
            }

            for (int i = 0, j = flowers.Count; i < j; i++)
            {
                // Flower id 16 adds a fixed item worth 5, and id 17 only sets the hasDoubleFlower
                // flag.
                if (flowers[i] == 16)
                {
                    FanItem fanItem = new FanItem();
                    fanItem.fanName = FanEnum.fanToolName;
                    fanItem.fanNum = 5;
                    ret.fanList.Add(fanItem);
                }
                else if (flowers[i] == 17)
                {
                    ret.hasDoubleFlower = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // The dialog receives the result even when the fan list is empty.
        Messenger.Broadcast<HandResult>("show_hand_end_dlg", ret);
    }

    //check message for other action

    private bool checkMessage(GameObject obj, string message)
    {
        // Parses a JSON action message and updates UI state. Win or double actions open the win
        // dialog and lock touch; otherwise, outside auto play, each remaining action gets an
        // action button, and ting also stores call data and dims hand tiles. Returns true only
        // when the win dialog was shown.
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        Debug.Log("checkMessage : " + message);
        bool hasLeftAction = false;
        bool showWinButton = false;

        // The dispatcher is paused for each checked message; the calling sequence resumes it.
        MessageDispatcher.Instance().pauseMsg();

        // A null or blank message skips parsing but still reaches the unlock and auto-discard
        // checks below.
        if (message != null && message.Trim().Length > 0)
        {
            // If the JSON is not an object or has no usable actions list, nothing in the parse
            // branch runs.
            IDictionary actionsDic = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
            List<object> actionList = actionsDic != null ? actionsDic["actions"] as List<object> : null;

            if ((actionsDic != null) && (actionList != null))
            {
                Messenger.Broadcast("clear_action_btn");

                // count totals hu and double actions; faceValue and faceType come from the tileIDs
                // of the last hu action seen.
                int count = 0;
                int faceValue = 0;
                int faceType = 0;
                for (int i = 0; i < actionList.Count; i++)
                {
                    IDictionary actionDic = actionList[i] as Dictionary<string, object>;
                    string actType = actionDic["type"].ToString();
                    //if have hu
                    if ((actType == "hu") || (actType == "double"))
                    {
                        count++;

                        if (actType == "hu")
                        {
                            // A hu action must carry at least two tile ids: the first is the face
                            // value and the second the face type.
                            List<int> tileIDs = MJMessageHelper.parseIntList(actionDic["tileIDs"] as List<object>);
                            faceValue = tileIDs[0];
                            faceType = tileIDs[1];
                        }
                    }
                }

                //show Hu or double Action
                if (count > 0)
                {
                    // A win option takes priority: the other actions are not turned into buttons,
                    // and touch is locked until the dialog is answered.
                    showWinButton = true;
                    Messenger.Broadcast("show_win_dlg_3", count, faceValue, faceType);

                    Messenger.Broadcast("lock_tile_touch");
                }

                //If not win    no auto play
                if (!showWinButton && !gm.m_isAutoPlay)
                {
                    //显示出来
                    for (int i = 0; i < actionList.Count; i++)
                    {
                        // Second pass, used only with no win option and no auto play: builds one
                        // argument list per action and shows a button for each except grab.
                        IDictionary actionDic = actionList[i] as Dictionary<string, object>;
                        string actType = actionDic["type"].ToString();
                        ArrayList list = new ArrayList();
                        //if chi
                        if ("chi" == actType)
                        {
                            // chi and gang carry tileGroup, a list of face-id lists; each inner
                            // list becomes an ArrayList of ints in the action's argument list.
                            List<object> tileGroup = actionDic["tileGroup"] as List<object>;
                            for (int j = 0; j < tileGroup.Count; j++)
                            {
                                List<object> tileList = tileGroup[j] as List<object>;
                                ArrayList tileArray = new ArrayList();
                                for (int n = 0; n < tileList.Count; n++)
                                {
                                    tileArray.Add(int.Parse(tileList[n].ToString()));
                                }
                                Debug.Log("list.count = " + tileArray.Count + ", j=" + j);
                                list.Add(tileArray);
                            }
                        }
                        //if gang
                        if ("gang".Equals(actType))
                        {
                            List<object> tileGroup = actionDic["tileGroup"] as List<object>;
                            for (int j = 0; j < tileGroup.Count; j++)
                            {
                                List<object> tileList = tileGroup[j] as List<object>;
                                ArrayList tileArray = new ArrayList();
                                for (int n = 0; n < tileList.Count; n++)
                                {
                                    tileArray.Add(int.Parse(tileList[n].ToString()));
                                }
                                Debug.Log("list.count = " + tileArray.Count + ", j=" + j);
                                list.Add(tileArray);
                            }
                        }
                        //if Ting
                        if ("ting".Equals(actType))
                        {
                            // ting carries tileIDs as objects with tileId, callTileCount and
                            // callFans; each becomes a CallData.
                            List<object> tileIDList = actionDic["tileIDs"] as List<object>;
                            if (tileIDList != null)
                            {
                                for (int j = 0; j < tileIDList.Count; j++)
                                {
                                    IDictionary tileIDDic = tileIDList[j] as Dictionary<string, object>;
                                    Debug.Log("call item : " + MiniJSON.Json.Serialize(tileIDDic));
                                    // A CallData is added even if parsing fails, keeping any
                                    // fields filled before the error.
                                    LocalGameAgent.CallData data = new LocalGameAgent.CallData();
                                    try
                                    {
                                        data.tileId = int.Parse(tileIDDic["tileId"].ToString());
                                        data.callTileCount = int.Parse(tileIDDic["callTileCount"].ToString());

                                        List<object> fanDetail = tileIDDic["callFans"] as List<object>;
                                        Debug.Log("call Fans Count : " + fanDetail.Count.ToString());

                                        for (int n = 0; n < fanDetail.Count; n++)
                                        {
                                            data.callFans.Add(int.Parse(fanDetail[n].ToString()));
                                        }
                                    }
                                    catch
                                    {
                                        Debug.LogError("convert data is error!");
                                    }
                                    list.Add(data);
                                }

                                // The tile ids that can be discarded for ting stay lit; every
                                // other hand tile is dimmed.
                                ArrayList arr = new ArrayList();
                                Debug.Log("ting count : " + list.Count.ToString());
                                for (int k = 0; k < list.Count; k++)
                                {
                                    LocalGameAgent.CallData data = list[k] as LocalGameAgent.CallData;

                                    Debug.Log("tile : " + data.tileId.ToString());
                                    Debug.Log("callCount : " + data.callTileCount);

                                    arr.Add(data.tileId);
                                }

                                Messenger.Broadcast("unlock_tile_touch");

                                this.blackOtherTile(arr);
                                //收到听牌消息后   将听后可胡牌存储
                                gm.m_tingInfo = list;
                                // With the state set to preTingSelect, the pick-state unlock and
                                // auto-discard checks below do not fire for this message.
                                gm.m_threadState = ThreadState.preTingSelect;
                            }
                        }


                        //skip hu,double
                        if ((actType == "grab") || (actType == "hu") || (actType == "double"))
                        {
                            // grab, hu and double get no action button.
                            continue;
                        }

                        // The button receives the tile, the action type and the parsed list (chi
                        // groups, gang groups or CallData items).
                        Messenger.Broadcast("show_ui_action_3", obj, actType, list);
                        hasLeftAction = true;
                    }

                    if (hasLeftAction)
                    {
                        // Sent once, after all buttons were added.
                        Messenger.Broadcast("finish_add_ui_action");
                    }
                }
            }
        }

        //If Not Win And No Action
        if (!hasLeftAction && !showWinButton && this.seat == GameModel.SELF_SEAT && gm.m_threadState == ThreadState.pick)
        {
            // When nothing is offered, the local player may discard the drawn tile.
            Messenger.Broadcast("unlock_tile_touch");
        }

        //here has a warn condition
        if (!showWinButton && gm.m_isAutoPlay && this.seat == GameModel.SELF_SEAT && gm.m_threadState == ThreadState.pick)
        {
            // In auto play without a win option, the local seat discards the tile just checked.
            Messenger.Broadcast("discard_tile_req_3", obj, this.seat, string.Empty);
        }

        return showWinButton;
    }

    /// <summary>
    /// Dims every local hand tile whose face is not in the given list; matching faces stay lit.
    /// </summary>
    private void blackOtherTile(ArrayList tilefaces)
    {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList hands = gm.getHands(GameModel.SELF_SEAT);
        for (int i = 0; i < hands.Count; i++)
        {
            GameObject tile = hands[i] as GameObject;
            TileObj script = tile.GetComponent<TileObj>();
            int face = script.tileFace;
            bool keepWhite = false;
            for (int j = 0; j < tilefaces.Count; j++)
            {
                if (face == (int)tilefaces[j])
                {
                    keepWhite = true;
                    break;
                }
            }
            if (!keepWhite)
            {
                script.blackTile();
            }
        }
    }


    /// <summary>
    /// Returns the local position for this seat's next discard and increments its discard count in
    /// GameModel as a side effect. Slots fill rows of ten from tableFirst; from the 21st discard
    /// on, the third row keeps growing to the right.
    /// </summary>
    private Vector3 getTablePosition(int seat)
    {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;

        int count = gm.getDiscardCount(seat);
        Debug.Log("discard Count of seat:" + seat + " is " + count);
        // Example: count 4 with tileOffset 3 gives tableFirst + (12, 0, 0).
        if (count < 10)
        {
            Debug.LogWarning("-------0-10-------");
            Vector3 posOffset = new Vector3(1.0f * this.tileOffset * count, 0, 0);
            Vector3 newPos = this.tableFirst.transform.localPosition + posOffset;
            gm.setDiscardCount(count + 1, seat);
            return newPos;
        }
        else if (count < 20)
        {
            Debug.LogWarning("-------10-20-------");
            // Example: count 12 with tileOffset 3 and tileHeight 4 gives tableFirst + (6, 0, -4).
            Vector3 posOffset = new Vector3(1.0f * this.tileOffset * (count - 10), 0, -this.tileHeight);
            Vector3 newPos = this.tableFirst.transform.localPosition + posOffset;
            gm.setDiscardCount(count + 1, seat);
            return newPos;
        }
        else
        {
            Debug.LogWarning("-------20+-------");
            // The third row has no upper bound: count 25 gives tableFirst + (15, 0, -8) with the
            // same values.
            Vector3 posOffset = new Vector3(1.0f * this.tileOffset * (count - 20), 0, -this.tileHeight * 2);
            Vector3 newPos = this.tableFirst.transform.localPosition + posOffset;
            gm.setDiscardCount(count + 1, seat);
            return newPos;
        }
    }
}
