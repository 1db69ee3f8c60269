/// <summary>
/// What one item level gives.
/// </summary>
public class ItemLeveling
{
	public int glamour;
}
