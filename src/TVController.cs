/*
 * Drives keyboard and joystick play of the local player's hand: it moves a raised-tile cursor
 * along the hand, cycles highlighted action buttons, and opens or closes the exit dialog. Update
 * reads at most one key per frame. After the robot-play and task-popup checks, it routes the key
 * to moveToDirection, moveToUpDown, okSelection or escPressed. Those act on two state machines:
 * curState for the game phase and focusState for where input focus sits. Game events arrive
 * through Messenger listeners registered in Awake and reset those states, for example a new deal
 * enters FirstPick and an action offer enters ChooseAction. The raised tile is held in dragObject
 * and touchCount, and backState snapshots the cursor when focus leaves the hand so switchToHands
 * can restore it.
 */
using System.Collections;
using UnityEngine;

public class TVController : MonoBehaviour
{
    /// <summary>
    /// Game phase that decides what arrow and confirm keys do. FirstPick and Picking move over the
    /// hand; ChooseAction, SecondChoose and winOrDouble cycle through button groups; End and
    /// waitNext handle the hand-end dialog; exitDlg marks the exit dialog as open.
    /// </summary>
    private enum TVTouchState
    {
        Idle,
        FirstPick,
        ChooseAction,
        SecondChoose,
        Picking,
        winOrDouble,
        End,
        waitNext,
        exitDlg
    }

    /// <summary>
    /// Where input focus sits: Up is the back button, Hands is the tile row and action buttons,
    /// dialog is a modal dialog. chooseAct only highlights while focus is Hands.
    /// </summary>
    private enum FocusState
    {
        Up,
        Hands,
        dialog
    }

    /// <summary>
    /// Kind of selection saved in RecvSelectObj: tile restores a hand index through touchDown, and
    /// actionChoose restores a button index through chooseAct.
    /// </summary>
    private enum recvType
    {
        dialog,
        actionChoose,
        tile
    }

    /// <summary>
    /// Snapshot of the cursor taken by makeBackState before focus leaves the hand; groupData holds
    /// the button list for action snapshots and is null for tile snapshots.
    /// </summary>
    private class RecvSelectObj
    {
        public recvType beforeState;
        public int index;
        public ArrayList groupData;
    }

    private GameController gc;
    private GameModel gm;
    /// <summary>
    /// When false, arrow keys do not move over the hand and confirm does not discard. It is toggled
    /// by the lock_tile_touch and unlock_tile_touch messages and set false by throwSelectTile after
    /// each discard.
    /// </summary>
    private bool receiveMouseTouch = false;


    [SerializeField]
    private GameObject matchInfoDlg;

    [SerializeField]
    private GameObject _exitModalDlg;

    [SerializeField]
    private GameObject _otherWillWinDlg;

    [SerializeField]
    private GameObject _autoRobotTipInfo;

    // for Drag:
    Vector3 move;
    Vector3 beginPosition;
    /// <summary>
    /// 1 while dragObject holds a raised tile, 0 otherwise; touchDown uses it to choose between
    /// raising, swapping and lowering.
    /// </summary>
    private int touchCount;
    /// <summary>
    /// Hand indices of tiles offered for a ting, appended in hand order by onTingClicked and
    /// emptied only by clearData at a new deal; tingSelectWay cycles the cursor through it.
    /// </summary>
    private ArrayList tingTileIndexList = new ArrayList();

    bool gameStart = false;
    /// <summary>
    /// Cursor position in the self seat's hand; wrapped into range by checkRangeInt before use.
    /// </summary>
    int curIndex = 0;
    /// <summary>
    /// Index into whichever button group the current state cycles through.
    /// </summary>
    int actionIndex = 0;
    int resultIndex = 0;
    /// <summary>
    /// Currently highlighted action button, the one okSelection sends; null when nothing is
    /// highlighted or focus is off the hand.
    /// </summary>
    GameObject actionObject = null;
    /// <summary>
    /// Found by name in Start; its UIView component supplies the uiActions list used in
    /// ChooseAction.
    /// </summary>
    GameObject UIObject;
    TVTouchState curState = TVTouchState.Idle;
    private FocusState focusState = FocusState.Hands;
    private ArrayList winOrDoubleGroup;
    private ArrayList secondGroup;
    public float baseLineY = 0.0f;
    public float tileHeigh = 4.0f;
    public float tileWideOffset = 1.0f;
    /// <summary>
    /// Distance a tile is shifted along its own back axis when raised, and forward when lowered.
    /// </summary>
    public float tapOffset = 0.45f;

    public GameObject btnBack = null;
    public GameObject cameraControl = null;

    /// <summary>
    /// Tile currently raised by the cursor, the one okSelection discards.
    /// </summary>
    GameObject dragObject;

    private bool multiGangSelectLock;
    /// <summary>
    /// State saved on entering the exit dialog and restored by onCloseCurDlg when the dialog
    /// closes.
    /// </summary>
    private TVTouchState beforeExitDlgTouchState;
    /// <summary>
    /// Cursor saved when focus moves to the back button or a dialog. It is cleared when a dialog is
    /// dismissed or a double action arrives, and it stays in place after being restored.
    /// </summary>
    private RecvSelectObj backState;

    void lockTileTouch() {
        receiveMouseTouch = false;
    }
    void unlockTileTouch() {
        receiveMouseTouch = true;
    }

