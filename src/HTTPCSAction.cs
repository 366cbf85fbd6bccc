/*
 * Maps exact, case-sensitive strings to button and server-response action types. Any other string,
 * including null, maps to the NULL member; for example, "post" gives ButtonActionType.NULL.
 */
using UnityEngine;

public class HTTPCSAction{

	public static ButtonActionType ButtonActionByString(string s)
	{
		if("GET" == s)
		{
			return ButtonActionType.GET;
		}
		else if("POST" == s)
		{
			return ButtonActionType.POST;
		}
		else if("PURCHASE" == s)
		{
			return ButtonActionType.PURCHASE;
		}
		else if("EXCHANGE" == s)
		{
			return ButtonActionType.EXCHANGE;
		}
		else if("JOINMATCH" == s)
		{
			return ButtonActionType.JOINMATCH;
		}
		return ButtonActionType.NULL;
	}

	public static ServerResActionType ServerResActionByString(string s)
	{
		if("SWITCH_UI" == s)
		{
			return ServerResActionType.SWITCH_UI;
		}
		else if("PROMPT" == s)
		{
			return ServerResActionType.PROMPT;
		}
		else if("UPDATE_STATUS" == s)
		{
			return ServerResActionType.UPDATE_STATUS;
		}
		return ServerResActionType.NULL;
	}
}
