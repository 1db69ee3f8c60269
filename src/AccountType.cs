/// <summary>
/// How the player signs in; stored as an int in PlayerPrefs, where nothing stored reads as NONE.
/// </summary>
public enum AccountType
{
    NONE = 0,
    DEVICE,
    FACEBOOK
}
