/*
 * Holds one player's per-round state: multipliers, ting flags, hand cards, flower and ting tiles,
 * plus local chips that persist across rounds. reset clears the round state, but it only restores
 * chips to 1,000,000 when they have dropped to zero or below.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Player data.
/// </summary>
public class PlayerData
{
	int _double;
	int _fannum;
	bool _ting;
	bool _tTing;
	int _mySeat;
	
	//客户端本地筹码
	int _localChips = 1000000;
	
	ArrayList _handCards = new ArrayList();
	List<int> _flowerTiles = new List<int>();
	List<int> _tingTiles = new List<int>();
	
	public PlayerData(){
	}
	
	public void reset(){
		if (this._localChips <= 0) {
			this._localChips = 1000000;
		}
		_double = 0;
		_fannum = 0;
		_ting = false;
		_tTing = false;
		_handCards.Clear();
		_flowerTiles.Clear();
		_tingTiles.Clear();
	}
	
	public int LocalChips{
		get{
			return _localChips;
		}
		set{
			_localChips = value;
		}
	}
	
	public bool Ting{
		get{
			return _ting;
		}
		
		set{
			_ting = value;	
		}
	}
	
	public int Double{
		get{
			return _double;
		}
		
		set{
			_double = value;	
		}
	}
	
	public int Fan{
		get{
			return _fannum;
		}
		
		set{
			_fannum = value;	
		}
	}
	
	public ArrayList HandCards{
		get{
			return _handCards;
		}
	}
	
	public List<int> FlowerTiles{
		get{
			return _flowerTiles;
		}
	}
	
	public List<int> TingTiles{
		get{
			return _tingTiles;
		}
	}
	
	public int Seat{
		get{
			return _mySeat;
		}
		set{
			_mySeat = value;
		}
	}
	
	public bool TTing{
		get{
			return _tTing;
		}
		set{
			_tTing = value;
		}
	}
	
	/// <summary>
	/// True if any flower tile has the value 17; an empty list gives false.
	/// </summary>
	public bool hasDouble(){
		foreach (int item in _flowerTiles) {
			if(item == 17){
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// The same scan as hasDouble, but for the value 16.
	/// </summary>
	public bool hasFan(){
		foreach (int item in _flowerTiles) {
			if(item == 16){
				return true;
			}
		}
		
		return false;
	}
}
