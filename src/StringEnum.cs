// Ids of the UI strings in Strings.
public enum StringEnum
{
    /// <summary>
    /// Every id needs a case in Strings.getString, or it shows as empty text.
    /// </summary>
    CONNECT_FAILED,
    RECONNECTING,
    PAY_FAILED,
    PAY_NOT_VALID,
    PAY_SUCC,
    PLS_OPEN_IAP,
    CUR_MONEY,
    NOT_OPEN,
    FINDING_OPPONENT,
    EXCHANGE_SUCC,
    EXCHANGE_FAILED,
    NO_CHIPS
}
