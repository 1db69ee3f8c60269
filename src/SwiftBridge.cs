/// <summary>
/// Groups two parameterless static calls and a constructor, all with empty bodies.
/// </summary>
public class SwiftBridge
{
	public SwiftBridge ()
	{
	}

	public static void CallSwiftMethod(){
	}

	public static void CallStopMethod(){
	}
}
