/*
 * Holds debug-only settings: a fixed initial hand array and tile values for testing against the
 * server, a flag that keeps them off by default, and plain data classes describing a simulated
 * hand result.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigForDebug : MonoBehaviour
{
	public bool isZhuang;
	//测试用

	//指定与服务器协商的牌
	public static int[] initHands = new int[]{3,1,1,1,1,1,1,1,3,0,0,0,0,0,0,0,0,0};
	public static  int pickTile = 0;		//测试摸牌
	public static int discardTile = 0;	//测试打牌
	public static bool m_debugFlag = false;	//测试用，默认关闭
}

//本地模拟数据
public class FanItem{
	public string fanName;
	public int fanNum;
}

public class HandResult{
	public int doubleCnt;	//倍率 0表示没有胡牌
	public int totalChips;	//输赢筹码
	public int result=0;	
	public List<FanItem> fanList;	//胡牌的规则列表
	public bool hasDoubleFlower;	//是否有双花
	public  bool defeated=false;
}
