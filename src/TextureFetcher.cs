/*
 * Downloads textures by URL and hands each result to the caller's callback through a queue that is
 * drained once per frame. Fetch starts a coroutine that waits on a WWW request and then queues a
 * closure carrying the texture, or null on failure. Update takes the oldest closure and runs it at
 * the end of that frame. Instance returns whichever object last ran Awake.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using MiniJSON;

public class TextureFetcher : MonoBehaviour
{
	public delegate System.Collections.IEnumerator DispatchFunction();
	static TextureFetcher ins_ = null;
	private List<Action> _actions;
	
	public TextureFetcher()
	{
		
	}
	
	public static TextureFetcher Instance()
	{
		return ins_;
	}
	
	void Awake()
	{
		ins_ = this;
		_actions = new List<Action>();
	}
	
	private IEnumerator FetchCRTN(string url, Action<Texture2D> callback)
	{
		WWW w = new WWW(url);
		yield return w;
		// A request succeeds only with no error text and a non-null texture; otherwise the
		// callback still runs, with null.
		if (string.IsNullOrEmpty(w.error) && null != w.texture) {
			Texture2D t = w.texture;
			_actions.Add(() => { callback(t); });
		} else {
			Debug.LogWarning("fetch tex err " + url);
			if (w.error != null) {
				Debug.LogWarning(w.error);
			}
			_actions.Add(() => { callback(null); });
		}
	}
	
	public void Fetch(string url, Action<Texture2D> callback)
	{
		StartCoroutine(FetchCRTN(url, callback));
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (_actions.Count > 0) {
			Action act = _actions[0];
			_actions.RemoveAt(0);
			StartCoroutine(doActionAsyncFunc(act));
		}
	}
	
	private IEnumerator doActionAsyncFunc(Action action)
	{
		yield return new WaitForEndOfFrame();
		action();
	}
}
