// The default lobby when the server gave none: a "main" carousel with the practice item and its room.
using System.Collections.Generic;

public class BuildTest
{
    public static void Build()
    {
        // The room is stored under "practice", the same key the carousel item gives as its
        // "instanceId". That shared key is what ties the item to its room.
        MiscDataStore store = MiscData.Instance().dataStore;

        RoomData practice = new RoomData();
        practice.name = "练习场";
        practice.baseBet = 100;
        practice.roundTime = 15;
        practice.initWaitTime = 10;
        practice.nextWaitTime = 10;
        practice.backMtlName = "green";
        // Rooms already in the store are kept, and only the "practice" entry is added or replaced.
        // The lobby UI dictionary below is replaced outright.
        if (store.lobbyRoomDataDict == null)
            store.lobbyRoomDataDict = new Dictionary<string, RoomData>();
        store.lobbyRoomDataDict["practice"] = practice;

        PizzaOrder order = new PizzaOrder();
        order.tag = "practice";
        order.mtlName = "practice";
        order.argDict = new Dictionary<string, string>();
        order.argDict["instanceId"] = "practice";
        order.argDict["center"] = "1";
        store.lobbyUIDataDict = new Dictionary<string, List<PizzaOrder>>();
        store.lobbyUIDataDict["main"] = new List<PizzaOrder> { order };

        // The store is flagged ready before the broadcast, so a "pizza_build" listener that reads
        // the store already finds it marked ready.
        store.lobbyDataReady = true;
        Messenger.Broadcast<string, List<PizzaOrder>>("pizza_build", "main", store.lobbyUIDataDict["main"]);
    }
}
