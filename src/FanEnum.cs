// Fan ids added by the game itself, fan names, and the words the table and dialogs build their texts from.
public class FanEnum
{
	/// <summary>
	/// Looked up by value in FanLogic.ids; these three sit last there and in Names.
	/// </summary>
	public const int SELF_DRAW = 79;
	public const int TIAN_TING = 88;
	public const int TING = 101;

	// names of the fans in FanLogic's table, same order
	public static string[] Names = { "平和", "碰碰和", "混一色", "清一色", "字一色", "门前清", "花牌", "天和", "地和", "人和", "自摸", "天听", "报听" };

	public static string doublePre = "jiabei_";	// sound clip name + double count
	public static string fanWords = "番";
	public static string fanToolName = "加番花";
	public static string doubleToolName = "加倍花";
	public static string doubleToolNum = "x2";

	public static string waitingForReady = "等待准备";
	public static string prcticeWords = "练习场";
	public static string freeWords = "免费";
	public static string oneFanWords = "每番";
	public static string leftWords = "剩余";

	public static string huWords = "胡牌";
	public static string huFanWords = "番，";
	public static string preWinInfo = "赢";
	public static string preLoseInfo = "对方加倍，你将输";
	public static string postWinInfo = "金币";
	public static string ciWords = "次 ";
	public static string beiWords = "倍";
	public static string selfStatic = "加倍后赢";
	public static string otherStatic = "对方加倍";
	public static string onlyHuInfo = "只能胡牌";
	public static string doubleMoreSixInfo = "加倍已达上限";
}
