/*
 * Holds a list of likes, each with pid, facebookId, paws, name and timestamp, all stored as
 * strings.
 */
using System.Collections.Generic;

public class LikesRespone
{
	public List<Like> likes;
	public class Like
	{
		public string pid;
		public string facebookId;
		public string paws;
		public string name;
		public string timestamp;
	}
}
