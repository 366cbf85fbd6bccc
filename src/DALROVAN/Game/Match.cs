// An online match the player takes part in: the table's ready and quit go to the game server.
using DALROVAN.Network;
using mj;

namespace DALROVAN.Game
{
	public class Match
	{
		DeliverData deliver;

		public Match(DeliverData deliver)
		{
			this.deliver = deliver;
		}

		public void readyPlay()
		{
			deliver.sendRequest((int)GameMsgId.MSGID_REQ_PLAY_READY, null);
		}

		public void quitPlay()
		{
			deliver.sendRequest((int)GameMsgId.MSGID_REQ_QUIT_PLAY, null);
		}
	}
}
