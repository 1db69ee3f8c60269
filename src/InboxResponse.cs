/*
 * Models an inbox: a list of message descriptions plus player data. Each message names a Sender
 * (id, name, stars, facebookId), a type, source and topic, an int timestamp, a Reward of sc, spins
 * and wc counts, gifts, vote, clothes and bonus scores, read state, rank, points, a photo URL, pet
 * levels and comments.
 */
using System.Collections.Generic;

public class InboxResponse
{
	public List<MessageDescription> inbox;
	public PlayerData player;
	
	public class MessageDescription
	{
		public int id;
		public string type;
		public Sender from;
		public int toId;
		public string source;
		public string topic;
		public int timestamp;
		public Reward reward;
		public List<PlayerData.Gift> gifts;
		public int voteScore;
		public int clothesScore;
		public int bonusScore;
		public bool read;
		public int rank;
		public int points;
		public string photoUrl;
		public int lostSc;
		public int sadnessLevel;
		public int hungerLevel;
		public List<ProfileInformationResponse.Comment> comments;
	}
	
	public class Sender
	{
		public int id;
		public string name;
		public int stars;
		public string facebookId;
	}
	
	public class Reward
	{
		public int sc;
		public int spins;
		public int wc;
	}
}
