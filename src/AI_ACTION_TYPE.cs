// The robot's decision kinds as the rules library returns them (g_doAIAction).
public enum AI_ACTION_TYPE
{
	PASS = 0,
	DISCARD = 1,
	CHOW = 2,
	PUNG = 3,
	KONG = 4,
	READY = 5,
	WIN = 6
}
