// An online match the player takes part in.
using UnityEngine;

namespace DALROVAN.Game
{
	public class Match
	{
		public void readyPlay()
		{
			Debug.Log("online play not available yet");
		}

		public void quitPlay()
		{
			Debug.Log("online play not available yet");
		}
	}
}
