using System;

/// <summary>
/// An error for the player, with a title and a message (the message is the exception's Message).
/// </summary>
public class GameError : Exception
{
	public string title;

	public GameError(string title, string message) : base(message)
	{
		this.title = title;
	}
}
