using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static LobbyTests;

// the shop, exchange and tasks against the web server stand-in (started by LobbyTests)
public class ShopTests : System.IDisposable
{
    readonly LobbyTests server = new LobbyTests();

    public ShopTests()
    {
        StartGame(Directory.CreateTempSubdirectory("dalrovan").FullName);
    }

    public void Dispose()
    {
        server.Dispose();
    }

    const string Misc = "UI Root/MiscUICtrl/";
    const string Money = Misc + "MyBack/Money";
    const string Notice = "UI Root/PaoMaDeng/gonggao/Label";

    /// <summary>
    /// Running one second of engine time after the click lets the dialog or request it started
    /// settle before the asserts.
    /// </summary>
    static void Click(string path)
    {
        UICamera.Click(Scenes.FindPath(path));
        Engine.RunFor(1);
    }

    /// <summary>
    /// A finished purchase, paid or not, must have cleared both the global wait and the purchase
    /// manager's own wait flag.
    /// </summary>
    static void AssertNotWaiting()
    {
        Assert.False(GlobalWaitLogic.Instance().IsWaiting);
        Assert.False(PurchaseManager.Instance().isWaiting);
    }

    [Fact]
    public void ShopListsTheServersItemsAndAnUnpaidPurchaseByKeysLeavesTheMoney()
    {
        Click(Misc + "LobbyUI/BottomRightButtonGroup/button_shop");
        Transform pay = Scenes.FindPath(Misc + "ShopDlg/tab0 - Pay/Scroll View").transform;
        Assert.Equal(2, pay.childCount);
        Assert.Equal("一万金币", pay.GetChild(0).Find("Label - Name").GetComponent<UILabel>().text);
        Assert.Equal("6元", pay.GetChild(0).Find("Label - Price").GetComponent<UILabel>().text);
        Assert.Equal("25元", pay.GetChild(1).Find("Label - Price").GetComponent<UILabel>().text);
        Assert.Equal("5000筹码", Label(Misc + "ShopDlg/tab1 - Exchange/Scroll View/ExchangeItem(Clone)/Label - Price"));
        // The first pay item starts selected, so the Return press below buys it without a click.
        Assert.Same(pay.GetChild(0).gameObject, UICamera.selectedObject);

        Engine.PressKey(KeyCode.Return);
        Engine.RunFor(1);
        Assert.Equal("支付未完成", Label(Notice));
        AssertNotWaiting();
        // The unpaid purchase leaves the starting 20000 chips unchanged.
        Assert.Equal(20000, MiscData.Instance().Chips);
        Assert.Equal("20000", Label(Money));
        Assert.Null(Scenes.FindPath(Misc + "ShopDlg"));
    }

    [Fact]
    public void DirectPurchaseOffersTheFirstSkuAndEndsUnpaid()
    {
        Click(Misc + "LobbyUI/button_msg");
        UICamera.Click(Scenes.FindPath(Misc + "MsgDlg").GetComponentsInChildren<EmbeddedButtonLogic>(false).First(b => b.GetButtonAction().label == "特惠").gameObject);
        Engine.RunFor(1);
        Assert.Equal("一万金币 6元", Label(Misc + "DirectPurchaseDlg/Label - Desc"));
        Click(Misc + "DirectPurchaseDlg/btnOK");
        Assert.Equal("支付未完成", Label(Notice));
        AssertNotWaiting();
        Assert.Equal("20000", Label(Money));
    }

    [Fact]
    public void ExchangeSpendsChipsAsTheServerSaysAndARefusalChangesNothing()
    {
        Click(Misc + "LobbyUI/BottomRightButtonGroup/button_shop");
        Click(Misc + "ShopDlg/tab1 - Exchange/Scroll View/ExchangeItem(Clone)");
        // The exchange item costs 5000, so the starting 20000 chips drop to 15000.
        Assert.Equal(15000, MiscData.Instance().Chips);
        Assert.Equal("15000", Label(Money));
        Assert.False(GlobalWaitLogic.Instance().IsWaiting);

        ExchangeManager.Instance().StartExchange("X99");
        Engine.RunFor(1);
        Assert.Equal("15000", Label(Money));
        Assert.False(GlobalWaitLogic.Instance().IsWaiting);
    }

