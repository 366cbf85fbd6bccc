// Level 1, the shop and task parts under MiscUICtrl: shop, direct purchase, task pop-ups and task cards.
using UnityEngine;
using static Scenes;

public static class ShopScene
{
    /// <summary>
    /// ShopDlg with ShopDlgLogic, DirectPurchaseDlg, TaskCompleteItem and a MiscUICtrl on misc must
    /// already exist. The task card group goes under misc.parent, making it a sibling of
    /// MiscUICtrl.
    /// </summary>
    public static void Build(Transform misc)
    {
        // PurchaseManager and TextureFetcher are created with no parent.
        Obj("PurchaseManager", null, typeof(PurchaseManager));
        Obj("TextureFetcher", null, typeof(TextureFetcher));

        // shop: the pay tab (skus, two a row) and the exchange tab (chips for goods)
        Engine.RegisterPrefab("Prefabs/PayItem", PayItem);
        Engine.RegisterPrefab("Prefabs/ExchangeItem", ExchangeItem);
        Transform shop = misc.Find("ShopDlg");
        ShopDlgLogic logic = shop.GetComponent<ShopDlgLogic>();
        logic.payItemPrefab = Resources.Load<GameObject>("Prefabs/PayItem");
        logic.exchangeItemPrefab = Resources.Load<GameObject>("Prefabs/ExchangeItem");
        // The three margins are set to 10 in one chained assignment.
        logic.payItemHorizonMargin = logic.payItemVerticalMargin = logic.exchangeItemVerticalMargin = 10;
        Obj("Label - CurMoney", shop, typeof(UILabel));
        Obj("Loading", shop, typeof(UISprite)).GetComponent<UISprite>().spriteName = "loading_circle";
        Obj("Close", Obj("BGSprite", shop, typeof(UISprite)).transform, typeof(UISprite), typeof(BoxCollider));
        Transform toggles = Obj("Toggles", shop).transform;
        foreach (string t in new[] { "Label0 - Pay", "Label1 - Exchange" })
        {
            GameObject head = Obj(t, toggles, typeof(UILabel), typeof(BoxCollider), typeof(UIToggle));
            // Substring(9) drops the 9 characters of "Label0 - ", so the labels read "Pay" and
            // "Exchange".
            head.GetComponent<UILabel>().text = t.Substring(9);
            // Group 7 keeps these two tabs exclusive with each other and separate from the rank
            // dialog's group 1.
            head.GetComponent<UIToggle>().group = 7;
        }
        Obj("Scroll View", Obj("tab0 - Pay", shop).transform, typeof(UIScrollView));
        Transform tab1 = Obj("tab1 - Exchange", shop).transform;
        Obj("Scroll View", tab1, typeof(UIScrollView));
        // Only the exchange tab has an EmptyPrompt label beside its scroll view.
        Obj("Label - EmptyPrompt", tab1, typeof(UILabel));

        // direct purchase: the first visible sku, OK buys it
        Transform direct = misc.Find("DirectPurchaseDlg");
        Obj("Label - Desc", direct, typeof(UILabel));
        // btnOK is a clickable label with collider, UIButton and ButtonClickNotify, but no sprite.
        Obj("btnOK", direct, typeof(UILabel), typeof(BoxCollider), typeof(UIButton), typeof(ButtonClickNotify)).GetComponent<UILabel>().text = "确定";

        // task complete pop-up: card, reward icon and the collider that dismisses (and claims)
        Transform done = misc.Find("TaskCompleteItem");
        Obj("Collider", done, typeof(UIWidget), typeof(BoxCollider), typeof(TaskCompleteDismissCollider));
        GameObject card = Obj("Card", done, typeof(UISprite), typeof(DismissCtrl));
        foreach (string l in new[] { "Label - Title", "Label - Desc", "Label - Progress" }) Obj(l, card.transform, typeof(UILabel));
        // The icon carries DismissCtrl like the card, and its tween turns it a full 360 degrees
        // about y.
        GameObject icon = Obj("Icon", done, typeof(UISprite), typeof(DismissCtrl), typeof(ExtremeTweenRotation));
        icon.GetComponent<UISprite>().spriteName = "task_reward";
        Turn(icon.GetComponent<ExtremeTweenRotation>(), new Vector3(0, 360, 0));
        Obj("Label", icon.transform, typeof(UILabel));

        // the progress notice, raised from the bottom by MiscUICtrl
        Engine.RegisterPrefab("Prefabs/TaskPartlyCompletedNotify", Notice);
        misc.GetComponent<MiscUICtrl>().taskPartlyCompletedNotifyPrefab = Resources.Load<GameObject>("Prefabs/TaskPartlyCompletedNotify");
        // The bottom margin is set by field name to 0.1.
        Set(misc.GetComponent<MiscUICtrl>(), "taskPartlyCompletedNotifyBottomMargin", 0.1f);

        // the task cards the lobby turns over for new tasks: "0".."3" and the title
        TaskCardGroupCtrl group = Obj("TaskCardGroup", misc.parent, typeof(TaskCardGroupCtrl)).GetComponent<TaskCardGroupCtrl>();
        group.waitBeforeEmerge = 0.3f;
        group.waitAfterEmerge = 1f;
        group.dismissTime = 0.3f;
        group.dismissTargetPos = new Vector3(0, -20, 0);
        GameObject title = Obj("Title", group.transform, typeof(TextMesh));
        title.GetComponent<TextMesh>().text = "新任务";
        title.SetActive(false);
        for (int i = 0; i < 4; i++)
        {
            GameObject c = Obj(i.ToString(), group.transform, typeof(TaskCardCtrl), typeof(ExtremeTweenRotation));
            // The four cards sit at x -300, -100, 100 and 300 at y 0, and each starts hidden.
            c.transform.localPosition = new Vector3(-300 + 200 * i, 0, 0);
            c.GetComponent<TaskCardCtrl>().lineLength = 8;
            // Each card turns 180 degrees about x, a flip, and holds four text meshes named text1
            // to text4.
            Turn(c.GetComponent<ExtremeTweenRotation>(), new Vector3(180, 0, 0));
            for (int t = 1; t <= 4; t++) Obj("text" + t, c.transform, typeof(TextMesh));
            c.SetActive(false);
        }
    }

