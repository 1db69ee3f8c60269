/*
 * Wraps a single list of Friend entries.
 */
using System.Collections.Generic;

public class FriendsResponse
{
	public List<Friend> friends;
}
