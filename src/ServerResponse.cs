/// <summary>
/// Base of the server replies that carry a result object.
/// </summary>
public class ServerResponse
{
}
