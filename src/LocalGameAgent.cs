/*
 * Wraps a native mahjong library for a local game behind one persistent MonoBehaviour, alongside
 * small data classes for card groups and per-client messages keyed by a type string and tile IDs.
 * Most instance methods forward a seat number and tile values to P/Invoke functions. Where the
 * native side returns several values, the wrapper allocates a fixed-size int buffer, passes a ref
 * to its first element so the native code can fill the whole array, and then unpacks the buffer
 * into ArrayLists, Lists or small result classes. Per-seat game state is kept on the native side;
 * this class stores nothing between calls except its singleton reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Pairs a numeric category code with a list of cards; ToString renders it as "tag:card,card", for
/// example Category 2 with cards 3 and 5 gives "K:3,5".
/// </summary>
public class MJCardGroup
{
    public int Category { get; set; }

    ArrayList cards = new ArrayList();

    public ArrayList Cards
    {
        get { return cards; }
        set { cards = value; }
    }

    public MJCardGroup()
    {
    }

    public override string ToString()
    {
        string type = string.Empty;
        string cards = string.Empty;

        // string.Join over the object array calls ToString on each boxed card, so an empty group
        // yields an empty card part such as "S:".
        cards = string.Join(",", this.cards.ToArray());

        // Each known category code maps to a single-letter tag; any other code, including the
        // default 0, becomes "?".
        switch (Category)
        {
            case 4:
                type = "U";
                break;
            case 3:
                type = "D";
                break;
            case 1:
                type = "S";
                break;
            case 2:
                type = "K";
                break;
            case 257:
                type = "M";
                break;
            case 258:
                type = "A";
                break;
            case 260:
                type = "B";
                break;
            default:
                type = "?";
                break;
        }

        StringBuilder info = new StringBuilder();
        info.AppendFormat(type);
        info.AppendFormat(":");
        info.AppendFormat(cards);

        return info.ToString();
    }
}

public sealed class ReconnectMsg
{
    public string type;
    public List<int> values;
    public int seat;
}

[Serializable]
public sealed class InitTiles2Client
{
    public string type;
    public bool dealer;
    /// <summary>
    /// Tile lists start as empty lists, so a fresh message object never holds a null list;
    /// tileGroup and info in the classes below have no initialiser and stay null until assigned.
    /// </summary>
    public List<int> tileIDs = new List<int>();
}

[Serializable]
public sealed class RepickTile2Client
{
    public string type;
    public List<int> tileIDs = new List<int>();
}

[Serializable]
public sealed class NormalActionItem
{
    public string type;
    public List<int> tileIDs = new List<int>();
}

[Serializable]
public sealed class ChiActionItem
{
    public string type;
    public List<List<int>> tileGroup;
}

[Serializable]
public sealed class TingActionItem
{
    public string type;
    public List<TingActionItemData> info;
}

[Serializable]
public sealed class TingActionItemData
{
    public string tileId;
    public List<object> info;
}

public class LocalGameAgent : MonoBehaviour
{
    /// <summary>
    /// Sizes the per-tile-type buffers in checkChi and getHandCards, so index i of those buffers
    /// refers to tile type i.
    /// </summary>
    public const int MAX_TILE_TYPE = 18;
    public const string THROW = "throw";
    public const string CHI = "chi";
    public const string PENG = "peng";
    public const string GANG = "gang";
    public const string TING = "ting";
    public const string HU = "hu";
    public const string DOUBLE = "double";
    public const string GRAB = "grab";
    public const string PASS = "pass";
    public const string DEAL = "deal";
    public const string ACTION = "action";
    public const string RESULT = "result";
    public const string BADNEWS = "badnews";
    public const int MAXFANS = 128;

    /// <summary>
    /// Each import below that takes "ref int" receives the address of an int array's first element
    /// from its wrapper; because int is blittable, the native side writes straight into the managed
    /// array, and the wrapper must allocate enough slots for what it writes.
    /// </summary>
    [DllImport("MahjongAuth")]
    private static extern bool g_initGame();

    [DllImport("MahjongAuth")]
    private static extern bool g_doAIAction(int seat, int type, int tile, ref int next);

    [DllImport("MahjongAuth")]
    private static extern bool g_initRobot(int seat);

    [DllImport("MahjongAuth")]
    private static extern int g_getCallDataInfo(int seat, ref int callData, int dataSize);

    [DllImport("MahjongAuth")]
    private static extern bool g_initHands(int seat, ref int initData);

    [DllImport("MahjongAuth")]
    private static extern void g_initHandWithCombols(int seat, ref int tiles, ref int combols, int combolCount);

    [DllImport("MahjongAuth")]
    private static extern void g_addPai(int seat, int tile);

    [DllImport("MahjongAuth")]
    private static extern bool g_checkCanGrab(int seat);

    [DllImport("MahjongAuth")]
    private static extern int g_getHandCards(int seat, ref int handCards);
    [DllImport("MahjongAuth")]
    private static extern int g_getAIHandCards(int seat, ref int handCards);


    [DllImport("MahjongAuth")]
    private static extern void g_getHuInfo(int seat, ref int huData);

    /// <summary>
    /// startTile defaults to 0 here, but the playAction wrapper always passes it explicitly.
    /// </summary>
    [DllImport("MahjongAuth")]
    public static extern bool g_playAction(int seat, int action, ref int tile, int startTile = 0);

    [DllImport("MahjongAuth")]
    private static extern bool g_checkChi(int seat, int tile, ref int chi);

    [DllImport("MahjongAuth")]
    private static extern bool g_checkPeng(int seat, int tile);

    [DllImport("MahjongAuth")]
    private static extern bool g_checkGang(int seat, int tile);

    [DllImport("MahjongAuth")]
    private static extern bool g_checkAnGang(int seat, ref int tiles);

    [DllImport("MahjongAuth")]
    private static extern bool g_checkTing(int seat, int tile, ref int total);

    [DllImport("MahjongAuth")]
    private static extern bool g_checkHu(int seat, int tile);

    [DllImport("MahjongAuth")]
    private static extern Int32 add(Int32 a, Int32 b);

    [DllImport("MahjongAuth")]
    private static extern void getInfo(ref Int32 info);

    [DllImport("MahjongAuth")]
    public static extern void printHandCards(int seat);

    [DllImport("MahjongAuth")]
    private static extern void setHandPai(int seat);

    /// <summary>
    /// One waiting option decoded by getCallDataInfo from a 20-int record: tile, tile count, then
    /// 18 fan values.
    /// </summary>
    public class CallData
    {
        public int tileId;
        public int callTileCount;
        public List<int> callFans = new List<int>();
    }

    /// <summary>
    /// Result of getHUInfo: nFan comes from slot 0 of the native buffer and fanDetail lists the
    /// zero-based indices of the non-zero fan slots.
    /// </summary>
    public class HUDATA
    {
        public int nFan;
        public List<int> fanDetail = new List<int>();
    }

    enum MELDTYPE
    {
        CHI,
        PENG,
        MINGGANG,
        ANGANG
    };



    struct stCHIDATA
    {
        public int m_Value1;
        public int m_Value2;
        public int m_Value3;
    }
    struct MELDDATA
    {
        public MELDTYPE eMeldType;
        public int nTileID;
    }

    /// <summary>
    /// Set in Awake, so main is null before any instance wakes and refers to the most recently
    /// awoken one afterwards.
    /// </summary>
    static LocalGameAgent _instance = null;
    public static LocalGameAgent main { get { return _instance; } }

    void Awake()
    {
        // Keeps the agent alive across scene loads so the static main reference stays valid.
        UnityEngine.Object.DontDestroyOnLoad(this);
        _instance = this;
        // Disables the GUI layout pass, which this component does not need.
        useGUILayout = false;
    }

    public bool checkChi(int seat, int tile, ArrayList arChi)
    {
        // Slots the native call leaves untouched keep the 1000 sentinel, so only values below 1000
        // count as results; if it writes 3 and 4 and nothing else, arChi gains 3 and 4.
        int[] chiResult = new int[MAX_TILE_TYPE];

        for (int i = 0; i < MAX_TILE_TYPE; i++)
        {
            chiResult[i] = 1000;
        }

        // arChi is appended to, not cleared, so callers passing a reused list keep its earlier
        // entries.
        if (g_checkChi(seat, tile, ref chiResult[0]))
        {
            foreach (int m in chiResult)
            {
                if (m < 1000)
                {
                    arChi.Add(m);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads per-tile-type counts for a seat and returns them as an ArrayList of MAX_TILE_TYPE
    /// counts, or null when the native count is zero or negative.
    /// </summary>
    public ArrayList getHandCards(int seat)
    {
        int[] hardCards = new int[MAX_TILE_TYPE];
        List<int> cardlist = new List<int>();
        int cardCount = g_getHandCards(seat, ref hardCards[0]);
        if (cardCount > 0)
        {
            Debug.Log("getHandCards is ok! tileCount : " + cardCount + ", seat:" + seat);
            ArrayList arrResult = new ArrayList();
            for (int i = 0; i < MAX_TILE_TYPE; i++)
            {
                arrResult.Add(hardCards[i]);
                if (hardCards[i] > 0)
                {
                    // Expands counts into repeated tile indices only for the log line; a count of
                    // 3 at index 2 logs 2,2,2. The returned list holds the raw counts.
                    for(int j = 0; j < hardCards[i]; j++)
                        cardlist.Add(i);
                }
            }
            Debug.Log("hand card [" + seat + "] : " + Json.Serialize(cardlist));

            return arrResult;
        }
        else
        {
            Debug.LogError("seat:" + seat + ": tileCount: " + cardCount);
        }
        return null;
    }

    /// <summary>
    /// Same decoding as getHandCards but over a 16-slot buffer from the AI hand query.
    /// </summary>
    public ArrayList getAIHandCards(int seat)
    {
        int totalTileCount = 16;
        int[] hardCards = new int[totalTileCount];
        List<int> cardlist = new List<int>();
        int cardCount = g_getAIHandCards(seat, ref hardCards[0]);
        if (cardCount > 0)
        {
            Debug.Log("get AI HandCards is ok! tileCount : " + cardCount + ", seat:" + seat);
            ArrayList arrResult = new ArrayList();
            for (int i = 0; i < totalTileCount; i++)
            {
                arrResult.Add(hardCards[i]);
                if (hardCards[i] > 0)
                {
                    for (int j = 0; j < hardCards[i]; j++)
                        cardlist.Add(i);
                }
            }
            Debug.Log("  AI hand card [" + seat + "] : " + Json.Serialize(cardlist));

            return arrResult;
        }
        else
        {
            Debug.LogError("seat:" + seat + ": tileCount: " + cardCount);
        }
        return null;
    }

    public List<int> checkAnGang(int seat)
    {
        // Up to six concealed-kong tiles come back with -1 marking empty slots; returns null when
        // the native check fails, and an empty list if it succeeds without writing any tile.
        int[] tilesResult = new int[6];
        for (int i = 0; i < 6; i++)
        {
            tilesResult[i] = -1;
        }
        if (g_checkAnGang(seat, ref tilesResult[0]))
        {
            List<int> lstAngang = new List<int>();
            foreach (int m in tilesResult)
            {
                Debug.Log("an gang : " + m);
                if (m > -1) lstAngang.Add(m);
            }
            return lstAngang;
        }
        Debug.Log("check result is no angang!!!");
        return null;
    }

    public HUDATA getHUInfo(int seat)
    {
        // Slot 0 holds the total fan value and slots 1 to 128 hold per-fan values, so fanDetail
        // indices run from 0 to 127; for example huInfo[5] = 2 adds index 4 and raises totalFans
        // by 2.
        int[] huInfo = new int[129];
        HUDATA resultData = new HUDATA();
        resultData.nFan = 0;

        try
        {
            g_getHuInfo(seat, ref huInfo[0]);
            resultData.nFan = huInfo[0];
            int totalFans = 0;
            for (int i = 1; i < huInfo.Length; i++)
            {
                if (huInfo[i] > 0)
                {
                    resultData.fanDetail.Add(i - 1);
                    totalFans += huInfo[i];
                }
            }
            // totalFans is only logged; callers read nFan and fanDetail.
            Debug.Log("hu info total : " + totalFans + ", nFan : " + resultData.nFan);
        }
        catch
        {
            Debug.LogError("get HU Info is error !");
        }
        return resultData;
    }

    public List<CallData> getCallDataInfo(int seat, int totalTing)
    {
        try
        {
            if (totalTing <= 0)
            {
                Debug.LogError("call data len is lower than zero!");
                return null;
            }

            // Each waiting option takes 20 ints, and totalTing is passed to the native call as a
            // record count rather than an int count; with totalTing 2 the buffer holds 40 ints and
            // records start at 0 and 20.
            int[] callData = new int[totalTing * 20];
            if (callData != null)
            {
                int result = g_getCallDataInfo(seat, ref callData[0], totalTing);
                // Any positive native result decodes all totalTing records, whether or not the
                // native side filled each one.
                if (result > 0)
                {
                    List<CallData> info = new List<CallData>();
                    for (int i = 0; i < totalTing * 20; i += 20)
                    {
                        CallData callInfo = new CallData();
                        callInfo.tileId = callData[i];
                        callInfo.callTileCount = callData[i + 1];
                        // Slots i+2 through i+19 give exactly 18 fan values per option.
                        for (int j = (i + 2); j < (i + 20); j++)
                        {
                            callInfo.callFans.Add(callData[j]);
                        }
                        info.Add(callInfo);
                    }

                    return info;
                }
                else
                {
                    Debug.LogError("getCallDataInfo has some error111!!!");
                }
            }
        }
        catch
        {
            Debug.LogError("getCallDataInfo has some error222!!!");
        }
        return null;
    }

    public bool checkPeng(int seat, int tile)
    {
        return g_checkPeng(seat, tile);
    }

    public bool checkGang(int seat, int tile)
    {
        return g_checkGang(seat, tile);
    }

    public bool checkTing(int seat, int tile, ref int totalTingTile)
    {
        int total = 0;
        // totalTingTile is written only on success; on failure the caller's value is left
        // unchanged.
        if (g_checkTing(seat, tile, ref total))
        {
            Debug.Log("checkTing is OK, total ting count : " + total);
            totalTingTile = total;
            return true;
        }

        Debug.Log("checkTing is not OK, tile : " + tile);
        return false;
    }

    public bool checkHu(int seat, int tile)
    {
        return g_checkHu(seat, tile);
    }

    public bool initGame()
    {
        return g_initGame();
    }

    public void initHandCards(int seat)
    {
        setHandPai(seat);
    }

    public bool initHands(int seat, ArrayList handCards)
    {
        // handCards must be non-empty and hold only ints: CopyTo needs elements it can unbox to
        // int, and ref hardCards[0] needs at least one element.
        int[] hardCards = new int[handCards.Count];
        handCards.CopyTo(hardCards);
        bool ret = g_initHands(seat, ref hardCards[0]);
        if (!ret)
        {
            Debug.LogError("init Hands card is FAil!");
        }
        return ret;
    }

    public bool initHandWithCombols(int seat, List<int> handCards, List<int> combols)
    {
        // The native side gets a 20-slot zero-padded hand, so handCards must hold at most 20 tiles
        // or CopyTo throws before the try block.
        int[] hand = new int[20];
        for (int i = 0; i < 20; i++)
        {
            hand[i] = 0;
        }
        handCards.CopyTo(hand);

        int combolCount = combols.Count;
        // Allocates at least one slot so ref combol[0] stays valid when there are no combos; the
        // native call still receives the real count, possibly 0.
        if(combolCount == 0)
            combolCount = 1;
        
        int[] combol = new int[combolCount];
        combols.CopyTo(combol);
        try
        {
            g_initHandWithCombols(seat, ref hand[0], ref combol[0], combols.Count);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.Log(e.StackTrace);
            return false;
        }
        return true;
    }

    public void addPai(int seat, int tile)
    {
        g_addPai(seat, tile);
    }

    public bool checkCanGrab(int seat)
    {
        bool flag = g_checkCanGrab(seat);
        if (flag)
        {
            Debug.Log("can grab tile");
        }
        else
        {
            Debug.Log("not can grab tile!");
        }
        return flag;
    }

    public bool playAction(int seat, int action, ref int tile, int startTile)
    {
        // tile is passed by reference, so the native action can write a tile value back to the
        // caller.
        return g_playAction(seat, action, ref tile, startTile);
    }

    public bool doAIAction(int seat, int type, int tile, ref AIACTION nextAction)
    {
        // The native AI writes five ints: action type, two tiles, the following action type and
        // its tile.
        int[] outData = new int[5];
        try
        {
            bool ret = g_doAIAction(seat, type, tile, ref outData[0]);
            // nextAction is filled only when the native call returns true; on false or an
            // exception it is left as passed in.
            if (ret)
            {
                nextAction.type = (AI_ACTION_TYPE)outData[0];
                nextAction.tile1 = outData[1];
                nextAction.tile2 = outData[2];
                nextAction.nextType = (AI_ACTION_TYPE)outData[3];
                nextAction.nextTile = outData[4];
            }
            return ret;
        }
        catch(Exception e)
        {
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            Debug.LogError("do AI action has some ERROR! seat :" + seat);
        }
        return false;
    }

    public bool initRobot(int seat)
    {
        return g_initRobot(seat);
    }
}
