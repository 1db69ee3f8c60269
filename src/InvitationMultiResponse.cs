/*
 * An information string, a total sent count, and invited and alredyInvited string lists.
 */
using System.Collections.Generic;

public class InvitationMultiResponse
{
	public string information;
	public int totalInvSend;
	public List<string> friendsInvited;
	public List<string> alredyInvited;
}
