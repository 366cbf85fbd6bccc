/*
 * Static helpers shared across the game. They turn per-tile count lists from the server into flat
 * lists of tile indices, copy and clone int lists, play sound effects through SoundManager, log
 * lists as JSON, test which keys went down this frame, delay an action by a coroutine, and set a
 * UILabel's text. None of the methods keep state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using UnityEngine;

public class Utilities : object{
	/// <summary>
	/// Highest valid tile index, one below the tile type count defined in LocalGameAgent.
	/// </summary>
	public const int MAX_TILE_INDEX = LocalGameAgent.MAX_TILE_TYPE - 1;
	public Utilities()
	{
	}

	/// <summary>
	/// Compares two textures by encoding both to PNG and comparing the bytes, so distinct objects
	/// with equal pixels match. Both textures must be readable for EncodeToPNG to succeed.
	/// </summary>
	static public bool texEqual(Texture2D l, Texture2D r)
	{
		return System.Linq.Enumerable.SequenceEqual(l.EncodeToPNG(), r.EncodeToPNG());
	}


    #region 类型转换
	//将从服务器中传过来的合法的arraylist转换为intlist
	static public List<int> parseArrayIndexs2Tiles(ArrayList tileIndexs, bool withFlowers = false)
	{
		// The input holds one count per tile index, and the output repeats each index that many
		// times; for example, [2,0,1] gives [0,0,2]. Indices 16 and up are skipped unless
		// withFlowers is true. Each element is unboxed with (int), so it must be a boxed int.
		List<int> tilesList = new List<int>();

		for(int i = 0; i < tileIndexs.Count; i++)
		{
            if(withFlowers == false && i >= 16)
            {
                continue;
            }
			for(int j = 0; j < (int)tileIndexs[i]; j++)
			{
				tilesList.Add(i);
			}
		}
		
		return tilesList;
	}

	/// <summary>
	/// Same expansion as above for a List&lt;int&gt; of counts; a negative count adds nothing.
	/// </summary>
	static public List<int> parseTileIndexs2Tiles(List<int> tileIndexs, bool withFlowers = false)
	{
		List<int> tilesList = new List<int>();
		
		for(int i = 0; i < tileIndexs.Count; i++)
		{
            if(withFlowers == false && i >= 16)
            {
                continue;
            }
			for(int j = 0; j < tileIndexs[i]; j++)
			{
				tilesList.Add(i);
			}
		}
		
		return tilesList;
	}

    /// <summary>
    /// Same expansion for an int array. With withFlowers false, an input of 20 entries yields tiles
    /// only from indices 0 to 15.
    /// </summary>
    static public List<int> parseTileIndexs2Tiles(int[] tileIndexs, bool withFlowers = false)
    {
        List<int> tilesList = new List<int>();
        
        for(int i = 0; i < tileIndexs.Length; i++)
        {
            if(withFlowers == false && i >= 16)
            {
                continue;
            }
            for(int j = 0; j < tileIndexs[i]; j++)
            {
                tilesList.Add(i);
            }
        }
        
        return tilesList;
    }

	/// <summary>
	/// Unboxes each element into a new list; an element that is not a boxed int throws
	/// InvalidCastException.
	/// </summary>
	static public List<int> parseArrayList2IntList(ArrayList al)
	{
		List<int> intList = new List<int>();

		for(int i = 0; i < al.Count; i++)
		{
			intList.Add((int)al[i]);
		}

		return intList;
	}
	
    /// <summary>
    /// Appends to destList without clearing it, so existing entries stay in front.
    /// </summary>
    static public void copyArrayList2IntList(ArrayList srcArray, List<int> destList)
    {
        for(int i = 0; i < srcArray.Count; i++)
        {
            destList.Add((int)srcArray[i]);
        }
    }

    /// <summary>
    /// Also appends rather than replaces; reference-type items are shared, not duplicated.
    /// </summary>
    static public void copyList<T>(List<T> srcList, List<T> destList)
    {
        for(int i = 0; i < srcList.Count; i++)
        {
            destList.Add(srcList[i]);
        }
    }

    /// <summary>
    /// Builds a new list. With ignoreNegative true, the return inside the lambda skips just that
    /// element, so [3,-1,5] becomes [3,5].
    /// </summary>
    static public List<int> cloneIntList(List<int> srcList, bool ignoreNegative = false)
    {
		List<int> retList = new List<int>();
		
		srcList.ForEach((int data) => 
		                { 
		                    if(ignoreNegative)
		                    {
		                        if(data < 0)
		                        {
		                            return;
		                        }
		                    }
		                    retList.Add(data);
		                } 
		                );        

        return retList;
    }
    #endregion

    #region 播放单例声音
    /// <summary>
    /// Reuses the object's AudioSource, or adds one if it has none, so repeated calls don't stack
    /// sources.
    /// </summary>
    static public AudioSource getAudioSource(GameObject gb)
    {
        
        AudioSource source = (AudioSource)gb.GetComponent("AudioSource");
        if(source == null)
        {
            source = (AudioSource)gb.AddComponent("AudioSource");
        }
        return source;
    }
    
    /// <summary>
    /// Replaces the source's clip on each call; if SoundManager finds no clip by that name, nothing
    /// is played.
    /// </summary>
    static public void playSoundEffect(GameObject gb, string effectName)
    {
        AudioSource source = getAudioSource(gb);
        if(source)
        {
            source.clip = SoundManager.sharedInstance.getAudioClip(effectName);
            if(source.clip)
            {
                 source.Play();
            }
        }
    }

    /// <summary>
    /// Plays the male clip for the action. An empty name from AudioClipName means no clip, and
    /// nothing is played.
    /// </summary>
    static public void playSoundEffect(enumGenderAction ga, int time = 0) 
    {
        string audioName = AudioClipName.Instance.getGenderClipName(enumGender.male, ga, time);
        
        if(audioName.Length > 0)
        {
            SoundManager.sharedInstance.playEffect(audioName);
        }
    }

    /// <summary>
    /// Same as above, but with the female clip.
    /// </summary>
    static public void playFemaleSoundEffect(enumGenderAction ga, int time = 0) 
    {
        string audioName = AudioClipName.Instance.getGenderClipName(enumGender.female, ga, time);
        
        if(audioName.Length > 0)
        {
            SoundManager.sharedInstance.playEffect(audioName);
        }
    }

    static public void playSoundEffect(string effectName) 
    {
        SoundManager.sharedInstance.playEffect(effectName);
    }
    #endregion

    #region 输出hashList
    /// <summary>
    /// The number logged is the sum of the elements, not their count, so [2,0,1] logs 3.
    /// </summary>
    static public void outputIntList(List<int> list)
    {
        int nCount = 0;
        list.ForEach(( int data ) => { nCount += data; } );
        Debug.Log (" utilities : outputList(" + nCount + ") => " + MiniJSON.Json.Serialize(list));
    }

    /// <summary>
    /// Here the number logged is the array length.
    /// </summary>
    static public void outputIntList(int[] list)
    {
        Debug.Log (" utilities : outputList(" + list.Length + ") => " + MiniJSON.Json.Serialize(list));
    }

    static public string outputIntArrayList(ArrayList arr)
    {
        return MiniJSON.Json.Serialize(parseArrayList2IntList(arr));
    }

    /// <summary>
    /// Each element of arr must itself be an ArrayList, or the foreach cast throws. Each meld is
    /// serialized, wrapped again in brackets and followed by a comma, so two melds give "[
    /// [[1,2,3]], [[4,5,6]],]".
    /// </summary>
    static public string outputMeldArrayList(ArrayList arr)
    {
        
        string str = "[";
        foreach(ArrayList meld in arr)
        {
            str = str + " [" + MiniJSON.Json.Serialize(parseArrayList2IntList(meld)) + "],";
        }
        
        str = str + "]";
        
        return str;
    }
    #endregion

    #region 键盘按键非特殊按键
    /// <summary>
    /// Returns false when any listed key (digits, letters, function keys, lock, modifier and system
    /// keys) or the left mouse button went down this frame. It returns true otherwise, including
    /// when nothing was pressed. GetKeyDown reports only the frame of the press, so call this from
    /// Update.
    /// </summary>
    static public bool checkExcludeKeyCode()
    {
        if(
            Input.GetKeyDown(KeyCode.Menu) || 
            Input.GetKeyDown(KeyCode.Alpha0) ||
            Input.GetKeyDown(KeyCode.Alpha1) ||
            Input.GetKeyDown(KeyCode.Alpha2) ||
            Input.GetKeyDown(KeyCode.Alpha3) ||
            Input.GetKeyDown(KeyCode.Alpha4) ||
            Input.GetKeyDown(KeyCode.Alpha5) ||
            Input.GetKeyDown(KeyCode.Alpha6) ||
            Input.GetKeyDown(KeyCode.Alpha7) ||
            Input.GetKeyDown(KeyCode.Alpha8) ||
            Input.GetKeyDown(KeyCode.Alpha9) ||
            Input.GetKeyDown(KeyCode.A) ||
            Input.GetKeyDown(KeyCode.B) ||
            Input.GetKeyDown(KeyCode.C) ||
            Input.GetKeyDown(KeyCode.D) ||
            Input.GetKeyDown(KeyCode.E) ||
            Input.GetKeyDown(KeyCode.F) ||
            Input.GetKeyDown(KeyCode.G) ||
            Input.GetKeyDown(KeyCode.H) ||
            Input.GetKeyDown(KeyCode.I) ||
            Input.GetKeyDown(KeyCode.J) ||
            Input.GetKeyDown(KeyCode.K) ||
            Input.GetKeyDown(KeyCode.L) ||
            Input.GetKeyDown(KeyCode.M) ||
            Input.GetKeyDown(KeyCode.N) ||
            Input.GetKeyDown(KeyCode.O) ||
            Input.GetKeyDown(KeyCode.P) ||
            Input.GetKeyDown(KeyCode.Q) ||
            Input.GetKeyDown(KeyCode.R) || 
            Input.GetKeyDown(KeyCode.S) || 
            Input.GetKeyDown(KeyCode.T) || 
            Input.GetKeyDown(KeyCode.U) || 
            Input.GetKeyDown(KeyCode.V) || 
            Input.GetKeyDown(KeyCode.W) || 
            Input.GetKeyDown(KeyCode.X) || 
            Input.GetKeyDown(KeyCode.Y) || 
            Input.GetKeyDown(KeyCode.Z) || 
            Input.GetKeyDown(KeyCode.F1) ||
            Input.GetKeyDown(KeyCode.F2) ||
            Input.GetKeyDown(KeyCode.F3) ||
            Input.GetKeyDown(KeyCode.F4) ||
            Input.GetKeyDown(KeyCode.F5) ||
            Input.GetKeyDown(KeyCode.F6) ||
            Input.GetKeyDown(KeyCode.F7) ||
            Input.GetKeyDown(KeyCode.F8) ||
            Input.GetKeyDown(KeyCode.F9) ||
            Input.GetKeyDown(KeyCode.F10) ||
            Input.GetKeyDown(KeyCode.F11) ||
            Input.GetKeyDown(KeyCode.F12) ||
            Input.GetKeyDown(KeyCode.Numlock) ||
            Input.GetKeyDown(KeyCode.CapsLock) ||
            Input.GetKeyDown(KeyCode.ScrollLock) ||
            Input.GetKeyDown(KeyCode.RightShift) ||
            Input.GetKeyDown(KeyCode.LeftShift) ||
            Input.GetKeyDown(KeyCode.RightControl) ||
            Input.GetKeyDown(KeyCode.LeftControl) ||
            Input.GetKeyDown(KeyCode.RightAlt) ||
            Input.GetKeyDown(KeyCode.LeftAlt) ||
            Input.GetKeyDown(KeyCode.LeftCommand) ||
            Input.GetKeyDown(KeyCode.LeftCommand) ||
            Input.GetKeyDown(KeyCode.LeftWindows) ||
            Input.GetKeyDown(KeyCode.RightCommand) ||
            Input.GetKeyDown(KeyCode.RightCommand) ||
            Input.GetKeyDown(KeyCode.RightWindows) ||
            Input.GetKeyDown(KeyCode.AltGr) ||
            Input.GetKeyDown(KeyCode.Help) ||
            Input.GetKeyDown(KeyCode.Print) ||
            Input.GetKeyDown(KeyCode.SysReq) ||
            Input.GetKeyDown(KeyCode.Break) ||
            Input.GetMouseButtonDown(0) 
           )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same test for the arrows, Tab, brackets, Escape and joystick button 1.
    /// </summary>
    static public bool checkExcludeKeyCodeExt()
    {
        if(
            Input.GetKeyDown(KeyCode.LeftArrow) ||
            Input.GetKeyDown(KeyCode.RightArrow) ||
            Input.GetKeyDown(KeyCode.UpArrow) ||
            Input.GetKeyDown(KeyCode.DownArrow) ||
            Input.GetKeyDown(KeyCode.Tab) ||
            Input.GetKeyDown(KeyCode.LeftBracket) ||
            Input.GetKeyDown(KeyCode.RightBracket) ||
            Input.GetKeyDown(KeyCode.Escape) ||
            Input.GetKeyDown(KeyCode.JoystickButton1)
           )
        {
            return false;
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Does nothing until run with StartCoroutine. WaitForSeconds uses scaled time, so with
    /// timeScale 0 the action keeps waiting.
    /// </summary>
    static public IEnumerator delayAction(Action action, float time = 0.1f)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    static public void LogInfo(bool traceAll = false, int curFrame = 1)
    {
    }

    /// <summary>
    /// Does nothing if the object is null or has no UILabel.
    /// </summary>
    static public void SetUILableText(GameObject obj, string text)
    {
        if(obj == null)
        {
            return;
        }
        UILabel label = obj.GetComponent<UILabel>();
        if(label != null)
        {
            label.text = text;
        }
    }
}
