// The game table view; holds the player's own PlayerInfo object.
using UnityEngine;

public class TableView : MonoBehaviour
{
	public GameObject selfPlayer;
}
