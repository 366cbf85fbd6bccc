// Level 1, lobby part: MiscData/MiscUICtrl with their dialogs, the pizzas, heads, notices and TV lobby.
using System.Collections.Generic;
using UnityEngine;
using static Scenes;

public static class LobbyScene
{
    /// <summary>
    /// The dialog shells are created first, inactive and with their logic, because
    /// TableScene.BuildWinningDlg, DialogScene.Build, MatchScene.Build and ShopScene.Build find
    /// them by name under MiscUICtrl. Transform.Find also finds inactive children, so hiding the
    /// dialogs does not stop those lookups.
    /// </summary>
    public static void Build()
    {
        Transform ui = FindPath("UI Root").transform;

        // MiscData and MiscUICtrl: the lobby buttons, own and enemy head and money, the dialogs
        GameObject misc = Obj("MiscUICtrl", ui, typeof(MiscUICtrl), typeof(MiscData));
        Transform m = misc.transform;
        MiscUICtrl ctrl = misc.GetComponent<MiscUICtrl>();
        // UIRoot3D is created with no parent, and only the reference is passed to MiscUICtrl.
        Set(ctrl, "uiRoot3D", Obj("UIRoot3D", null, typeof(UIRoot3D)).GetComponent<UIRoot3D>());
        Set(ctrl, "sceneUIObjects", new List<GameObject>());
        Set(ctrl, "hideMiscUITime", 0.3f);
        Set(ctrl, "showWinDlgDelay", 1f);
        // Each pair is a dialog name and the one component it starts with. EnemyProfileDlg reuses
        // ProfileDlgLogic, and HelpDlg starts with just a UIWidget.
        foreach (var d in new (string, System.Type)[] { ("MatchInfoDlg", typeof(MatchInfoDlgLogic)), ("RankDlg", typeof(RankDlgLogic)),
            ("MsgDlg", typeof(MsgDlgLogic)), ("EventDlg", typeof(EventDlgLogic)), ("ProfileDlg", typeof(ProfileDlgLogic)),
            ("EnemyProfileDlg", typeof(ProfileDlgLogic)), ("ShopDlg", typeof(ShopDlgLogic)), ("SettingDlg", typeof(SettingDlgLogic)),
            ("DirectPurchaseDlg", typeof(DirectPurchaseDlgLogic)), ("MatchWinDlg", typeof(MatchWinDlgLogic)),
            ("MatchLoseDlg", typeof(MatchLoseDlgLogic)), ("ModalDlg", typeof(ModalDlgLogic)), ("HelpDlg", typeof(UIWidget)),
            ("TaskCompleteItem", typeof(TaskCompleteItemLogic)) })
            Obj(d.Item1, m, d.Item2).SetActive(false);
        // BuildWinningDlg also registers the table's prefabs, because it loads FanItem from them.
        TableScene.BuildWinningDlg(m);
        DialogScene.Build(m);
        MatchScene.Build(m);

        // LobbyUI's fade goes from 1 to 0 over 0.3 seconds. It stays disabled until something
        // enables it.
        GameObject lobby = Obj("LobbyUI", m, typeof(UIWidget), typeof(TweenAlpha));
        Tween(lobby.GetComponent<TweenAlpha>(), 1, 0);
        // Only the mail and event buttons get an Indicator child, a sprite with a label.
        GameObject mail = Button("button_msg", lobby.transform);
        Indicator(mail);
        GameObject help = Button("button_help", lobby.transform);
        GameObject group = Obj("BottomRightButtonGroup", lobby.transform);
        GameObject evt = Button("button_event", group.transform);
        Indicator(evt);
        Button("button_rank", group.transform);
        Button("button_shop", group.transform);
        GameObject setting = Button("button_setting", group.transform);
        float x = -300;
        // The loop walks the group's direct children in creation order: event, rank, shop and
        // setting go to x -300, -180, -60 and 60 at y -300. The event button's Indicator is a
        // child of that button, not of the group, so the loop does not move it.
        foreach (Transform b in group.transform) { b.localPosition = new Vector3(x, -300, 0); x += 120; }
        mail.transform.localPosition = new Vector3(300, -300, 0);	// the row: group, myHead right of setting, mail
        help.transform.localPosition = new Vector3(500, 300, 0);

        // The own head is built with a UITexture, so Button finds a UIWidget and adds no sprite.
        // At x 180 it sits between setting (60) and mail (300).
        GameObject myHead = Button("button_self_avator", m, typeof(UITexture));
        myHead.transform.localPosition = new Vector3(180, -300, 0);
        Obj("HeadIcon", myHead.transform, typeof(UITexture));
        GameObject myBack = Obj("MyBack", m, typeof(UIWidget));
        Obj("Money", myBack.transform, typeof(UILabel));
        Obj("userName", myBack.transform, typeof(UILabel));
        // The enemy head is clickable through its collider and ButtonClickNotify, but it has no
        // UIButton and no sprite.
        GameObject enemyHead = Obj("enemyHead", m, typeof(UIWidget), typeof(BoxCollider), typeof(ButtonClickNotify));
        Obj("HeadIcon", enemyHead.transform, typeof(UITexture));
        GameObject enemyBack = Obj("enemyBack", m, typeof(UIWidget));
        Obj("money", enemyBack.transform, typeof(UILabel));
        Obj("userName", enemyBack.transform, typeof(UILabel));
        Obj("CacheFillLabel", m, typeof(UILabel)).SetActive(false);
        // The back button starts fully transparent, and its tween fades it from 0 to 1 once
        // enabled.
        GameObject back = Obj("button_back_widget", m, typeof(UISprite), typeof(BoxCollider), typeof(UIButton), typeof(secondDecide), typeof(TweenAlpha));
        back.GetComponent<UISprite>().spriteName = "button_back_widget";
        Tween(back.GetComponent<TweenAlpha>(), 0, 1);
        back.GetComponent<UIWidget>().alpha = 0;	// shown by set_back_button_visible
        back.transform.localPosition = new Vector3(-500, 300, 0);

        // the heads moved between lobby, search and table
        GlobalUIController global = Obj("GlobalUIController", ui, typeof(GlobalUIController)).GetComponent<GlobalUIController>();
        global.myHeadUI = Head("MyHeadUI", ui, 0);
        global.enemyHeadUI = Head("EnemyHeadUI", ui, 1);
        // Both heads are built alike from their seat, and only the enemy's starts hidden.
        global.enemyHeadUI.SetActive(false);

        // the carousels
        Engine.RegisterPrefab("Prefabs/PizzaItem", PizzaItem);
        // The three carousels share the parent "Lobby", which holds LobbyCtrl and has no parent of
        // its own.
        GameObject pizzas = Obj("Lobby", null, typeof(LobbyCtrl));
        foreach (string name in new[] { "pizza_main", "pizza_online", "pizza_match" })
        {
            PizzaScrollView pizza = Obj(name, pizzas.transform, typeof(BoxCollider), typeof(PizzaScrollView)).GetComponent<PizzaScrollView>();
            pizza.itemPrefab = Resources.Load<GameObject>("Prefabs/PizzaItem");
            // The follow, post-drag, appear and disappear times are all set to 0.2 seconds in one
            // chained assignment.
            pizza.draggingFollowTime = pizza.postDragTime = pizza.emergeTime = pizza.disappearTime = 0.2f;
            // With angleStep 30, the range -60 to 60 covers the angles -60, -30, 0, 30 and 60.
            pizza.MinAngle = -60; pizza.MaxAngle = 60;
            pizza.initScale = Vector3.one;
            pizza.spawnR = -3;
            pizza.angleStep = 30;
        }

        // TV remote in the lobby
        TVLobby tv = Obj("TVLobby", ui, typeof(TVLobby)).GetComponent<TVLobby>();
        // The event button is handed to TVLobby as firstUI. The remaining buttons, the group and
        // the own head follow; btnHelp is set by name.
        tv.firstUI = evt;
        tv.btnBack = back;
        Set(tv, "btnHelp", help);
        tv.groupLeft = group;
        tv.mailObject = mail;
        tv.myHead = myHead;
        tv.btnSetting = setting;
        ShopScene.Build(m);	// after TVLobby: its Return guard sees the task cards before TaskCardGroupCtrl hides them

        // notices (marquee) and the wait overlay
        PaoMaDengCtrl paoMa = Obj("PaoMaDeng", ui, typeof(PaoMaDengCtrl)).GetComponent<PaoMaDengCtrl>();
        GameObject bar = Obj("gonggao", paoMa.transform, typeof(UIWidget), typeof(TweenAlpha));
        // The notice bar's fade is switched off at the start, and the bar, its label and moveY go
        // to PaoMaDengCtrl by field name.
        bar.GetComponent<TweenAlpha>().enabled = false;
        Set(paoMa, "_gonggaoObj", bar);
        Set(paoMa, "contentLabel", Obj("Label", bar.transform, typeof(UILabel)).GetComponent<UILabel>());
        Set(paoMa, "moveY", 30f);
        paoMa.switchCurve = new AnimationCurve();
        GameObject wait = Obj("GlobalWaitLogic", ui, typeof(GlobalWaitLogic));
        // maxAlpha is 0.6, the same value the black layer's tween below ends at. The layer starts
        // at alpha 0, so the overlay stays invisible until the tween runs.
        wait.GetComponent<GlobalWaitLogic>().omega = 180;
        wait.GetComponent<GlobalWaitLogic>().maxAlpha = 0.6f;
        GameObject black = Obj("GlobalWait", wait.transform, typeof(UIWidget), typeof(TweenAlpha));
        Tween(black.GetComponent<TweenAlpha>(), 0, 0.6f);
        black.GetComponent<UIWidget>().alpha = 0;
        Obj("Circle", black.transform, typeof(UISprite)).GetComponent<UISprite>().spriteName = "loading_circle";
    }

