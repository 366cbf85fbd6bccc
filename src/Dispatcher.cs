/*
 * Moves work onto the Unity main thread. Any thread may queue actions, and each Update takes at
 * most one and runs it in a coroutine after the frame ends, so N queued actions need N frames to
 * drain. The single instance survives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Dispatcher: MonoBehaviour
{
	private static Dispatcher _instance = null;
	public static Dispatcher main{
		get{
			return _instance;
		}
	}
	
	public delegate System.Collections.IEnumerator DispatchFunction();
	private List<Action> _actions = new List<Action>();
	
	void Awake() {
		DontDestroyOnLoad (this);  // 在场景切换时不销毁单例对象  
		_instance = this;
		useGUILayout = false;
	}

	void Update() {
		lock(_actions) {
			if(_actions.Count == 0) {
				return;
			} else {
				var act = _actions[0];
				this._actions.RemoveAt(0);
				StartCoroutine(doActionAsyncFunc(act));
			}
		}
	}
	
	public void dispatchAsync(Action action){
		lock(_actions) {
			_actions.Add(action);
		}
	}

	System.Collections.IEnumerator doActionAsyncFunc(Action action)
	{
		yield return new WaitForEndOfFrame();
		action();
	}
}
