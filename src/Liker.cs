/// <summary>
/// Friend entry extended with a timestamp string for the like.
/// </summary>
public class Liker : Friend
{
	public string timestamp;
}
