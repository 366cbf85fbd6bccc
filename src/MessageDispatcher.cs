// Queue of server-side game messages for the table; GameProxy ticks it and one message is handed to its named listener per tick,
// none while paused, while a move TableView started has not yet ended with its continueMsg, or while the player's claim is held.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageDispatcher
{
	static MessageDispatcher _instance;

	Queue<MessageBase> queue = new Queue<MessageBase>();
	Dictionary<string, Action<MessageBase>> listeners = new Dictionary<string, Action<MessageBase>>();
	bool paused;
	int moves;
	Func<bool> claimLaid;

	public static MessageDispatcher Instance()
	{
		if (_instance == null) {
			_instance = new MessageDispatcher();
		}
		return _instance;
	}

	public void RegistEventListener(string messageName, Action<MessageBase> listener)
	{
		// There is one listener per name; registering again replaces the previous one.
		listeners[messageName] = listener;
	}

	public void pushMessage(MessageBase mb)
	{
		queue.Enqueue(mb);
	}

	public void OnTick()
	{
		// Hands out at most one message per tick, and only when no gate holds.
		if (paused || moves > 0 || queue.Count == 0 || (claimLaid != null && !claimLaid())) {
			return;
		}
		// The held claim is released before the listener runs, so the listener may set a new hold.
		claimLaid = null;
		MessageBase mb = queue.Dequeue();
		Action<MessageBase> listener;
		if (listeners.TryGetValue(mb._messageName, out listener)) {
			listener(mb);
		} else {
			// A message without a listener is dropped, not requeued.
			Debug.LogWarning("MessageDispatcher: no listener for " + mb._messageName);
		}
	}

	public void pauseMsg()
	{
		paused = true;
	}

	// a move that ends with continueMsg starts (TableView: a message's or the player's answer's); two moves at once
	// (the player's peng while the robot's discard still moves) hold the messages until both have ended
	public void startMove()
	{
		moves++;
	}

	// the player's claim (chi, peng, kong) holds the messages until it is laid, whatever other move ends meanwhile
	public void holdClaim(Func<bool> laid)
	{
		claimLaid = laid;
	}

	public void continueMsg()
	{
		paused = false;
		// Surplus continueMsg calls stop at zero, so an extra call cannot release a later move
		// early.
		if (moves > 0) {
			moves--;
		}
	}

	public void Clear()
	{
		// Also drops the pause, pending moves and held claim, so nothing left from the cleared
		// queue keeps blocking.
		queue.Clear();
		paused = false;
		moves = 0;
		claimLaid = null;
	}

	public void printMessageList()
	{
		Debug.Log("MessageDispatcher: " + queue.Count + " pending" + (paused ? ", paused" : ""));
		foreach (MessageBase mb in queue) {
			Debug.Log("  " + mb._messageName + " " + mb._messageValue);
		}
	}
}
