// Which focus highlight GUIEffect draws.
public enum GUIEffectType
{
    /// <summary>
    /// Any value other than normal or inGame gets the default sprite.
    /// </summary>
    normal,
    inGame,
    dialog,
    close
}
