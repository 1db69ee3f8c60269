/*
 * Lists contest topics, each with id, model id and seconds left, plus seconds to the next.
 */
using System.Collections.Generic;

public class BeautyContestTopicsResponse
{
	public int secondsToNext;
	public List<Topic> topics;
	public class Reward
	{
		public string gift;
		public int quantity;
	}
	
	public class Topic
	{
		public int id;
		public int modelId;
		public int secondsLeft;
	}
}
