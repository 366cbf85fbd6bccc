// The lobby: builds the carousels ("pizzas") from the lobby data, starts the game an item stands for when it is
// chosen (practice, an online room or a match), and brings the carousel back on the return to the lobby.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbyCtrl : MonoBehaviour
{
    string curPizza = "main";
    int centerIdx;

    void Awake()
    {
        Messenger.AddListener<string, List<PizzaOrder>>("pizza_build", onPizzaBuild);
        Messenger.AddListener<GameObject>("pizza_click", onPizzaClick);
        Messenger.AddListener<GlobalUIState>("change_global_ui_1", onChangeUI);
    }

    void Start()
    {
        StartCoroutine(enterLobby());
    }

    PizzaScrollView getPizza(string key)
    {
        // Carousels are found by the object name "pizza_" + key. An inactive object is not found,
        // and then the result is null.
        GameObject go = GameObject.Find("pizza_" + key);
        return go == null ? null : go.GetComponent<PizzaScrollView>();
    }

    void onPizzaBuild(string key, List<PizzaOrder> orders)
    {
        PizzaScrollView pizza = getPizza(key);
        if (pizza == null)
        {
            Debug.LogWarning("no pizza for " + key);
            return;
        }
        pizza.InstantiateItems(orders);
        // Every carousel is filled, but only the current one is centred and shown.
        if (key != curPizza)
            return;
        // The first order carrying a "center" argument is the start item. If none has it, the
        // start item is 0.
        centerIdx = orders.FindIndex((PizzaOrder o) => o.argDict != null && o.argDict.ContainsKey("center"));
        if (centerIdx < 0)
            centerIdx = 0;
        pizza.Emerge(RollDir.Left);
    }

    // TV keys move over the carousel once every lobby object has started
    IEnumerator enterLobby()
    {
        yield return null;
        GameController gc = Singleton.getInstance("GameController") as GameController;
        if (gc.curState == GameCtrlState.BackPlay)	// the player goes back to a hand
            yield break;
        gc.curState = GameCtrlState.Lobby;
        // centerIdx is 0 if onPizzaBuild has not yet run for the current carousel.
        Messenger.Broadcast<string, int>("notify_switch_pizza_2", curPizza, centerIdx);
    }

    void onPizzaClick(GameObject item)
    {
        PizzaScrollViewItem comp = item.GetComponent<PizzaScrollViewItem>();
        string id = comp.GetArg("instanceId");
        GameController gc = Singleton.getInstance("GameController") as GameController;
        gc.instanceId = id;
        Messenger.Broadcast("notify_switch_pizza_close");
        getPizza(curPizza).Disapper(RollDir.Right);
        // A tag containing "match_" starts a ThreeMatch with field data. The tag "practice" starts
        // practice. Any other tag starts a room with matchType 0.
        if (comp.itemTag.Contains("match_"))
        {
            gc.fieldData = MiscData.Instance().getFieldData(id);
            gc.matchType = (int)MATCH_TYPE.ThreeMatch;
            gc.switchGameState(GameCtrlState.Match);
        }
        else if (comp.itemTag == "practice")
        {
            gc.roomData = MiscData.Instance().getRoomData(id);
            gc.matchType = (int)MATCH_TYPE.Practice;
            gc.switchGameState(GameCtrlState.Practice);
        }
        else
        {
            gc.roomData = MiscData.Instance().getRoomData(id);
            gc.matchType = 0;
            gc.switchGameState(GameCtrlState.VsPlayer);
        }
    }

    void onChangeUI(GlobalUIState state)
    {
        if (state != GlobalUIState.LobbyUI)
            return;
        // On the return to the lobby the carousel comes back from the left and the enter steps run
        // again.
        getPizza(curPizza).Emerge(RollDir.Left);
        StartCoroutine(enterLobby());
    }
}
