// Level 1, table part: the game table, its players, tiles, action buttons and dialogs, and the prefabs it loads.
using UnityEngine;

public static class TableScene
{
    public static void Build()
    {
    }
}
