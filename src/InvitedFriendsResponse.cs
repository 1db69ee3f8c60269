/*
 * A list of friend strings plus an information message.
 */
using System.Collections.Generic;

public class InvitedFriendsResponse
{
	public List<string> friends;
	public string information;
}
