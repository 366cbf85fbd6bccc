// Direction the lobby carousel rolls in or out.
public enum RollDir
{
    /// <summary>
    /// Left is the value (0) an unset RollDir holds.
    /// </summary>
    Left,
    Right
}
