/*
 * Models a profile: likes, name, and counters and rank kept as strings, plus ranking history,
 * player data, and creation entries each with a timestamp, photo URL, total score, likers and
 * comments.
 */
using System.Collections.Generic;

public class ProfileInformationResponse
{
	public List<string> profileLikes;
	public string name;
	public string paws;
	public string fbId;
	public string friendsCount;
	public string bcCounter;
	public string playerRank;
	public List<string> rankingHistory;
	public List<CreationData> creationHistory;

	public PlayerData playerData;

	public class CreationData
	{
		public string id;
		public long timestamp;
		public string photoUrl;
		public int totalScore;
		public List<string> likers;
		public List<Comment> comments;
		
		/// <summary>
		/// Creates the list on first use, so a creation whose comments is null can still take one.
		/// </summary>
		public void AddComment (Comment commentToAdd)
		{
			if (comments == null)
			{
				comments = new List<Comment>();
			}

			comments.Add(commentToAdd);
		}
	}

	public class Comment
	{
		public string player;
		public string comment;
		public string timestamp;
		public string creationId;

		public Comment ()
		{
		}

		public Comment(string player, string comment, string timestamp)
		{
			this.player = player;
			this.comment = comment;
			this.timestamp = timestamp;
		}

		/// <summary>
		/// Shows, for each of the four fields, only whether it is null or empty, as True or False,
		/// for example "Player: False || Comment: True || ...".
		/// </summary>
		public string printNulls()
		{
			return string.Format("Player: {0} || Comment: {1} || Timestamp: {2} || CreationId: {3}", string.IsNullOrEmpty(player), string.IsNullOrEmpty(comment), string.IsNullOrEmpty(timestamp), string.IsNullOrEmpty(creationId));
		}
	}
}