    // what the end of a practice hand does: the metric goes to the server, the win dialog flushes the task updates
    static void PracticeHandEnds()
    {
        // The half second gives the metric request time to run before the flush, and the Frame
        // then shows what the flush produced.
        MiscData.Instance().UpdateMetricToServer("1001", 1);
        Engine.RunFor(0.5f);
        MiscData.Instance().FlushSendUpdateTask();
        Engine.Frame();
    }

    [Fact]
    public void FirstMatchTaskMovesToCompleteAndTheClaimAddsTheReward()
    {
        PracticeHandEnds();
        // Each practice hand adds one to the three-hand task, so after the first hand the progress
        // reads 1/3.
        Assert.Equal("1/3", Label(Misc + "TaskPartlyCompletedNotify(Clone)/Label - Progress"));
        // The 3.5 seconds outlast the progress notification, which must be gone afterwards.
        Engine.RunFor(3.5f);
        Assert.Null(Scenes.FindPath(Misc + "TaskPartlyCompletedNotify(Clone)"));

        PracticeHandEnds();
        PracticeHandEnds();
        Engine.RunFor(2);
        Assert.True(MiscData.Instance().TaskCompleteShowing);
        Assert.Equal("练习三局", Label(Misc + "TaskCompleteItem/Card/Label - Title"));
        Assert.Equal("1000金币", Label(Misc + "TaskCompleteItem/Icon/Label"));
        // Once complete, task 101 leaves the task list while its card waits to be claimed.
        Assert.False(MiscData.Instance().hasTask("101"));

        Click(Misc + "TaskCompleteItem/Collider");
        Assert.False(MiscData.Instance().TaskCompleteShowing);
        Assert.Null(Scenes.FindPath(Misc + "TaskCompleteItem"));
        // Claiming adds the 1000 reward to 20000, giving 21000.
        Assert.Equal("21000", Label(Money));
        Engine.RunFor(1);	// the lobby, hidden while the card showed, comes back
        Assert.Equal(1f, Scenes.FindPath(Misc + "LobbyUI").GetComponent<UIWidget>().alpha);
    }

    [Fact]
    public void TheLobbyTurnsUpNewTasksAsCardsOnceAndAKeyHidesThem()
    {
        Transform cards = TaskCardGroupCtrl.Instance().transform;
        Assert.Equal("练习三局", cards.Find("0/text1").GetComponent<TextMesh>().text);
        Assert.Equal("0 / 1", cards.Find("1/text4").GetComponent<TextMesh>().text);
        Assert.False(cards.Find("2").gameObject.activeSelf);
        Assert.False(cards.gameObject.activeSelf);
        Assert.Equal(0, MiscData.Instance().newTaskCount);

        // Zeroing the last-checked time makes the lobby treat the tasks as new again, so
        // init_load_done turns the cards up once more.
        PlayerPrefs.SetInt(PrefKeys.TASK_LAST_CHECKED_time, 0);
        cards.gameObject.SetActive(true);
        Messenger.Broadcast("init_load_done");
        Engine.RunFor(0.5f);
        Assert.NotNull(Scenes.FindPath("UI Root/TaskCardGroup/1/text1"));
        Engine.PressKey(KeyCode.Return);
        Engine.RunFor(1);
        Assert.True(TaskCardGroupCtrl.Instance().Dismissed);
        // Return only dismisses the cards: the controller stays in the lobby state and no hand is
        // dealt.
        Assert.Equal(GameCtrlState.Lobby, (Singleton.getInstance(ClassName.GAME_CONTROLLER) as GameController).curState);	// no hand dealt
        Assert.Null(Scenes.FindPath("UI Root/TaskCardGroup"));
    }
}
