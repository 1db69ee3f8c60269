/*
 * Lists pets entered in contests, each with a contest id and time left, with helpers for reading
 * names, the smallest time left and a pet's entry.
 */
using System.Collections.Generic;

public class PetsInBCResponse
{
	public List<Contestant> pets;

	public class Contestant
	{
		public string pet;
		public int contestId;
		public int timeLeft;

		public Contestant (string pet, int contestId, int timeLeft)
		{
			this.pet = pet;
			this.contestId = contestId;
			this.timeLeft = timeLeft;
		}

		public Contestant()
		{
		}
	}

	public List<string> GetPetsNames()
	{
		var retVal = new List<string>();
		foreach(var contestant in pets)
		{
			retVal.Add(contestant.pet);
		}
		return retVal;
	}

	/// <summary>
	/// Returns int.MaxValue when pets is empty; times 30, 12 and 50 give 12.
	/// </summary>
	public int GetLowestTime()
	{
		var retVal = int.MaxValue;
		foreach(var contestant in pets)
		{
			if(contestant.timeLeft < retVal)
				retVal = contestant.timeLeft;
		}
		return retVal;
	}
	/// <summary>
	/// Returns the first entry whose pet equals name exactly, or null if none match.
	/// </summary>
	public Contestant GetContest(string name)
	{
		foreach(var contestant in pets)
		{
			if(contestant.pet == name)
				return contestant;
		}
		return null;
	}
}
