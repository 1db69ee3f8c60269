/*
 * Account-unlink result holding an auth id and an error string.
 */
using UnityEngine;


public class DisconnectAccountResponse
{
	public string authId;
	public string error;
}