    /// <summary>
    /// Subscribes to the game's broadcast messages; the handlers respond to game events by changing
    /// curState, focusState or the raised tile.
    /// </summary>
    void Awake()
    {
        Messenger.AddListener("lock_tile_touch", lockTileTouch);
        Messenger.AddListener("unlock_tile_touch", unlockTileTouch);

        Messenger.AddListener("clean_touch_state", recoverTileSelect);
        Messenger.AddListener("notify_end_game", onFinishGame);
        Messenger.AddListener<ArrayList>("notify_tv_win_dlg_1", onWinDlg);
        Messenger.AddListener<ArrayList>("notify_second_choose_1", onScecondChoose);
        Messenger.AddListener<GameObject>("check_sort_hover_1", onCheckHover);
        Messenger.AddListener<GameObject>("check_touch_down_1", onCheckTouchDown);
        Messenger.AddListener<bool>("multi_gang_select_lock", (bool l) => {
            this.multiGangSelectLock = l;
        });
        Messenger.AddListener<GameObject, string, ArrayList>("show_ui_action_3", onAddAction);
        Messenger.AddListener<int, ArrayList>("init_tile_result_2", onInitTile);
        Messenger.AddListener<GameObject>("notify_tv_pick_card_1", onPickTile);
        Messenger.AddListener<GameObject>("ui_close_dlg", onCloseDlg);
        Messenger.AddListener<int, int, int>("double_game_3", onDoubleAction);
        Messenger.AddListener<GameObject>("only_one_auto_ting_1", onAutoTing);
        Messenger.AddListener<ArrayList>("ting_button_clicked_1", onTingClicked);
        Messenger.AddListener("notify_select_last_tile", onSelectLastTile);
        Messenger.AddListener("notify_auto_play_begin", onAutoPlayBegin);
        Messenger.AddListener<int>("other_double_dlg_1", onBadNews);
        Messenger.AddListener<HandResult>("show_hand_end_dlg", onShowWinDlg);
        Messenger.AddListener<int>("control_tv_tips", onControlTips);
        Messenger.AddListener("match_game_over", onMatchGameOver);
    }

    private void onMatchGameOver() {
        curState = TVTouchState.End;
    }

    /// <summary>
    /// Index 0 hides the robot tip, and 1 to 3 pick its sprite, so tipIndex 2 shows "tishi444". Any
    /// other index throws inside the try; the exception is logged and the tip is left unchanged.
    /// </summary>
    private void onControlTips(int tipIndex) {
        if (tipIndex == 0) {
            if (_autoRobotTipInfo.activeInHierarchy) {
                _autoRobotTipInfo.SetActive(false);
            }
        } else {
            string[] sprites = new string[3] { "tishi333", "tishi444", "tishi555" };
            try {
                _autoRobotTipInfo.GetComponent<UISprite>().spriteName = sprites[tipIndex - 1];
                _autoRobotTipInfo.SetActive(true);
            } catch (System.Exception e) {
                UnityEngine.Debug.LogException(e);
                UnityEngine.Debug.Log("index is invalid " + tipIndex);
            }
        }
    }

    /// <summary>
    /// At hand end it closes the opponent-win warning and, if the exit dialog is up, asks for it to
    /// be dismissed. It then enters End, so the next confirm closes the result dialog through
    /// okSelection.
    /// </summary>
    void onShowWinDlg(HandResult hresult) {
        if (_otherWillWinDlg.activeInHierarchy) {
            _otherWillWinDlg.SetActive(false);
        }
        if (_exitModalDlg.activeInHierarchy) {
            Messenger.Broadcast("dismiss_modal_dlg");
        }
        changeState(TVTouchState.End);
        onControlTips(0);
    }

    void onBadNews(int chips) {
        if (curState == TVTouchState.exitDlg) {
        }
    }

