/// <summary>
/// Friend entry with name, id, stars kept as text, a facebookId and a realFriend flag, which the
/// four-argument constructor leaves false.
/// </summary>
public class Friend{
	public string name;
	public int id;
	public string stars;
	public string facebookId;
	public bool realFriend;
	
	public Friend(){
		
	}
	public Friend(int id, string name, string stars, string facebookId){
		this.id = id;
		this.name = name;
		this.stars = stars;
		this.facebookId = facebookId;
	}
	
}
