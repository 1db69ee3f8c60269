/*
 * Describes beauty contests loaded as data: prize ranges, per-contest prizes, a tutorial entry and
 * clothing requirements. A contest is found by its modelId, and its Requirements are checked
 * against a dictionary of counts keyed by rarity or badge name. That dictionary comes from
 * elsewhere, such as ClothesModel.getClothesStats. Requirements names each Blocker whose required
 * quantity the counts do not reach.
 */
using System;
using System.Collections.Generic;

public class BeautyContestModel
{
	public PrizesRange prizes_range;
	public List<Contest> contest_content;

	public BeautyContestModel ()
	{
	}

	/// <summary>
	/// Matches on modelId, not on id, and returns the first match in list order. Returns null when
	/// nothing matches.
	/// </summary>
	public Contest GetContestByModelId(int id){
		foreach (var contest in this.contest_content) {
			if (contest.modelId == id) {
				return contest;
			}
		}
		return null;
	}

	/// <summary>
	/// The contestId argument is compared with modelId. Null means no contest or no requirements
	/// were found, while an empty list means every blocker is met.
	/// </summary>
	public List<String> WhichRequiermentsAreNotMeet(int contestId, Dictionary<string, int> clothesStats){
		Contest currentContest = this.GetContestByModelId (contestId);
		if (currentContest != null) {
			if (currentContest.requirements != null) {
				return currentContest.requirements.WhichRequiermentsAreNotMeet (clothesStats);
			}
		}
		return null;
	}

	/// <summary>
	/// The tutorial contest is recognised only by its duration string being "tutorial". This
	/// returns the first such entry, or null.
	/// </summary>
	public BeautyContestModel.Contest GetTutorialContest(){
		foreach (var curr in this.contest_content) {
			if (curr.duration == "tutorial") {
				return curr;
			}
		}
		return null;
	}

	public class PrizeRange
	{
		public int min;
		public int max;
		public PrizeRange ()
		{
		}
	}

	public class PrizesRange
	{
		public PrizeRange best_prize;
		public PrizeRange second_prize;
		public PrizeRange third_prize;

		public PrizesRange ()
		{
		}
	}

	public class Prize
	{
		public string gift;
		public int quantity;

		public Prize ()
		{
		}
	}

	public class Contest
	{
		public int id;
		public int modelId;

		public string topic;
		public string icon;
		public string theme;
		public Prize mainprize;
		public Prize secondprize;
		public Prize thirdprize;
		public int participation_reward;
		public Requirements requirements;
		public string duration;

		public Contest ()
		{
			
		}

		/// <summary>
		/// Callers get an empty Requirements with zero blockers instead of null. The empty object
		/// is not stored back on the contest.
		/// </summary>
		public Requirements getRequirements ()
		{
			if (this.requirements == null) {
				return new Requirements ();
			}
			return this.requirements;
		}
 
	}

	public class Requirements
	{
		public List<Blocker> badges;
		public List<Blocker> rarities;

		public Requirements ()
		{
			badges = new List<Blocker> ();
			rarities = new List<Blocker> ();
		}

		/// <summary>
		/// Counts blockers, not distinct names, so a name listed in both lists counts twice.
		/// </summary>
		public int getReqCount ()
		{
			return this.badges.Count + this.rarities.Count;
		}

		override public String ToString ()
		{
			return String.Format ("[Requirements]");
		}

		public bool CanPlayerGoToThisConstest (Player player)
		{
			return player.CheckBCReqForWholeCollection (this);
		}

		public List<Blocker> getAllBlokers ()
		{
			List<Blocker> result = new List<Blocker> ();
			result.AddRange (this.badges);
			result.AddRange (this.rarities);
			return result;
		}

		public List<String> WhichRequiermentsAreNotMeet(Dictionary<string, int> clothesStats){
			List<String> result = new List<string>();
			// Badges are checked before rarities, so unmet badge names come first in the result.
			this.CheckBlockersList (this.badges, result, clothesStats);
			this.CheckBlockersList (this.rarities, result, clothesStats);
			return result;
		}

		/// <summary>
		/// With no stats at all, every blocker is reported as unmet.
		/// </summary>
		private void CheckBlockersList(List<Blocker> blockers, List<String> results, Dictionary<string, int> clothesStats){
			if (clothesStats == null) {
				AddAll (blockers, results);
				return;
			}
			foreach (Blocker blocker in blockers) {
				// A name missing from the dictionary leaves curr at 0. For example, a blocker
				// needing 2 "rare" items against stats {"rare": 1} adds "rare".
				int curr = 0;
				clothesStats.TryGetValue (blocker.name, out curr);
				if(curr < blocker.quantity){
					results.Add (blocker.name);
				}
			}

		}
		private void AddAll(List<Blocker> blockers, List<String> results){
			foreach (Blocker blocker in blockers) {
				results.Add (blocker.name);
			}
		}
			
	}

	public class Blocker
	{
		public String name;
		public int quantity;

		public Blocker ()
		{
		}

		override public String ToString ()
		{
			return String.Format ("[Blocker] Name: {0} | Q: {1}", name, quantity);
		}
	}
}
