/// <summary>
/// Login result: auth id, player data, new-account flag, game id, error.
/// </summary>
public class LoginResponse
{
	public string authId;
	public PlayerData player;
	public bool newAccount;
	public string gameId;
	public Error error;
}
