// Level 1, the lobby's dialogs under MiscUICtrl: rank, messages, events, profiles, settings, help and the exit confirmation.
using UnityEngine;
using static Scenes;

public static class DialogScene
{
    public static void Build(Transform misc)
    {
    }
}
