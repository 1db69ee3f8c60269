/*
 * Holds one row of a ranking list shown in a dynamic scroll view. One constructor builds a real
 * row from a RankingPlayer. The other builds a placeholder flagged fake. setOnGameObject hands the
 * row to its RankingElement, and equals matches rows by id alone.
 */
using UnityEngine;

public class RankingData : DynamicScrollData {

    public int id;
    public string name;
    public int rankingNumber;
    public int score;
    public string facebookId;

    public bool isAFriend;
    public bool isItMe;
    public bool fake = false;
    public bool ballsVisible = true;

	public string pet;
    public ClothesModel clothes;

    public RankingData(RankingPlayer info, int rank, bool isAFriend = false, bool isItMe = false){
        // int.Parse throws if the id string isn't numeric.
        id = int.Parse(info.id);
        name = info.name;
        rankingNumber = rank;
        facebookId = info.facebookId;
        // Null or empty points become -1, e.g. "" gives -1 and "42" gives 42.
        if(!string.IsNullOrEmpty(info.points)){
            score = int.Parse(info.points) ;
        }else{
            score = -1;
        }
        this.isAFriend = isAFriend;
        this.isItMe = isItMe;
		pet = info.pet;
        clothes = info.clothes;
    }

    public RankingData(bool balls = true){
        this.ballsVisible = balls;
        fake = true;
    }

    public override void setOnGameObject(GameObject toSet){
        toSet.GetComponent<RankingElement>().Init(this);
    }

    public override bool equals(DynamicScrollData check){
		// The cast throws if check isn't a RankingData; fake rows all keep id 0, so they match
		// each other.
		return ((RankingData)check).id == this.id;
    }
}
