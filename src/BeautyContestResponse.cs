/*
 * Describes one contest: its id, model id, topic and a list of contestant pairs. Each contestant
 * holds a pet name and a clothes model taken through Clone(), and can be built from a fakefriend
 * or from explicit values.
 */
using System.Collections.Generic;

public class BeautyContestResponse
{
	public int contestId;
	public int modelId;
	public string topic;
	public List<ContestPair> pairs;
	public class ContestPet
	{
		public string pet;
		public ClothesModel clothes;
	}
	
	public class Contestant
	{
		public int id;
		public string name;
		public int stars;
		public ContestPet pet;
		public bool isFriend;
		
		public Contestant ()
		{
		}
		
		/// <summary>
		/// Entries built from a fakefriend get id -1 and isFriend false, and take their name, stars
		/// and pet from it.
		/// </summary>
		public Contestant (fakefriend fakePet)
		{
			id = -1;
			isFriend = false;
			name = fakePet.name;
			stars = fakePet.stars;
			pet = new ContestPet ()
			{
				pet = fakePet.pet, 
				clothes = fakePet.clothes.Clone()
			};
		}
		
		
		public Contestant (int id, bool isFriend, string name, int stars, string petName, ClothesModel clothes)
		{
			this.id = id;
			this.isFriend = isFriend;
			this.name = name;
			this.stars = stars;
			pet = new ContestPet ()
			{
				pet = petName, 
				clothes = clothes.Clone()
			};
		}
		
		
	}
	
	public class ContestPair
	{
		public Contestant pet1;
		public Contestant pet2;

		public ContestPair()
		{}
		public ContestPair (Contestant pet1, Contestant pet2)
		{
			this.pet1 = pet1;
			this.pet2 = pet2;
		}

	}	
}
