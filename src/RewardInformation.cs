/// <summary>
/// One reward in the reward popup. The amount is coins or energy, the item id for a share item,
/// or the coins earned for a party score; score is the party's score and 0 for the others.
/// </summary>
public class RewardInformation
{
    public int amount;
    public RewardType type;
    public int score;

    public RewardInformation(int amount, RewardType type, int score = 0)
    {
        this.amount = amount;
        this.type = type;
        this.score = score;
    }
}
