/// <summary>
/// Error payload pairing an integer code with a text message.
/// </summary>
public class Error
{
	public int code;
	public string text;
}
