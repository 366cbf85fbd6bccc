// Level 1, lobby part: MiscData/MiscUICtrl with their dialogs, the pizzas, heads, notices and TV lobby.
using UnityEngine;

public static class LobbyScene
{
    public static void Build()
    {
    }
}