    /// <summary>
    /// Tween sets a 0.3-second fade between from and to and leaves it disabled, so nothing plays
    /// until the tween is enabled.
    /// </summary>
    static void Tween(TweenAlpha t, float from, float to)
    {
        t.from = from; t.to = to; t.duration = 0.3f; t.enabled = false;
    }

    /// <summary>
    /// The extra types are added first. A UISprite named like the object is added only when none of
    /// them is a UIWidget; NGUI's UITexture is one, which is why the own head gets no sprite. The
    /// collider, UIButton and ButtonClickNotify are always added.
    /// </summary>
    static GameObject Button(string name, Transform parent, params System.Type[] more)
    {
        GameObject b = Obj(name, parent, more);
        if (b.GetComponent<UIWidget>() == null) b.AddComponent<UISprite>().spriteName = name;
        b.AddComponent<BoxCollider>();
        b.AddComponent<UIButton>();
        b.AddComponent<ButtonClickNotify>();
        return b;
    }

    /// <summary>
    /// Indicator adds a sprite with a label under the button, which marks it without changing its
    /// look.
    /// </summary>
    static void Indicator(GameObject button)
    {
        GameObject ind = Obj("Indicator", button.transform, typeof(UISprite));
        Obj("Label", ind.transform, typeof(UILabel));
    }

