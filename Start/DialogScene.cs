// Level 1, the lobby's dialogs under MiscUICtrl: rank, messages, events, profiles, settings, help and the exit confirmation.
using UnityEngine;
using static Scenes;

public static class DialogScene
{
    /// <summary>
    /// Build looks up RankDlg, MsgDlg, EventDlg, ProfileDlg, EnemyProfileDlg, SettingDlg, HelpDlg
    /// and ModalDlg under misc and reads their logic components, so those dialogs must already
    /// exist there. Transform.Find returns null for a missing child, and the GetComponent call that
    /// follows would then throw. The prefabs are registered first because the dialogs below read
    /// the same paths through Resources.Load.
    /// </summary>
    public static void Build(Transform misc)
    {
        Engine.RegisterPrefab("Prefabs/RankItem", RankItem);
        Engine.RegisterPrefab("Prefabs/MsgItem", () => Item("MsgItem", typeof(MsgItemLogic)));
        Engine.RegisterPrefab("Prefabs/MsgButton", MsgButton);
        Engine.RegisterPrefab("Prefabs/EventItem", () => Item("EventItem"));
        Engine.RegisterPrefab("Prefabs/ProfileTaskItem", TaskItem);
        // The back-key handler is added to misc itself, the object that also holds MiscUICtrl.
        misc.gameObject.AddComponent<BackButtonCtrl>();
        // UserDataFetcher is created with no parent, so it is not a child of misc.
        Obj("UserDataFetcher", null, typeof(UserDataFetcher));

        // rank: three tabs of rows, the tab toggles and their indicator
        Transform rank = misc.Find("RankDlg");
        rank.GetComponent<RankDlgLogic>().rankItemPrefab = Resources.Load<GameObject>("Prefabs/RankItem");
        // Every tab gets a child named "Scroll View", so the three scroll views share a name and
        // are told apart only by their tab parent.
        foreach (string tab in new[] { "tab0 - Gain", "tab1 - Wealth", "tab2 - Champion" })
            Obj("Scroll View", Obj(tab, rank).transform, typeof(UIScrollView));
        Loading(rank);
        Transform toggles = Obj("Toggles", rank, typeof(UIWidget)).transform;
        // The toggles below all point at this one indicator sprite. Its moveTime is set to 0.1.
        ToggleIndicator indicator = Obj("Indicator", toggles, typeof(UISprite), typeof(ToggleIndicator)).GetComponent<ToggleIndicator>();
        indicator.GetComponent<UISprite>().spriteName = "tab_indicator";
        indicator.moveTime = 0.1f;
        // The labels are spaced 200 apart on one row at y 200: Gain at -200, Wealth at 0 and
        // Champion at 200.
        float x = -200;
        foreach (var (name, text) in new[] { ("Label0 - Gain", "收益榜"), ("Label1 - Wealth", "财富榜"), ("Label2 - Champion", "冠军榜") })
        {
            GameObject t = Obj(name, toggles, typeof(UILabel), typeof(BoxCollider), typeof(UIToggle), typeof(TabViewToggleCtrl));
            t.GetComponent<UILabel>().text = text;
            t.transform.localPosition = new Vector3(x, 200, 0);
            x += 200;
            UIToggle toggle = t.GetComponent<UIToggle>();
            // All three toggles share group 1, so turning one on turns the others off. The shop's
            // tabs use group 7, which keeps the two sets apart.
            toggle.group = 1;
            // The delegate names the method as a string, so the text "onChange" must match the
            // method on TabViewToggleCtrl.
            toggle.onChange.Add(new EventDelegate(t.GetComponent<TabViewToggleCtrl>(), "onChange"));
            t.GetComponent<TabViewToggleCtrl>().indicator = indicator;
        }
        // The Wealth tab (child 1) starts switched on, and the indicator is aimed at the same
        // child so the two agree before any click. GetChild(1) depends on the creation order in
        // the loop above.
        Set(toggles.GetChild(1).GetComponent<UIToggle>(), "state", true);
        indicator.target = toggles.GetChild(1);
        Close(rank);

        // messages and announcements
        Transform msg = misc.Find("MsgDlg");
        MsgDlgLogic msgLogic = msg.GetComponent<MsgDlgLogic>();
        // The dialog builds its rows from these two prefabs, which were registered at the top of
        // Build.
        msgLogic.msgItemPrefab = Resources.Load<GameObject>("Prefabs/MsgItem");
        msgLogic.msgButtonPrefab = Resources.Load<GameObject>("Prefabs/MsgButton");
        // MsgDlg gets a scroll view but no Loading spinner, unlike the rank, event and profile
        // dialogs.
        Obj("Scroll View", msg, typeof(UIScrollView));
        Close(msg);

        // events
        Transform evt = misc.Find("EventDlg");
        evt.GetComponent<EventDlgLogic>().eventItemPrefab = Resources.Load<GameObject>("Prefabs/EventItem");
        Obj("Scroll View", evt, typeof(UIScrollView));
        Loading(evt);
        Close(evt);

        // own profile (with the task slot) and the opponent's
        Profile(misc.Find("ProfileDlg"), false);
        Profile(misc.Find("EnemyProfileDlg"), true);

        // settings: the sound toggle
        Transform setting = misc.Find("SettingDlg");
        GameObject audio = Obj("Control - Audio", setting, typeof(UISprite), typeof(BoxCollider), typeof(UIToggle));
        audio.GetComponent<UISprite>().spriteName = "audio_mute";
        Obj("Label", audio.transform, typeof(UILabel)).GetComponent<UILabel>().text = "静音";
        // The toggle calls OnAudioSettingChanged by name, so SettingDlg must carry a
        // SettingDlgLogic with a method of that name.
        audio.GetComponent<UIToggle>().onChange.Add(new EventDelegate(setting.GetComponent<SettingDlgLogic>(), "OnAudioSettingChanged"));
        Close(setting);

        // help: the rules picture
        Transform help = misc.Find("HelpDlg");
        // LobbyScene gives HelpDlg only a UIWidget, so its logic component is added here.
        help.gameObject.AddComponent<InfoDlgLogic>();
        Obj("Content", help, typeof(UISprite)).GetComponent<UISprite>().spriteName = "help_rules";
        Close(help);

        // the exit confirmation
        Transform modal = misc.Find("ModalDlg");
        ModalDlgLogic modalLogic = modal.GetComponent<ModalDlgLogic>();
        // ModalDlg gets no Close(); it is dismissed through its two buttons. The two labels are
        // passed to the logic by field name through Set.
        Set(modalLogic, "_exitInfo", Obj("ExitInfo", modal, typeof(UILabel)));
        Set(modalLogic, "_tipInfo", Obj("TipInfo", modal, typeof(UILabel)));
        // Both buttons sit at y -100, with yes at x -100 and no at x 100. Only the yes button is
        // stored on the logic.
        modalLogic.yesBtn = Button("button_yes", modal, "确定", -100);
        Button("button_no", modal, "取消", 100);
    }

