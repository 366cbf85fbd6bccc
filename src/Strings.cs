// The game's UI strings and number text.
public class Strings
{
    /// <summary>
    /// Maps each StringEnum id to its fixed display text. Every current member has a case, so the
    /// empty-string fallback is reached only for a value outside the enum, such as an int cast to
    /// StringEnum.
    /// </summary>
    public static string getString(StringEnum id)
    {
        switch (id)
        {
            case StringEnum.CONNECT_FAILED: return "无法连接服务器，进入单机模式";
            case StringEnum.RECONNECTING: return "正在重新连接...";
            case StringEnum.PAY_FAILED: return "支付失败";
            case StringEnum.PAY_NOT_VALID: return "支付验证失败";
            case StringEnum.PAY_SUCC: return "支付成功";
            case StringEnum.PLS_OPEN_IAP: return "请开启应用内购买";
            case StringEnum.CUR_MONEY: return "当前筹码";
            case StringEnum.NOT_OPEN: return "暂未开放";
            case StringEnum.FINDING_OPPONENT: return "正在寻找对手";
            case StringEnum.EXCHANGE_SUCC: return "兑换成功";
            case StringEnum.EXCHANGE_FAILED: return "兑换失败";
            case StringEnum.NO_CHIPS: return "筹码不足，无法进入";
        }
        return string.Empty;
    }

    /// <summary>
    /// Plain decimal text with no grouping: 12000 gives "12000" and -5 gives "-5".
    /// </summary>
    public static string getStringByInt(int value)
    {
        return value.ToString();
    }
}
