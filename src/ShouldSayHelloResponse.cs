/// <summary>
/// Holds one flag telling whether a hello should be shown.
/// </summary>
public class ShouldSayHelloResponse
{
	public bool shouldSayHello;
}