    /// <summary>
    /// Profile builds one profile dialog. enemy is copied to isEnemyProfile and also decides
    /// whether the task slot is built. Both dialogs load the task item prefab.
    /// </summary>
    static void Profile(Transform dlg, bool enemy)
    {
        ProfileDlgLogic logic = dlg.GetComponent<ProfileDlgLogic>();
        logic.isEnemyProfile = enemy;
        logic.taskItemPrefab = Resources.Load<GameObject>("Prefabs/ProfileTaskItem");
        Transform stats = Obj("Stats", dlg).transform;
        foreach (var (name, key) in new[] { ("Money", "金币"), ("Name", "昵称"), ("ChampionCnt", "冠军"), ("BestCombo", "最佳牌型"), ("WinCnt", "胜局"), ("BigFan", "最大番数") })
        {
            // Each stat becomes Stats/<name>/k, a label with its caption, and the value label "v"
            // is a child of k, so the value path is Stats/<name>/k/v.
            GameObject k = Obj("k", Obj(name, stats).transform, typeof(UILabel));
            k.GetComponent<UILabel>().text = key;
            Obj("v", k.transform, typeof(UILabel));
        }
        Obj("HeadIcon", Obj("Head", stats).transform, typeof(UITexture));
        if (!enemy)
        {
            // Four empty slots named "0" to "3" go under TaskSlot/Tasks at x -300, -100, 100 and
            // 300, all at y -150.
            Transform tasks = Obj("Tasks", Obj("TaskSlot", dlg, typeof(UISprite)).transform).transform;
            for (int i = 0; i < 4; i++)
                Obj(i.ToString(), tasks, typeof(UIWidget)).transform.localPosition = new Vector3(-300 + 200 * i, -150, 0);
        }
        Loading(dlg);
        Close(dlg);
    }

