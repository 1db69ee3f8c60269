/// <summary>
/// Data holder for game id, player id, client IP and definition.
/// </summary>
public class HeyzapDTO
{
	public string game_id;
	public int player_id;
	public string client_ip;
	public string definition;
}
