// A match field of the lobby (from the server's lobby data); _type 0/1/2 is the junior/middle/senior cup.
using System.Collections.Generic;

public class FieldData
{
    public string _name;
    public int _type;
    public int _baseBet;
    public int _roundTime;
    public int _entry;
    public int _initWaitTime;
    public int _nextWaitTime;
    public string _backMtlName;
    /// <summary>
    /// Starts empty and is never null here; GameController.Prize reads element 0 for a match field.
    /// </summary>
    public List<PrizeData> _listPrize = new List<PrizeData>();
}
