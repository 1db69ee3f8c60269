/// <summary>
/// Reports whether an account exists and whether it is the same one.
/// </summary>
public class FbAccountResponse
{
	public bool accountExists;
	public bool sameAccount;
}
