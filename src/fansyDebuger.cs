/*
 * Debug click handler: each click toggles a highlight on the first three tiles of the local seat's
 * hand. OnClick calls only testHighLight; the other private helpers stage a reconnect, a gang from
 * the last discard, a game end, message dispatch and a doubling.
 */
using UnityEngine;
using System.Collections;


public class fansyDebuger : MonoBehaviour {
	
	private bool lighton = false;

	private void OnClick () {
		testHighLight();
	}
	
	private void testHighLight(){
		GameModel gm = (GameModel)Singleton.getInstance("GameModel");
		ArrayList test = gm.getHands(GameModel.SELF_SEAT);
		// Needs at least three tiles in the hand; entries 0 to 2 are cast to GameObject.
		for ( int i = 0; i < 3; ++i ) {
			if ( lighton ) {
				Global.highLightClose( (GameObject) test[i] );
			}
			else {
				Global.highLightAround( (GameObject) test[i] );
			}
		}
		// Flipped after the loop so all three tiles switch together on each click.
		lighton = !lighton;
	}
	
	private void reconTest() {
		Messenger.Broadcast<CameraState>( "move_camera_1", CameraState.WatchReconn );
		Messenger.Broadcast<ReConnData,ReConnData>( "reset_table_state_2", new ReConnData(), new ReConnData() );
	}
	
	private void makeGroupTest()
	{
		GameModel gm = (GameModel)Singleton.getInstance("GameModel");
		if(gm.m_lastDiscardTile)
		{
			int now_tileFace = gm.m_lastDiscardTile.GetComponent<TileObj>().tileFace;
			
			GameObject enemyObj = GameObject.Find("enemyPlayer");
			ArrayList grasp = new ArrayList();
			// Three copies of the last discarded face form the gang group for enemyPlayer.
			grasp.Add(now_tileFace);
			grasp.Add(now_tileFace);
			grasp.Add(now_tileFace);
			enemyObj.GetComponent<PlayerInfo>().makeGroup4("gang", grasp);
		}
	}
	private void backGame()
	{
		
		
		Debug.Log("End Game");
		GameModel gm = (GameModel)Singleton.getInstance("GameModel");
		gm.clearData();
		Messenger.Broadcast("clean_table_view");
		Messenger.Broadcast<CameraState>("move_camera_1", CameraState.WatchUI);
	}
	
	private void ConMessage()
	{
		MessageDispatcher.Instance().printMessageList();
		MessageDispatcher.Instance().continueMsg();
	}
	private void doubleTest()
	{
		Messenger.Broadcast<int,int>("double_game_2", 0, 999);
	}
}