    /// <summary>
    /// Turn sets the rotation to play, a duration of 0.5 seconds and a new AnimationCurve.
    /// </summary>
    static void Turn(ExtremeTweenRotation r, Vector3 rot)
    {
        r.Rot = rot;
        r.duration = 0.5f;
        r.curve = new AnimationCurve();
    }

    static GameObject PayItem()
    {
        // Pay items get UIButtonKeys as well as a collider; exchange items get only the collider.
        GameObject item = Obj("PayItem", null, typeof(UISprite), typeof(BoxCollider), typeof(UIButtonKeys), typeof(PayItemLogic));
        foreach (string l in new[] { "Label - Name", "Label - Desc", "Label - Price" }) Obj(l, item.transform, typeof(UILabel));
        Obj("Texture - Icon", item.transform, typeof(UITexture));
        Obj("Loading", item.transform, typeof(UISprite)).GetComponent<UISprite>().spriteName = "loading_circle";
        return item;
    }

    static GameObject ExchangeItem()
    {
        GameObject item = Obj("ExchangeItem", null, typeof(UISprite), typeof(BoxCollider), typeof(ExchangeItemLogic));
        foreach (string l in new[] { "Label - Name", "Label - Desc", "Label - Price" }) Obj(l, item.transform, typeof(UILabel));
        return item;
    }

    static GameObject Notice()
    {
        GameObject n = Obj("TaskPartlyCompletedNotify", null, typeof(UIWidget), typeof(TaskPartlyCompletedNotifyLogic));
        TaskPartlyCompletedNotifyLogic logic = n.GetComponent<TaskPartlyCompletedNotifyLogic>();
        // The fade curve holds at 1 until 0.8 and then falls to 0 at 1.
        logic.fadeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0));
        logic.duration = 3;
        logic.margin = 10;
        logic.depthOffset = 20;
        foreach (string l in new[] { "Label - Name", "Label - Desc", "Label - Progress" }) Obj(l, n.transform, typeof(UILabel));
        Obj("BGSprite", n.transform, typeof(UISprite)).GetComponent<UISprite>().spriteName = "task_notify_bg";
        return n;
    }
}
