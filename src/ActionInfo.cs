// What an action button (or a made-up action object) asks for: the action, the tile it is about and its tile groups.
using System.Collections;
using UnityEngine;

public class ActionInfo : MonoBehaviour
{
	public string actionType;
	public GameObject thrownTile;
	public ArrayList extInfo;
}
