/// <summary>
/// Friend with a cash reward; the three-argument constructor stores stars as text.
/// </summary>
public class PartyFriend : Friend{
	public int cashReward;
	public PartyFriend() : base() {
		
	}
	public PartyFriend(string name, int id, int stars) {
		this.name = name;
		this.id = id;
		this.stars = stars.ToString();
	}
}
