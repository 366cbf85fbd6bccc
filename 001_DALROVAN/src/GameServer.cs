// The game's server side as the table sees it: offline it is LocalGame (the robot), online the game server (not available yet).
using UnityEngine;

public class GameServer
{
	static GameServer _instance;
	bool isOffLine = true;

	public static GameServer Instance()
	{
		if (_instance == null) {
			_instance = new GameServer();
		}
		return _instance;
	}

	public void startGame(bool isOffLine)
	{
		this.isOffLine = isOffLine;
		if (!isOffLine) {
			Debug.Log("online game server not available yet");
		}
	}

	public void initGame(bool isOffLine)
	{
		this.isOffLine = isOffLine;
		if (!isOffLine) {
			Debug.Log("online game server not available yet");
			return;
		}
		LocalGame.main.startGame();
	}

	// client -> server
	public void pushServerMessage(MessageBase mb)
	{
		if (!isOffLine) {
			Debug.Log("online game server not available yet");
			return;
		}
		LocalGame.main.onMsg(mb);
	}

	// server -> client
	public void pushMessage(MessageBase mb)
	{
		MessageDispatcher.Instance().pushMessage(mb);
	}

	public void tickUpdate()
	{
	}
}