    /// <summary>
    /// offset is -1 for left and +1 for right; nothing happens unless focus is on the hand.
    /// </summary>
    void moveToDirection(int offset)
    {
        if (focusState != FocusState.Hands) {
            return;
        }
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList hands = gm.getHands(GameModel.SELF_SEAT);

        switch (curState)
        {
            case TVTouchState.FirstPick:
                // With touch enabled the cursor moves and raises a tile, and the first move leaves
                // FirstPick for Picking. With touch locked during ting selection, the cursor jumps
                // only among ting tiles.
                if (receiveMouseTouch) {
                    curIndex += offset;
                    checkRangeInt(ref curIndex, hands.Count);
                    touchDown(curIndex);
                    curState = TVTouchState.Picking;
                } else {
                    if(gm.m_threadState == ThreadState.tingSelect) {
                        tingSelectWay(offset);
                    }
                }
                break;
            case TVTouchState.Picking:
                if(receiveMouseTouch) {
                    curIndex += offset;
                    checkRangeInt(ref curIndex, hands.Count);
                    touchDown(curIndex);
                } else {
                    if (gm.m_threadState == ThreadState.tingSelect) {
                        tingSelectWay(offset);
                    }
                }
                break;
            case TVTouchState.ChooseAction:
                // Subtracted rather than added, so the right arrow steps to the previous entry of
                // uiActions. The index wraps, e.g. with 3 buttons, index 0 minus 1 becomes 2.
                actionIndex -= offset;
                checkRangeInt(ref actionIndex, UIObject.GetComponent<UIView>().uiActions.Count);
                chooseAct(actionIndex, UIObject.GetComponent<UIView>().uiActions);
                break;
            case TVTouchState.SecondChoose:
                actionIndex += offset;
                checkRangeInt(ref actionIndex, secondGroup.Count);
                chooseAct(actionIndex, secondGroup, true);
                break;
            case TVTouchState.winOrDouble:
                actionIndex += offset;
                checkRangeInt(ref actionIndex, winOrDoubleGroup.Count);
                chooseAct(actionIndex, winOrDoubleGroup);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves the cursor offset steps through tingTileIndexList, wrapping at both ends, then raises
    /// that tile and shows the ting info whose tileId matches its face. Example: with list [2,5,9],
    /// curIndex 9 and offset 1, tmp is 3, which is past the end, so the cursor goes to hand index
    /// 2. If curIndex is not in the list, tn stays 0 and the cursor goes to hand index 0. An offset
    /// of 0 keeps the current tile and only refreshes the info.
    /// </summary>
    private void tingSelectWay(int offset) {
        UnityEngine.Debug.Log("check Ting Info. count is:" + tingTileIndexList.Count);
        int tn = 0;
        for (int i = 0; i < tingTileIndexList.Count; i++) {
            if (curIndex == (int)tingTileIndexList[i]) {
                UnityEngine.Debug.Log("found curIndex in list of:" + i);
                int tmp = i + offset;
                UnityEngine.Debug.Log("tmp is:" + tmp);
                if (tmp > tingTileIndexList.Count - 1) {
                    UnityEngine.Debug.Log("out range to 0");
                    tn = (int)tingTileIndexList[0];
                } else if (tmp < 0) {
                    UnityEngine.Debug.Log("less 0 to max");
                    tn = (int)tingTileIndexList[tingTileIndexList.Count - 1];
                } else {
                    UnityEngine.Debug.Log("use normal");
                    tn = (int)tingTileIndexList[tmp];
                }
            }
        }
        curIndex = tn;
        UnityEngine.Debug.Log("final index is:" + curIndex);
        touchDown(curIndex);
        // The old info is hidden before the loop, which then broadcasts new info for each matching
        // CallData.
        Messenger.Broadcast("hide_ting_info");
        GameModel t_gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList hands = t_gm.getHands(GameModel.SELF_SEAT);
        int tile_face = (hands[tn] as GameObject).GetComponent<TileObj>().tileFace;
        UnityEngine.Debug.Log("face is :" + tile_face);
        for (int i = 0; i < t_gm.m_tingInfo.Count; i++) {
            LocalGameAgent.CallData extcd = t_gm.m_tingInfo[i] as LocalGameAgent.CallData;
            if (extcd.tileId == tile_face) {
                UnityEngine.Debug.Log("Found !!!");
                Messenger.Broadcast<LocalGameAgent.CallData>("show_ting_info_1", extcd);
            }
        }
    }



    /// <summary>
    /// Handles Esc or joystick button 1. With a dialog focused, it dismisses the dialog and
    /// restores the hand. Otherwise, and only while the back button is clickable, it passes on
    /// offered actions or opens the exit dialog.
    /// </summary>
    private void escPressed() {
        if (_otherWillWinDlg.activeInHierarchy) {
            _otherWillWinDlg.SetActive(false);
        }

        if (focusState == FocusState.dialog)
        {
            UICamera.selectedObject = null;
            backState = null;//清空
            Messenger.Broadcast("dismiss_modal_dlg");
            //取消状态
            if(AppGameData.getInstance()._gameState != 0) {
                if (MiscData.Instance().BackButtonClickable == false) {
                    Messenger.Broadcast("set_back_button_visible", true);
                }
            }
            onCloseCurDlg();
        }
        else if(MiscData.Instance().BackButtonClickable)
        {
            // Esc is ignored while a second choice or a win-or-double choice is pending.
            bool dontDealWithIt = (curState == TVTouchState.SecondChoose || curState == TVTouchState.winOrDouble);
            if (curState == TVTouchState.ChooseAction) {
                Global.ClearActionColorPrompt();
                changeState(TVTouchState.Picking);
                // Passing is sent as a new GameObject carrying an ActionInfo whose actionType is
                // "qi", through the same do_action_request_2 message that okSelection uses for a
                // chosen button.
                GameObject passAction = new GameObject();
                passAction.AddComponent<ActionInfo>();
                passAction.GetComponent<ActionInfo>().actionType = "qi";

                Messenger.Broadcast("do_action_request_2", GameModel.SELF_SEAT, passAction);
                Messenger.Broadcast("hide_action_btn");
                actionObject = null;
                backState = null;
            }
            else if(!dontDealWithIt){
                // Lowers the raised tile before the exit dialog opens, so no tile stays raised
                // behind it.
                downSelectTile();

                //进入信息框
                Messenger.Broadcast<bool>("back_button_pressed_1", false);
                exitDlgStateChange();
            }
        }
    }

    /// <summary>
    /// Records curState for onCloseCurDlg to restore. In Practice the state becomes Idle; otherwise
    /// it becomes exitDlg, which onSelectLastTile checks so it does not raise a tile.
    /// </summary>
    private void exitDlgStateChange() {
        beforeExitDlgTouchState = curState;
        changeFocusState(FocusState.dialog);
        if (gc.curState == GameCtrlState.Practice) {
            changeState(TVTouchState.Idle);
        } else {
            changeState(TVTouchState.exitDlg);
        }
    }

    /// <summary>
    /// Handles the confirm key. With focus on the back button it opens the exit dialog state;
    /// otherwise it acts on curState.
    /// </summary>
    private void okSelection()
    {
        if (focusState == FocusState.Up)
        {
            exitDlgStateChange();
        }
        else
        {
            switch (curState)
            {
                case TVTouchState.FirstPick:
                case TVTouchState.Picking:
                    if (dragObject != null)
                    {
                        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
                        // During ting selection touch is unlocked first, so the receiveMouseTouch
                        // check below lets the discard through.
                        if(gm.m_threadState == ThreadState.tingSelect) {
                            unlockTileTouch();
                        }
                        if (receiveMouseTouch) {
                            throwSelectTile();
                        }
                    }
                    break;
                case TVTouchState.ChooseAction:
                    if (actionObject != null)
                    {
                        Global.ClearActionColorPrompt();
                        changeState(TVTouchState.Picking);
                        Messenger.Broadcast<int, GameObject>("do_action_request_2", GameModel.SELF_SEAT, actionObject);
                        Messenger.Broadcast("hide_action_btn");
                        actionObject = null;
                    }
                    break;
                case TVTouchState.SecondChoose:
                    {
                        // A choice's chiPlaneLogic child may reference a thrown tile with a prompt
                        // colour; that colour is cleared before the chosen object is sent.
                        GameObject choice = (secondGroup[actionIndex] as GameObject);
                        GameObject centerTile = choice.GetComponentInChildren<chiPlaneLogic>().thrownTile;
                        if(null != centerTile) {
                            centerTile.GetComponent<TileObj>().clearPromptColor();
                        }
                        
                        changeState(TVTouchState.Picking);
                        Messenger.Broadcast<int, GameObject>("do_ui_choose_request_2", GameModel.SELF_SEAT, (secondGroup[actionIndex] as GameObject));
                        break;
                    }
                case TVTouchState.End:
                    // Moving to waitNext makes later confirms fall to the default branch until
                    // onInitTile sets FirstPick.
                    changeState(TVTouchState.waitNext);
                    Messenger.Broadcast("close_hand_end_dlg_1", true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// offset 1 is Up and -1 is Down. Up moves focus from the hand to the back button, except
    /// during a win-or-double choice. Down returns focus to the hand only once the game status
    /// reaches GAME_STATUS_GAMING.
    /// </summary>
    void moveToUpDown(int offset)
    {
        if (offset == 1 && focusState == FocusState.Hands) {
            if (MiscData.Instance().BackButtonClickable) {
                if (curState != TVTouchState.winOrDouble) {
                    switchToUp();
                }
            }
        } else if(offset == -1 && focusState == FocusState.Up && AppGameData.getInstance()._gameState >= AppGameData.GAME_STATUS_GAMING) {
            switchToHands();
            // After switchToHands restores the snapshot, moveToDirection(1) steps actionIndex once
            // more and re-highlights. With locked touch, the restored tile is lowered again.
            if (curState == TVTouchState.ChooseAction || curState == TVTouchState.SecondChoose) {
                downSelectTile();
                moveToDirection(1);
            } else if (! receiveMouseTouch) {
                downSelectTile();
            }
        }
    }

    /// <summary>
    /// Gives btnBack the LocationSetter focus, then snapshots the cursor so pressing Down can
    /// restore it.
    /// </summary>
    private void switchToUp() {
        ArrayList l = new ArrayList();
        l.Add(btnBack);
        LocationSetter.initLocation(btnBack, l, GUIEffectType.normal);
        changeFocusState(FocusState.Up);

        makeBackState();
    }

    private void switchToHands() {
        changeFocusState(FocusState.Hands);
        UICamera.selectedObject = null;
        recvBackState();
    }

    /// <summary>
    /// Snapshots the cursor for recvBackState and turns off its visual: the action highlight is
    /// closed, or the raised tile is lowered. SecondChoose is saved as actionChoose with
    /// secondGroup, so it is restored through chooseAct like the main buttons. States other than
    /// those listed leave the earlier backState in place.
    /// </summary>
    private void makeBackState()
    {
        UnityEngine.Debug.Log("---make Back State curState is:" + curState + "---");
        switch (curState)
        {
            case TVTouchState.ChooseAction:
                backState = new RecvSelectObj();
                backState.beforeState = recvType.actionChoose;
                backState.index = actionIndex;
                backState.groupData = UIObject.GetComponent<UIView>().uiActions;
                if (actionObject != null) {
                    Global.highLightClose(actionObject);
                    actionObject = null;
                }
                break;
            case TVTouchState.SecondChoose:
                backState = new RecvSelectObj();
                backState.beforeState = recvType.actionChoose;
                backState.index = actionIndex;
                backState.groupData = this.secondGroup;
                if (actionObject != null) {
                    Global.highLightClose(actionObject);
                    actionObject = null;
                }
                break;
            case TVTouchState.FirstPick:
            case TVTouchState.Picking:
                backState = new RecvSelectObj();
                backState.beforeState = recvType.tile;
                backState.index = curIndex;
                backState.groupData = null;
                downSelectTile();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reapplies the snapshot: a tile snapshot raises the saved hand index again, and an action
    /// snapshot re-highlights the saved button. backState is kept, so a later switchToHands
    /// restores the same cursor unless something has cleared it.
    /// </summary>
    private void recvBackState()
    {
        UnityEngine.Debug.Log("---Recv Back State back is :" + backState + "---");
        if (backState != null) {
            UnityEngine.Debug.Log("---Recv info is type:" + backState.beforeState + " index:" + backState.index + "---");
            switch (backState.beforeState) {
                case recvType.tile:
                    curIndex = backState.index;
                    touchDown(backState.index);
                    break;
                case recvType.actionChoose:
                    UnityEngine.Debug.Log("list count is:" + backState.groupData.Count);
                    actionIndex = backState.index;
                    chooseAct(actionIndex, backState.groupData);
                    break;
                default:
                    break;
            }
        }
    }

    //***************************************************
    // 键盘具体基本操作（左右移动选牌）
    //***************************************************
    void Update()
    {
        // Keys are handled only during Practice, Match or VsPlayer. At most one key is processed
        // per frame, checked in the order Up, Left, Right, Down, confirm, Esc, any other key.
        if (gameBegin())
        {
            #region 检查可能影响焦点的键盘来自对话框的按键

            bool pressAnyKey = false;
            // 检查 上
            if (Input.GetKeyDown(KeyCode.UpArrow)) { 
                // While the robot plays, the key only goes to cancleTuoGuan and is consumed; an
                // open task-complete popup likewise consumes the key and is dismissed.
                if(cancleTuoGuan()) {
                    return;
                }
                if(haveMission()) {
                    return;
                }
                moveToUpDown(1);
                
            }
            // 检查 左
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                if (cancleTuoGuan())
                {
                    return;
                }
                if (haveMission())
                {
                    return;
                }
                moveToDirection(-1);
            }
            // 检查 右
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (cancleTuoGuan())
                {
                    return;
                }
                if(haveMission()) {
                    return;
                }
                moveToDirection(1);
            }
            // 检查 下
            else if (Input.GetKeyDown(KeyCode.DownArrow)) 
            {
                if (cancleTuoGuan())
                {
                    return;
                }
                if (haveMission())
                {
                    return;
                }
                moveToUpDown(-1);
            }
            // 检查 确认
            else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Joystick1Button0)) 
            {
                pressAnyKey = true;
                onControlTips(0);
                if (cancleTuoGuan()) {
                    return;
                }
                if(haveMission()) {
                    return;
                }
                // Once self ting is set, confirm shows the hu info instead of calling okSelection.
                // The exceptions are at hand end, during a win-or-double choice, or with focus off
                // the hand.
                if (gm.m_selfTing && curState != TVTouchState.End) {
                    if (curState != TVTouchState.winOrDouble) {
                        if(focusState == FocusState.Hands) {
                            Messenger.Broadcast<LocalGameAgent.CallData>("show_ting_info_1", gm.m_huData);
                        }
                    }
                } else {
                    okSelection();
                }
            }
            // 按Esc
            else if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
            {
                if (cancleTuoGuan())
                {
                    return;
                }
                if (haveMission())
                {
                    return;
                }
                escPressed();
            }
            // 按下其他的键
            else if (Input.anyKeyDown && Utilities.checkExcludeKeyCode()) {
                pressAnyKey = true;
                Debug.Log("Input.inputString :" + Input.anyKey);
                onControlTips(0);
                if (cancleTuoGuan()) {
                    return;
                }
                if (gm.m_selfTing && curState != TVTouchState.End)
                {
                    if (curState != TVTouchState.winOrDouble)
                    {
                        if (focusState == FocusState.Hands)
                        {
                            Messenger.Broadcast<LocalGameAgent.CallData>("show_ting_info_1", gm.m_huData);
                        }
                    }
                }
                else
                {
                    okSelection();
                }
            }

            // The ting info stays up only while a key is held; it is hidden on the first frame
            // with no key down.
            if (!Input.anyKey)
            {
                if (gm.m_selfTing)
                {
                    Messenger.Broadcast("hide_ting_info");
                }
            }

            #endregion
        }
    }

    private void changeFocusState(FocusState f) {
        UnityEngine.Debug.Log("--------change Focus State from:" + focusState + "  to: " + f + "---------------");
        focusState = f;
    }

    /// <summary>
    /// Wraps index into acts, moves the highlight from the previous actionObject to the new one,
    /// and stores it. With focus off the hand nothing is highlighted and actionObject becomes null.
    /// Choosing the same object again leaves its highlight untouched.
    /// </summary>
    private void chooseAct(int index, ArrayList acts, bool isSecond = false)
    {
        int maxNum = acts.Count;
        UnityEngine.Debug.Log("count : " + maxNum);
        checkRangeInt(ref index, maxNum);
        UnityEngine.Debug.Log("5");

        GameObject obj = acts[index] as GameObject;
        if (actionObject != null) {
            if (actionObject != obj) {
                Global.highLightClose(actionObject);
                if (focusState == FocusState.Hands) {
                    Global.highLightAround(obj);
                } else {
                    obj = null;
                }
            }
        } else {
            if (focusState == FocusState.Hands) {
                Global.highLightAround(obj);
            } else {
                obj = null;
            }
        }
        actionObject = obj;

        //窗口模态中,存储gameAndClick
        if (focusState == FocusState.dialog && !isSecond)
        {
            TVTouchState beforeStateTmp = curState;
            this.beforeExitDlgTouchState = TVTouchState.ChooseAction;
            curState = TVTouchState.ChooseAction;
            makeBackState();
            curState = beforeStateTmp;
        }
        UnityEngine.Debug.Log("5.1");
    }

    /// <summary>
    /// Raises the tile at the wrapped hand index. If nothing is raised it raises the tile, if a
    /// different tile is raised it swaps them, and the same tile stays raised. A target not tagged
    /// MyTile lowers any raised tile. Touching a tile while the robot plays calls
    /// Global.autoPlay(false, SELF_SEAT).
    /// </summary>
    private void touchDown(int index)
    {
        Messenger.Broadcast("user_action_random");
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        var tmp = getPosTile(index);
        if (tmp && tmp.tag == "MyTile")
        {
            if (touchCount == 0)
            {
                selectTile(tmp);
            }
            else if (tmp != dragObject)
            {
                downSelectTile();
                selectTile(tmp);
            }

            if (gm.TrustRobot) {
                Global.autoPlay(false, GameModel.SELF_SEAT);
            }
        }
        else if (touchCount == 1)
        {
            downSelectTile();
        }
    }

    // Use this for initialization
    void Start()
    {
        gc = Singleton.getInstance("GameController") as GameController;
        gm = Singleton.getInstance("GameModel") as GameModel;

        UIObject = GameObject.Find("Main Camera");
    }


    /// <summary>
    /// Waits for the end of the frame before highlighting the first second-choice entry. isSecond
    /// true skips the dialog snapshot, and the raised tile is lowered after the highlight.
    /// </summary>
    IEnumerator waitNextSecond(ArrayList actions)
    {
        yield return new WaitForEndOfFrame();
        actionIndex = 0;
        chooseAct(actionIndex, actions, true);
        downSelectTile();
    }

    /// <summary>
    /// Applies the same end-of-frame delay for action and win-or-double groups, but lowers the tile
    /// before highlighting entry 0.
    /// </summary>
    IEnumerator waitNext(ArrayList actions)
    {
        yield return new WaitForEndOfFrame();
        actionIndex = 0;
        downSelectTile();
        chooseAct(actionIndex, actions);
    }

    /// <summary>
    /// The button list comes from UIView.uiActions rather than from the list passed with the
    /// message.
    /// </summary>
    void onAddAction(GameObject con, string act, ArrayList actions) {
        UnityEngine.Debug.Log("switchToChooseAction");
        changeState(TVTouchState.ChooseAction);
        StartCoroutine(waitNext(UIObject.GetComponent<UIView>().uiActions));
    }

    /// <summary>
    /// On a new deal, resets to FirstPick with focus on the hand and forgets the ting tiles from
    /// the previous hand.
    /// </summary>
    void onInitTile(int seat, ArrayList hands) {
        Messenger.Broadcast("task_complete_show_dismiss");
        UICamera.selectedObject = null;
        changeState(TVTouchState.FirstPick);
        changeFocusState(FocusState.Hands);
        clearData();
    }

    private void clearData() {
        tingTileIndexList.Clear();
    }

    /// <summary>
    /// Points the cursor at the last hand slot and raises the drawn tile directly, but only when
    /// focus is on the hand.
    /// </summary>
    void onPickTile(GameObject pickTile) {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        var hands = gm.getHands(GameModel.SELF_SEAT);
        curIndex = hands.Count - 1;
        if (focusState == FocusState.Hands) {
            changeState(TVTouchState.Picking);
            selectTile(pickTile);
        }
    }

    void onFinishGame() {
        changeState(TVTouchState.End);
    }

    void onScecondChoose(ArrayList actionGroup)
    {
        changeState(TVTouchState.SecondChoose);
        // secondGroup is a shallow copy, so later changes to the sender's list do not alter the
        // list okSelection indexes.
        this.secondGroup = (ArrayList)actionGroup.Clone();
        StartCoroutine(waitNextSecond(actionGroup));
    }

    void onWinDlg(ArrayList actionGroup)
    {
        onControlTips(0);
        curIndex = 0;
        changeState(TVTouchState.winOrDouble);
        // Makes the same kind of copy for win-or-double; the group's first element also gets the
        // LocationSetter focus.
        this.winOrDoubleGroup = new ArrayList(actionGroup);
        StartCoroutine(waitNext(actionGroup));
        LocationSetter.initLocation(actionGroup[0] as GameObject, actionGroup, GUIEffectType.inGame);
    }

    void onCheckTouchDown(GameObject obj) {
    }

    /// <summary>
    /// When hover reports a different tile while one is raised, dragObject is retargeted to it
    /// without moving either tile, so the next discard uses the hovered tile.
    /// </summary>
    void onCheckHover(GameObject realUp) {
        if (realUp != dragObject && dragObject != null) {
            UnityEngine.Debug.Log("onCheckHover==>DragObject : " + dragObject.GetInstanceID() + ", realUp : " + realUp.GetInstanceID());
            dragObject = realUp;
        }
    }

    /// <summary>
    /// Lowers any raised tile first, then raises this one only in Picking, FirstPick or Idle.
    /// </summary>
    void selectTile(GameObject tile) {
        downSelectTile();//防止不成对
        if (curState == TVTouchState.Picking || curState == TVTouchState.FirstPick || curState == TVTouchState.Idle) {
            dragObject = tile;
            beginPosition = dragObject.transform.localPosition;
            // Raising shifts the tile by tapOffset along its own back axis. The loop then steps it
            // forward while its local y is more than 0.5 above 30, so repeated raises do not stack
            // past that height.
            tile.transform.position = tile.transform.TransformPoint(Vector3.back * tapOffset);
            while (dragObject.transform.localPosition.y - 30.0f > 0.5f) {
                dragObject.transform.position = dragObject.transform.TransformPoint(- Vector3.back * tapOffset);
                Utilities.LogInfo(true, 1);
            }
            Utilities.playSoundEffect("鼠标滑过牌");
            touchCount = 1;
            Global.highLightAround(tile);
        }
    }

    /// <summary>
    /// Reverses selectTile: shifts forward by tapOffset and, if local y then falls more than 0.3
    /// below 30, shifts back once. It then clears the highlight and the selection, and does nothing
    /// when no tile is raised.
    /// </summary>
    void downSelectTile()
    {
        if(dragObject) {
            dragObject.transform.position = dragObject.transform.TransformPoint(- Vector3.back * tapOffset);
            if (dragObject.transform.localPosition.y - 30.0f < -0.3f) {
                dragObject.transform.position = dragObject.transform.TransformPoint(Vector3.back * tapOffset);
                Debug.Log("y : " + dragObject.transform.localPosition.y);
                Utilities.LogInfo(true, 1);
            }
            Global.highLightClose(dragObject);
            dragObject = null;
            touchCount = 0;
        }
    }

    /// <summary>
    /// Forgets the selection without moving the tile or clearing its highlight.
    /// </summary>
    void recoverTileSelect()
    {
        dragObject = null;
        touchCount = 0;
    }

    /// <summary>
    /// Discards dragObject. During ting or pre-ting selection the whole hand is relit and the tile
    /// itself is lit; in ting selection the ting action with the tile's face is sent before the
    /// discard request. Touch is then locked until unlock_tile_touch arrives, and the tile is
    /// forgotten without being lowered.
    /// </summary>
    void throwSelectTile() {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        if (gm.m_threadState == ThreadState.tingSelect || gm.m_threadState == ThreadState.preTingSelect) {//小于13张时用户不应选择非听牌的牌。
            Global.lightAllHands();
        }

        if (gm.m_threadState == ThreadState.tingSelect) {
            Messenger.Broadcast("hide_ting_info");
            Messenger.Broadcast<int, int>("self_ting_action_2", dragObject.GetComponent<TileObj>().tileFace, GameModel.SELF_SEAT);
        }
        if (gm.m_threadState == ThreadState.tingSelect || gm.m_threadState == ThreadState.preTingSelect) {
            dragObject.GetComponent<TileObj>().lightTile();
        }

        Messenger.Broadcast("discard_tile_req_3", dragObject, GameModel.SELF_SEAT, string.Empty);
        Messenger.Broadcast("hide_action_btn");
        lockTileTouch();
        dragObject = null;
        touchCount = 0;
    }

    /// <summary>
    /// Translates the tile at index 1.0 along its back axis and marks it as dragObject, leaving
    /// touchCount and the highlight unchanged.
    /// </summary>
    void chooseTile(int index)
    {
        GameObject selectTile = getPosTile(index);
        if(selectTile != null) {
            selectTile.transform.Translate(Vector3.back * 1.0f);
            dragObject = selectTile;
        }
    }

    /// <summary>
    /// Looks up the self-seat tile at index after checkRangeInt wraps it.
    /// </summary>
    GameObject getPosTile(int index)
    {
        GameModel gm = Singleton.getInstance("GameModel") as GameModel;
        ArrayList hands = gm.getHands(GameModel.SELF_SEAT);
        bool isChange = checkRangeInt(ref index, hands.Count);
        if (! isChange) {
            return hands[index] as GameObject;
        }
        return null;
    }

    /// <summary>
    /// wrap an int value into the range 0 .. max - 1;
    /// </summary>
    /// <param name="index">value need to check</param>
    /// <param name="max">max range value</param>
    /// <returns>always false</returns>
    bool checkRangeInt(ref int index, int max)
    {
 	    // Example: with max 5, -1 becomes 4 and 5 becomes 0. Values further out, such as -3 or 7,
 	    // also become 4 or 0, so this is not a modulo.
 	    bool isChange = false;
        if(index < 0) {
            index = max - 1;
        } else if(index > max - 1) {
            index = 0;
        }
        return isChange;
    }

    void changeState(TVTouchState newState) {
        curState = newState;
    }

    /// <summary>
    /// Restores the hand after a dialog closes, only while a game runs and never in End or in a
    /// Match. The saved state is checked again because it may itself be End. An action state then
    /// re-highlights through moveToDirection; locked touch lowers the tile and resets both states
    /// to Idle; otherwise the last tile is raised.
    /// </summary>
    void onCloseCurDlg() {
        UnityEngine.Debug.Log("onCloseDlg1 : " + curState + ", focus:" + focusState + ", backstate : " + backState + "," + gc.curState);
        if (gameBegin())
        {
            if (curState == TVTouchState.End || gc.curState == GameCtrlState.Match) {
                return;
            }

            changeState(beforeExitDlgTouchState);
            UnityEngine.Debug.Log("onCloseDlg3 : " + curState + ", focus:" + focusState + ", backstate : " + backState);
            if (curState == TVTouchState.End || gc.curState == GameCtrlState.Match) {
                return;
            }
            switchToHands();
            if (curState == TVTouchState.ChooseAction || curState == TVTouchState.SecondChoose) {
                moveToDirection(1);
            } else if(!receiveMouseTouch) {
                downSelectTile();
                beforeExitDlgTouchState = TVTouchState.Idle;
                changeState(TVTouchState.Idle);
            } else {
                onSelectLastTile();
            }
        }
    }

    void onCloseDlg(GameObject dlg) {
        onCloseCurDlg();        
    }

    /// <summary>
    /// Pulls focus back to the hand after a double, dropping any snapshot so switchToHands restores
    /// nothing. In ChooseAction the highlight is rebuilt by moveToDirection.
    /// </summary>
    void onDoubleAction(int seat, int fan, int doubles) {
        if (focusState == FocusState.Up || focusState == FocusState.dialog) {
            backState = null;
            switchToHands();
            if (curState == TVTouchState.ChooseAction) {
                downSelectTile();
                moveToDirection(1);
            } else if(!receiveMouseTouch) {
                downSelectTile();
            }
        }
    }

    /// <summary>
    /// Lowers any raised tile when only_one_auto_ting_1 arrives.
    /// </summary>
    void onAutoTing(GameObject tingTile) {
       
        downSelectTile();
    }

    /// <summary>
    /// Collects the hand indices whose face matches a CallData tileId. For example, tileIds 3 and 7
    /// in a hand with faces [1,3,3,7] give indices 1, 2 and 3, which are appended to
    /// tingTileIndexList. It then raises the first listed tile and calls tingSelectWay(0) to show
    /// its info. Sorting arr does not change which faces match.
    /// </summary>
    void onTingClicked(ArrayList extInfo) {
        ArrayList arr = new ArrayList();
        for(int i=0;i<extInfo.Count;i++) {
            LocalGameAgent.CallData cd = extInfo[i] as LocalGameAgent.CallData;
            arr.Add(cd.tileId);
        }
        arr.Sort();

        ArrayList l_hands = gm.getHands(GameModel.SELF_SEAT);
        int curFace = 0;
        bool isHave = false;
        for (int i = 0; i < l_hands.Count; i++) {
            isHave = false;
            GameObject tmpGo = l_hands[i] as GameObject;
            int t_tileFace = tmpGo.GetComponent<TileObj>().tileFace;
            for (int j = 0; j < arr.Count; j++) {
                if (t_tileFace == (int)arr[j]) {
                    isHave = true;
                    break;
                }
            }

            if (isHave) {
                UnityEngine.Debug.Log("add " + i);
                tingTileIndexList.Add(i);
            }
        }

        curIndex = (int)tingTileIndexList[0];
        touchDown(curIndex);
        tingSelectWay(0);
    }

    void onAutoPlayBegin() {
        UnityEngine.Debug.Log("On Auto Play Begin");
        downSelectTile();
    }

    //预先听以后牌判断等待的时候去选择最后一张牌
    void onSelectLastTile() {
        // In FirstPick the tip at index 2 is shown before the checks below. ChooseAction and
        // exitDlg leave the cursor alone; otherwise the last hand tile is raised and the state
        // becomes Picking.
        if (curState == TVTouchState.FirstPick) {
            onControlTips(2);
        }
        if (curState == TVTouchState.ChooseAction ||
            curState == TVTouchState.exitDlg) {
            return;
        }

        curIndex = gm.getHands(GameModel.SELF_SEAT).Count - 1;
        touchDown(curIndex);
        changeState(TVTouchState.Picking);
    }

    /// <summary>
    /// Returns true while the robot plays, which consumes the key. With touch enabled it raises the
    /// last tile, and touchDown then sees TrustRobot and calls Global.autoPlay(false, SELF_SEAT).
    /// </summary>
    private bool cancleTuoGuan() {
        if (gm.TrustRobot) {
            onControlTips(0);
            Messenger.Broadcast("user_action_random");
            if (receiveMouseTouch) {
                curIndex = gm.getHands(GameModel.SELF_SEAT).Count - 1;
                touchDown(curIndex);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only these three controller states count as a running game for key handling and dialog
    /// restore.
    /// </summary>
    private bool gameBegin() {
        return gc.curState == GameCtrlState.Practice || gc.curState == GameCtrlState.Match || gc.curState == GameCtrlState.VsPlayer;
    }

    private bool haveMission() {
        // The flag is read before the dismiss broadcast, so the key that dismisses the popup is
        // still consumed.
        bool b = MiscData.Instance().TaskCompleteShowing;
        if(MiscData.Instance().TaskCompleteShowing) {
            Debug.Log("Check Mission and will hide task show");
            Messenger.Broadcast("task_complete_show_dismiss");
        }
        
        return b;
    }
}