    /// <summary>
    /// seat 0 is the own head and seat 1 the enemy's. The search and game positions mirror on x by
    /// seat, ±0.2 and ±0.4, while both seats share the same lobby position (-0.4, -0.4).
    /// </summary>
    static GameObject Head(string name, Transform ui, int seat)
    {
        GameObject head = Obj(name, ui, typeof(UIWidget), typeof(TweenPosition), typeof(TweenScale), typeof(GlobalUI));
        // Both tweens start disabled, so the head stays where it is placed until GlobalUI drives
        // it.
        head.GetComponent<TweenPosition>().enabled = false;
        head.GetComponent<TweenScale>().enabled = false;
        GlobalUI g = head.GetComponent<GlobalUI>();
        g.seat = seat;
        g.V_Model = Obj("V_Model", head.transform, typeof(Animator));
        g.S_Model = Obj("S_Model", head.transform, typeof(Animator));
        // Both models start hidden, and GlobalUI receives references to both.
        g.V_Model.SetActive(false);
        g.S_Model.SetActive(false);
        g.extInfo = Obj("extInfo", head.transform, typeof(UIWidget), typeof(TweenAlpha));
        Tween(g.extInfo.GetComponent<TweenAlpha>(), 1, 0);
        g.normalScale = Vector3.one;
        // The big scale enlarges x and y by 1.5 and leaves z at 1.
        g.bigScale = new Vector3(1.5f, 1.5f, 1);
        g.lobbyPosition = new Vector2(-0.4f, -0.4f);
        g.searchPosition = new Vector2(seat == 0 ? -0.2f : 0.2f, 0);
        g.gamePosition = new Vector2(seat == 0 ? -0.4f : 0.4f, 0.4f);
        g.lobbyExtPosition = g.gameExtPosition = new Vector2(0, 0);
        return head;
    }

    // one carousel item: front face material [1], its texts and the flag a match item shows
    static GameObject PizzaItem()
    {
        GameObject item = Obj("PizzaItem", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(PizzaScrollViewItem));
        // The order of the materials matters: index 0 is the side and index 1 the face, the "[1]"
        // named above.
        item.GetComponent<Renderer>().materials = new[] { Resources.Load<Material>("Material/pizza_side"), Resources.Load<Material>("Material/pizza_face") };
        item.GetComponent<PizzaScrollViewItem>().pressedRotTime = 0.2f;
        // All four text meshes start inactive.
        foreach (string t in new[] { "buttomText", "EntryText", "prizeText", "feeText" })
            Obj(t, item.transform, typeof(MeshRenderer), typeof(TextMesh)).SetActive(false);
        return item;
    }
}
