/*
 * ServerResponse that carries a single list of PartyFriend entries.
 */
using System.Collections.Generic;

public class PartyFriendsResponse : ServerResponse {
	public List<PartyFriend> friends;
}
