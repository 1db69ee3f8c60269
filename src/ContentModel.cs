/*
 * Holds the loaded pet catalogue, shared upgrade items and fake friends, and answers lookups over
 * them. Animal lookups fall back to the entry whose id is "CAT" when no id matches. The sequence
 * methods sort the animals list in place by animal_order before reading it, so any holder of that
 * list sees the new order. getNextPetID takes that ordered list of names, removes the ids returned
 * by getMyPets, and returns the first name left.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class ContentModel {

    public List<animalModel> animals;
    public List<share_itemModel> global_upgrades;
    public List<fakefriend> fakefriend;
    private List<string> _animalsNames;
    /// <summary>
    /// Built on first read and cached; the cache is never rebuilt, so animals added later are
    /// missing from it.
    /// </summary>
    public List<string> animalsNames{
		get{
			if (_animalsNames == null){
				_animalsNames = new List<string>();
				for (int i = 0 ; i < animals.Count;i++){
					_animalsNames.Add(animals[i].animal_id);
				}
			}
			return _animalsNames;
		}
	}

    public share_itemModel GetSharedItem(int id)
    {
        return global_upgrades.Find(x => x.unique_id == id);
    }

    public animalModel getAnimal(string id){
		// Matching ignores case, so "dog" finds "DOG"; with no match the "CAT" entry is returned
		// instead, or null if that is missing too.
		animalModel result = animals.Find(x => x.animal_id.ToUpper() == id.ToUpper());
		return result!= null?result:animals.Find(x => x.animal_id.ToUpper() == "CAT");
	}

    public int getPriceOfUpgrade(string pet, UpgradeShop.PetUpgrades pathOfUpgrade, int level){
		return getAnimal(pet).getUpgradeCostByLvlAndType(pathOfUpgrade, level);
	}

	public int getCurrentAnimalSequenceNumber(string id){
		return getAnimal(id).animal_order;
	}
	public string getNextPetID(string currentPet){
		// ConvertAll gives a new list, so the removals below leave animals untouched. Example:
		// order [cat, dog, fox] with [cat] owned gives "dog"; with all three owned the result is
		// an empty string.
		List<string> animalNames = getAnimalNameSequence ();
		
		string[] myAnimals = _.player.playerData.getMyPets();
		for (int i = 0; i < myAnimals.Length; i++) {
			animalNames.Remove(myAnimals[i]);
		}

        if (animalNames.Count == 0)
        {
            return string.Empty;
        }
		return animalNames[0];
	}

	public List<animalModel> getAnimalSequence(){
		animals.Sort((first,second)=>first.animal_order.CompareTo(second.animal_order));
		return animals;
	}
	public List<string> getAnimalNameSequence(){
		animals.Sort((first,second)=>first.animal_order.CompareTo(second.animal_order));
		return animals.ConvertAll(animal=>animal.animal_id);
	}

	/// <summary>
	/// An out-of-range index, negative ones included, returns the first animal by order.
	/// </summary>
	public string getAnimalIdInSequence(int indexNumber){
		animals.Sort((first,second)=>first.animal_order.CompareTo(second.animal_order));
		if (indexNumber >= 0 && indexNumber < animals.Count){
			return animals[indexNumber].animal_id;
		} else {
			return animals[0].animal_id;
		}
	}

    public fakefriend getRandomFakePet()
    {
        // With no fake friends configured, a new one built at level 1 is returned.
        if (this.fakefriend == null || this.fakefriend.Count == 0)
        {
            return new fakefriend(1);
        } else
        {
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Count-1 can be picked.
            return fakefriend[UnityEngine.Random.Range(0, fakefriend.Count)];
        }
    }
}