    /// <summary>
    /// Loading adds a spinner sprite named "Loading". Dialogs and the rank item use it, and each
    /// carries at most one.
    /// </summary>
    static void Loading(Transform dlg)
    {
        Obj("Loading", dlg, typeof(UISprite)).GetComponent<UISprite>().spriteName = "loading_circle";
    }

    // the X button, above the middle of the dialog so that Up reaches it from the content
    static void Close(Transform dlg)
    {
        // Close adds the dialog background and puts the X as its child at (0, 250), which is why
        // the X moves with the background.
        GameObject bg = Obj("BGSprite", dlg, typeof(UISprite));
        bg.GetComponent<UISprite>().spriteName = "dlg_bg";
        GameObject close = Obj("Close", bg.transform, typeof(UISprite), typeof(BoxCollider), typeof(UIButton), typeof(DlgCloseButton));
        close.GetComponent<UISprite>().spriteName = "btn_close";
        close.transform.localPosition = new Vector3(0, 250, 0);
    }

    /// <summary>
    /// Button uses the object name as the sprite name, so "button_yes" needs a sprite of that name.
    /// The button sits at the given x and at y -100.
    /// </summary>
    static GameObject Button(string name, Transform parent, string text, float x)
    {
        GameObject b = Obj(name, parent, typeof(UISprite), typeof(BoxCollider), typeof(UIButton), typeof(ButtonClickNotify));
        b.GetComponent<UISprite>().spriteName = name;
        b.transform.localPosition = new Vector3(x, -100, 0);
        Obj("Label", b.transform, typeof(UILabel)).GetComponent<UILabel>().text = text;
        return b;
    }

    /// <summary>
    /// Item adds the given logic components first and the UIWidget after them. EventItem passes no
    /// types, so it gets only the widget, two labels and the icon.
    /// </summary>
    static GameObject Item(string name, params System.Type[] logic)
    {
        GameObject item = Obj(name, null, logic);
        item.AddComponent<UIWidget>();
        Obj("Label - Primary", item.transform, typeof(UILabel));
        Obj("Label - Secondary", item.transform, typeof(UILabel));
        Obj("Icon", item.transform, typeof(UISprite));
        return item;
    }

    /// <summary>
    /// The label is left without text; MsgDlgLogic receives this prefab as msgButtonPrefab.
    /// </summary>
    static GameObject MsgButton()
    {
        GameObject b = Obj("MsgButton", null, typeof(UISprite), typeof(BoxCollider), typeof(UIButton), typeof(ButtonClickNotify), typeof(EmbeddedButtonLogic));
        b.GetComponent<UISprite>().spriteName = "button_embedded";
        Obj("Label", b.transform, typeof(UILabel));
        return b;
    }

    /// <summary>
    /// A rank row holds name, value and place labels. The place label sits inside the RankNum
    /// sprite. defaultFace is loaded here so the avatar has a texture before any picture arrives.
    /// </summary>
    static GameObject RankItem()
    {
        GameObject item = Obj("RankItem", null, typeof(UIWidget), typeof(RankItemLogic));
        item.GetComponent<RankItemLogic>().defaultFace = Resources.Load<Texture2D>("UI_Texture/default_face");
        Obj("Label - Primary", item.transform, typeof(UILabel));
        Obj("Label - Value", item.transform, typeof(UILabel));
        Obj("Label - Num", Obj("RankNum", item.transform, typeof(UISprite)).transform, typeof(UILabel));
        Obj("Avatar", item.transform, typeof(UITexture));
        Loading(item.transform);
        return item;
    }

    /// <summary>
    /// The icon carries its own Label child, apart from the three text labels.
    /// </summary>
    static GameObject TaskItem()
    {
        GameObject item = Obj("TaskItem", null, typeof(UIWidget), typeof(TaskItemLogic));
        foreach (string label in new[] { "Label - Title", "Label - Desc", "Label - Progress" })
            Obj(label, item.transform, typeof(UILabel));
        Obj("Label", Obj("Icon", item.transform, typeof(UISprite)).transform, typeof(UILabel));
        return item;
    }
}
