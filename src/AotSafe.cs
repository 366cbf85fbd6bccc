/*
 * Declares an empty class whose constructor does nothing and which holds no state.
 */
using UnityEngine;

public class AotSafe
{
	public AotSafe ()
	{
	}
}
