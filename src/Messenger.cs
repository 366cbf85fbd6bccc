// Global event hub: listeners and broadcasts by event name, with 0 to 3 typed arguments.
// A listener or broadcast whose signature differs from the one already registered is logged and skipped.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger
{
	/// <summary>
	/// Each event name holds one combined delegate. Its delegate type fixes the signature that
	/// every later listener and broadcast must match.
	/// </summary>
	static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	static void add(string eventType, Delegate handler)
	{
		Delegate d;
		// For a new event, d is null and Delegate.Combine(null, handler) returns handler alone.
		// Adding the same handler twice makes it run twice per broadcast.
		if (eventTable.TryGetValue(eventType, out d) && d != null && d.GetType() != handler.GetType()) {
			Debug.LogError("Messenger: listener for " + eventType + " is " + sig(handler.GetType()) + ", registered are " + sig(d.GetType()));
			return;
		}
		eventTable[eventType] = Delegate.Combine(d, handler);
	}

	static string sig(Type t)
	{
		// Callback<int,string> gives "<Int32,String>" and a plain Callback gives "<>".
		return "<" + string.Join(",", Array.ConvertAll(t.GetGenericArguments(), a => a.Name)) + ">";
	}

	static T get<T>(string eventType) where T : class
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null) {
			return null;
		}
		// The as cast succeeds only for the exact same delegate type. A Broadcast<int> to
		// listeners added as Callback<long> is logged, and nothing runs.
		T callback = d as T;
		if (callback == null) {
			Debug.LogError("Messenger: broadcast of " + eventType + " is " + sig(typeof(T)) + ", listeners are " + sig(d.GetType()));
		}
		return callback;
	}

	public static void AddListener(string eventType, Callback handler) { add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { add(eventType, handler); }
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { add(eventType, handler); }
	public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { add(eventType, handler); }

	public static void Broadcast(string eventType)
	{
		Callback c = get<Callback>(eventType);
		// Broadcasting an event that has no listeners does nothing.
		if (c != null) c();
	}

	public static void Broadcast<T>(string eventType, T arg1)
	{
		Callback<T> c = get<Callback<T>>(eventType);
		if (c != null) c(arg1);
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
	{
		Callback<T, U> c = get<Callback<T, U>>(eventType);
		if (c != null) c(arg1, arg2);
	}

	public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
	{
		Callback<T, U, V> c = get<Callback<T, U, V>>(eventType);
		if (c != null) c(arg1, arg2, arg3);
	}

	public static void Cleanup()
	{
		// Every listener of every event is dropped, including those of objects still alive, which
		// must add theirs again.
		eventTable.Clear();
	}
}
