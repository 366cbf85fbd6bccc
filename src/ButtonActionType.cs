// What an embedded (message) button does; parsed by HTTPCSAction.ButtonActionByString.
public enum ButtonActionType
{
    NULL,
    NONE,
    GET,
    POST,
    PURCHASE,
    EXCHANGE,
    JOINMATCH
}
