/// <summary>
/// What a reward in the reward popup grants.
/// </summary>
public enum RewardType
{
    SC,
    Energy,
    ShareItem,
    PartyScore
}
