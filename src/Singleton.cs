// Finds the live scene component of a game class by its name (the ClassName constants); a destroyed one is looked up again.
using System.Collections.Generic;
using UnityEngine;

public class Singleton
{
	static Dictionary<string, Object> found = new Dictionary<string, Object>();

	/// <summary>
	/// A cached hit is rechecked, since Unity reports a destroyed object as null.
	/// </summary>
	public static object getInstance(string className)
	{
		Object obj;
		if (found.TryGetValue(className, out obj) && obj != null) {
			return obj;
		}
		switch (className) {
		case ClassName.GAME_MODEL: obj = Object.FindObjectOfType<GameModel>(); break;
		case ClassName.GAME_CONTROLLER: obj = Object.FindObjectOfType<GameController>(); break;
		case ClassName.GAME_PROXY: obj = Object.FindObjectOfType<GameProxy>(); break;
		case ClassName.GAME_DEBUG_DATA: obj = Object.FindObjectOfType<ConfigForDebug>(); break;
		// An unknown name logs an error and returns null without caching.
		default: Debug.LogError("Singleton: unknown class " + className); return null;
		}
		// A miss is not cached, so the scene is searched again on the next call.
		if (obj == null) {
			return null;
		}
		found[className] = obj;
		return obj;
	}
}
