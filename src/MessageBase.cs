// A game message between LocalGame/the server side and the table: a name ("Game.Message.*") and a value (JSON text or an object).
public class MessageBase
{
	/// <summary>
	/// MessageDispatcher finds the listener by this exact name.
	/// </summary>
	public string _messageName;
	public object _messageValue;
}
