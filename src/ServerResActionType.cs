// What the server asks for in its answer to a button's GET; parsed by HTTPCSAction.ServerResActionByString.
public enum ServerResActionType
{
    /// <summary>
    /// Zero value, so an unset action type reads as NULL, not UNKNOWN.
    /// </summary>
    NULL,
    UNKNOWN,
    SWITCH_UI,
    PROMPT,
    UPDATE_STATUS
}
