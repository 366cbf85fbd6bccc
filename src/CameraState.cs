// Camera positions; the game starts in the lobby (WatchUI).
public enum CameraState
{
	WatchUI,
	WatchHands,
	WatchMyWin,
	WatchOtherWin,
	WatchReconn
}
