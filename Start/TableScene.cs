// Level 1, table part: the game table, its players, tiles, action buttons and dialogs, and the prefabs it loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Scenes;

public static class TableScene
{
    public static void Build()
    {
        RegisterPrefabs();
        // GameObject.Find only finds active objects, so UI Root must be active here or .transform
        // throws.
        Transform ui = GameObject.Find("UI Root").transform;

        // the game's logic: controller (a practice room unless the lobby picks another), model, proxy
        GameObject logic = Obj("GameController", null, typeof(GameController), typeof(GameModel), typeof(GameProxy), typeof(ConfigForDebug));
        GameController gc = logic.GetComponent<GameController>();
        gc.matchType = (int)MATCH_TYPE.Practice;
        // The practice room's defaults: round time 15, first wait 10, next wait 10, and the
        // "green" back material.
        gc.roomData = new RoomData { name = "练习场", roundTime = 15, initWaitTime = 10, nextWaitTime = 10, backMtlName = "green" };
        logic.GetComponent<GameModel>().selfOriginPos = new Vector3(0, 30, 0);

        GameObject table = Obj("Table", null, typeof(MeshRenderer), typeof(TableView), typeof(TileChooseView));
        table.GetComponent<Renderer>().sharedMaterial = Resources.Load<Material>("Model/Texture/Materials/zhuozi");
        TileChooseView choose = table.GetComponent<TileChooseView>();
        // The tile chooser's base point, (0, 32, -12), lies at the same height and depth as the
        // action buttons' base below.
        choose.basicPosition = new Vector3(0, 32, -12);
        choose.btnOffset = 12;
        TableView view = table.GetComponent<TableView>();
        // side is -1 for the own seat and 1 for the enemy's, which mirrors every z offset in
        // Player.
        view.selfPlayer = Player("selfPlayer", 0, -1);
        view.otherPlayer = Player("enemyPlayer", 1, 1);

        GameObject info = Obj("TableInfo", null, typeof(roomTableInfo));
        GameObject total = Obj("roomTotal", info.transform);
        GameObject time = Obj("timeTotal", info.transform);
        // The time group starts hidden while the room group stays visible. All five fields go in
        // by name.
        time.SetActive(false);
        roomTableInfo room = info.GetComponent<roomTableInfo>();
        Set(room, "roomLevel", Obj("roomLevel", total.transform, typeof(TextMesh)));
        Set(room, "roomRate", Obj("roomRate", total.transform, typeof(TextMesh)));
        Set(room, "roomTotal", total);
        Set(room, "timeNum", Obj("timeNum", time.transform, typeof(TextMesh)));
        Set(room, "timeTotal", time);
        Set(room, "tableObject", table);

        GameObject ting = Obj("TingInfo", null, typeof(TingInfo));
        TingInfo tingInfo = ting.GetComponent<TingInfo>();
        tingInfo.elementWide = 3;
        tingInfo.tileScale = Vector3.one;
        tingInfo.leftCntScale = Vector3.one;
        // Each name must match a public field of TingInfo exactly; otherwise GetField returns null
        // and SetValue throws. Every part starts inactive.
        foreach (string part in new[] { "tiles", "leftCnts", "BK", "head", "tingFan", "Double" })
        {
            GameObject p = Obj(part, ting.transform);
            p.SetActive(false);
            typeof(TingInfo).GetField(part).SetValue(tingInfo, p);
        }

        // the hu / double dialog and the opponent-may-win notice
        GameObject dlg = Obj("DoubleDlg", ui, typeof(initDoubleDlg));
        initDoubleDlg dd = dlg.GetComponent<initDoubleDlg>();
        GameObject win = Obj("Win", dlg.transform, typeof(UIWidget));
        GameObject lose = Obj("Lose", dlg.transform, typeof(UIWidget));
        dd.m_doubleDlg = win;
        dd.m_loseDlg = lose;
        dd.m_self_icon = Obj("SelfIcon", win.transform, typeof(UILabel));
        dd.m_self_static = Obj("SelfStatic", win.transform, typeof(UILabel));
        dd.m_doubleInfo = Obj("DoubleInfo", win.transform, typeof(UILabel));
        // Hu sits right at x 150 and Double left at x -150, both at y -100.
        dd.m_hu = Obj("Hu", win.transform, typeof(UISprite), typeof(BoxCollider), typeof(HuAction));
        dd.m_hu.GetComponent<UISprite>().spriteName = "hu";
        dd.m_hu.transform.localPosition = new Vector3(150, -100, 0);
        dd.m_double = Obj("Double", win.transform, typeof(UISprite), typeof(BoxCollider), typeof(doubleAction));
        dd.m_double.GetComponent<UISprite>().spriteName = "double";
        dd.m_double.transform.localPosition = new Vector3(-150, -100, 0);
        dd.m_other_icon = Obj("OtherIcon", lose.transform, typeof(UILabel));
        dd.m_other_static = Obj("OtherStatic", lose.transform, typeof(UILabel));
        // When the lobby part is built, the lobby's ModalDlg is reused; otherwise a hidden
        // placeholder is made under UI Root so _exitDlg and _exitModalDlg are never null.
        GameObject modal = Lobby("ModalDlg") ?? Hidden("ModalDlg", ui);
        Set(dd, "_exitDlg", modal);
        // Both panels are hidden only after all their children are wired.
        win.SetActive(false);
        lose.SetActive(false);

        GameObject tip = Obj("AutoRobotTip", ui, typeof(UISprite));
        // The auto-play tip starts hidden; the start button stays visible.
        tip.SetActive(false);
        GameObject start = Obj("startGame", ui, typeof(UISprite), typeof(BoxCollider), typeof(startGame));
        start.GetComponent<UISprite>().spriteName = "startGame";

        // the camera: action buttons (UIView), taps on tiles and buttons, TV keys
        GameObject cam = Obj("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(UIView), typeof(UITouch), typeof(clickTouch), typeof(TVController));
        // The MainCamera tag is what lets Camera.main find this camera.
        cam.tag = "MainCamera";
        UIView uiView = cam.GetComponent<UIView>();
        uiView.uiBaseObject = Obj("ActionBase", null);
        // The action buttons start at (15, 32, -12), 15 to the right of the tile chooser's base.
        // Their offset is -5 where the chooser's is 12.
        uiView.uiBaseObject.transform.localPosition = new Vector3(15, 32, -12);
        uiView.btnOffset = -5;
        TVController tv = cam.GetComponent<TVController>();
        Set(tv, "_exitModalDlg", modal);
        Set(tv, "_otherWillWinDlg", lose);
        Set(tv, "_autoRobotTipInfo", tip);
        // btnBack is null when the lobby part has not been built.
        tv.btnBack = Lobby("button_back_widget");

        GameObject camera = Obj("CameraController", null, typeof(CameraController));
        CameraController cc = camera.GetComponent<CameraController>();
        // All three camera paths are children of the controller and take 2 seconds each.
        cc.cameraPath = CameraPath("CameraPath", camera.transform);
        cc.cameraWinPath = CameraPath("CameraWinPath", camera.transform);
        cc.cameraFailPath = CameraPath("CameraFailPath", camera.transform);
        cc.mainCamera = cam;
        Set(cc, "table", table);
        tv.cameraControl = camera;
    }

    // one seat: the points its tiles move between, its ting / turn / double signs
    static GameObject Player(string name, int seat, int side)
    {
        GameObject p = Obj(name, null, typeof(PlayerInfo), typeof(TileAnimation));
        PlayerInfo pi = p.GetComponent<PlayerInfo>();
        pi.seat = seat;
        p.GetComponent<TileAnimation>().tileScale = Vector3.one;
        Vector3 hand = new Vector3(-20, 30, 26 * side);
        pi.fromObject = Point("from", p, new Vector3(30, 1, 10 * side));
        pi.firstObject = Point("first", p, hand);
        pi.lastObject = Point("last", p, hand + new Vector3(42, 0, 0));
        pi.tableFirst = Point("tableFirst", p, new Vector3(-15, 1, 6 * side));
        pi.discardPath = Point("discardPath", p, new Vector3(0, 10, 10 * side));
        pi.pickcardPath = Point("pickcardPath", p, Vector3.zero);
        // The draw path starts at from's position, rises to y 10 twice as far out in z, and ends
        // at hand + 44 on x, which is 2 past the last slot at 42.
        pi.pickcardPath.AddComponent<iTweenPath>().nodes = new List<Vector3> { new Vector3(30, 1, 10 * side), new Vector3(30, 10, 20 * side), hand + new Vector3(44, 0, 0) };
        pi.tableMeldFirst = Point("tableMeldFirst", p, new Vector3(-20 * side, 1, 32 * side));
        pi.flowerFirst = Point("flowerFirst", p, new Vector3(24, 1, 20 * side));
        GameObject fan = Obj("Fan", p.transform);
        pi.fanLabel = Obj("fanLabel", fan.transform, typeof(TextMesh));
        pi.fanLabel.GetComponent<TextMesh>().text = "0";
        pi.doubleTimesObject = Obj("doubleTimes", p.transform, typeof(MeshRenderer));
        pi.doubleTimesObject.GetComponent<Renderer>().sharedMaterial = Resources.Load<Material>("Model/Texture/Materials/jiabei");
        pi.doubleTiao = Obj("doubleTiao", Obj("DoubleTiao", p.transform).transform);
        pi.tingObj = Obj("ting", p.transform, typeof(UISprite));
        pi.tingObj.GetComponent<UISprite>().spriteName = "ting";
        pi.selfTurnObj = Obj("selfTurn", p.transform);
        pi.otherTurnObj = Obj("otherTurn", p.transform);
        // All the signs start hidden. For doubleTiao its parent DoubleTiao is hidden, not the
        // object itself.
        foreach (GameObject o in new[] { fan, pi.doubleTimesObject, pi.doubleTiao.transform.parent.gameObject, pi.tingObj, pi.selfTurnObj, pi.otherTurnObj })
            o.SetActive(false);
        return p;
    }

    static GameObject Point(string name, GameObject parent, Vector3 pos)
    {
        // Point creates an empty child of parent at the given local position.
        GameObject o = Obj(name, parent.transform);
        o.transform.localPosition = pos;
        return o;
    }

    static GameObject CameraPath(string name, Transform parent)
    {
        GameObject o = Obj(name, parent, typeof(CameraPathBezierAnimator));
        o.GetComponent<CameraPathBezierAnimator>().pathTime = 2;
        return o;
    }

    static GameObject Hidden(string name, Transform parent)
    {
        GameObject o = Obj(name, parent);
        o.SetActive(false);
        return o;
    }

    // an object the lobby part builds under MiscUICtrl (null without the lobby)
    static GameObject Lobby(string path)
    {
        // GameObject.Find sees only active objects, but Transform.Find also reaches inactive
        // children such as ModalDlg. The result is null if either lookup fails.
        GameObject misc = GameObject.Find("UI Root/MiscUICtrl");
        Transform t = misc != null ? misc.transform.Find(path) : null;
        return t != null ? t.gameObject : null;
    }

    // the prefabs the table loads: the tile, the action button, the chi plane, the ting panel's parts, the effects
    public static void RegisterPrefabs()
    {
        Engine.RegisterPrefab("Perfabs/majiang_ThreeUV_high", () =>
        {
            GameObject t = Obj("majiang_ThreeUV_high", null, typeof(TileObj), typeof(Animator), typeof(MeshRenderer), typeof(BoxCollider), typeof(FS_ShadowSimple));
            t.GetComponent<Renderer>().sharedMaterials = new[] { Resources.Load<Material>("Model/Texture/Materials/tile_back"), Resources.Load<Material>("Model/Texture/Materials/tile_face") };
            // The tile gets its back material at index 0 and its face at 1.
            t.transform.rotation = Quaternion.Euler(90, 0, 0);	// standing: its back towards the player's eye, up
            TileObj tile = t.GetComponent<TileObj>();
            tile.lightColor = Color.white;
            // Half grey darkens a tile, and each prompt color raises one channel for chi (green),
            // peng (blue) or gang (red).
            tile.blackColor = new Color(0.5f, 0.5f, 0.5f);
            tile.chiPromptColor = new Color(0.5f, 1, 0.5f);
            tile.pengPromptColor = new Color(0.5f, 0.5f, 1);
            tile.gangPromptColor = new Color(1, 0.5f, 0.5f);
            tile.pulseT = 1;
            return t;
        });
        Engine.RegisterPrefab("Perfabs/ButtonPlane", () => Plane("ButtonPlane", typeof(ActionInfo)));
        Engine.RegisterPrefab("Perfabs/chiPlane", () => Plane("chiPlane", typeof(chiPlaneLogic)));
        Engine.RegisterPrefab("Perfabs/TingFanWords", () => Obj("TingFanWords", null, typeof(TextMesh)));
        Engine.RegisterPrefab("Perfabs/LeftCnt", () => Plane("LeftCnt"));
        // A foreach variable is new on each pass, so each lambda builds an empty object with its
        // own effect name.
        foreach (string effect in new[] { "tingtexiao", "jiabeitexiao", "TileGround" })
            Engine.RegisterPrefab("Perfabs/" + effect, () => Obj(effect, null));
        Engine.RegisterPrefab("Perfabs/FanItem", () =>
        {
            GameObject f = Obj("FanItem", null, typeof(UIWidget), typeof(FanItemLogic));
            Obj("FanName", f.transform, typeof(UILabel));
            Obj("FanNum", f.transform, typeof(UILabel));
            return f;
        });
    }

    /// <summary>
    /// Plane adds the extra types after the renderer and collider, then loads the material named
    /// exactly like the prefab, so ButtonPlane, chiPlane and LeftCnt each need a material of the
    /// same name.
    /// </summary>
    static GameObject Plane(string name, params Type[] more)
    {
        GameObject p = Obj(name, null, typeof(MeshRenderer), typeof(BoxCollider));
        foreach (Type t in more) p.AddComponent(t);
        p.GetComponent<Renderer>().sharedMaterial = Resources.Load<Material>("Model/Texture/Materials/" + name);
        return p;
    }

    // the hand's result dialog under MiscUICtrl: fan list, fan and money sums, win/lose sprite, count-down, a click closes it
    public static void BuildWinningDlg(Transform miscUICtrl)
    {
        // The prefabs are registered here too, since FanItem is loaded two lines below and this
        // method is called from the lobby part.
        RegisterPrefabs();
        GameObject dlg = Obj("WinningDlg", miscUICtrl, typeof(UIWidget), typeof(WinningDlgLogic));
        WinningDlgLogic logic = dlg.GetComponent<WinningDlgLogic>();
        // The countdown runs 10 seconds. Won money shows yellow and lost money half grey.
        logic.cntDownSecond = 10;
        logic.winMoneyColor = Color.yellow;
        logic.loseMoneyColor = new Color(0.5f, 0.5f, 0.5f);
        logic.fanItemPrefab = Resources.Load<GameObject>("Perfabs/FanItem");
        Transform middle = Obj("Middle", dlg.transform, typeof(UIWidget)).transform;
        Transform combo = Obj("ComboList", middle).transform;
        Obj("FanListView", combo, typeof(UIPanel));
        Obj("Label - TotalFan", combo, typeof(UILabel));
        Transform money = Obj("MoneyCalc", middle).transform;
        foreach (string label in new[] { "Label - TotalFanDoubled", "Label - DoubleCnt", "Label - TotalMoney" })
            Obj(label, money, typeof(UILabel));
        Obj("Sprite - WinLose", money, typeof(UISprite));
        // Each of the three parts is a widget holding one label.
        foreach (string part in new[] { "HighLightedCombo", "PromptCnt", "OpponentDefeated" })
            Obj("Label", Obj(part, dlg.transform, typeof(UIWidget)).transform, typeof(UILabel));
        // The Close object has a collider and WinningDlgClose but no widget. The whole dialog
        // starts hidden.
        Obj("Close", dlg.transform, typeof(BoxCollider), typeof(WinningDlgClose));
        dlg.SetActive(false);
    }
}
