/// <summary>
/// Init data holding a url, a transaction id, a provider id and a payments url.
/// </summary>
public class InitData
{
	public string url;
	public string txid;
	public string providerId;
	public string paymentsUrl;
}
