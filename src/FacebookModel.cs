/*
 * Turns a raw JSON invitable-friends response into typed objects. The string constructor of
 * InvitableFriendResponse deserializes it with MiniJSON and passes each array entry, as a
 * dictionary, to InvitableFriend. InvitableFriend in turn builds Picture and Data from nested
 * dictionaries. Every lookup indexes and casts directly, so a missing key or a value of the wrong
 * type throws. The other constructors only assign parts that are already built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InvitableFriend {
	public InvitableFriend(string id, string name, Picture picture)
	{
		this.id = id;
		this.name = name;
		this.picture = picture;
	}
	/// <summary>
	/// obj must be a Dictionary&lt;string, object&gt; holding "id", "name" and "picture"; a missing
	/// key throws KeyNotFoundException and any other type throws InvalidCastException.
	/// </summary>
	public InvitableFriend(object obj)
	{
		Dictionary<string, object> responseData = (Dictionary<string, object>)obj;
			
		id = responseData["id"].ToString();
		name = responseData["name"].ToString();
		picture = new Picture(responseData["picture"]);
	}



	public string id { get; set; }
	public string name { get; set; }
	public Picture picture { get; set; }
	[Serializable]
	public class Picture{
		public Picture(object obj)
		{
			Dictionary<string, object> responseData = (Dictionary<string, object>)obj;
			data = new Data(responseData["data"]);
		}
		public Data data { get; set; }
	}

	[Serializable]
	public class Data{
		public Data(object obj)
		{
			Dictionary<string, object> responseData = (Dictionary<string, object>)obj;
			// Boolean.Parse ignores case, so "True" or "false" text converts either way.
			is_silhouette = Boolean.Parse(responseData["is_silhouette"].ToString());
			url = responseData["url"].ToString();
		}
		public bool is_silhouette { get; set; }
		public string url { get; set; }
	}
}

public class InvitableFriendResponse {
	public InvitableFriendResponse(List<InvitableFriend> data, Paging paging)
	{
		this.data = data;
		this.paging = paging;
	}

	public InvitableFriendResponse(string rawData)
	{
		Dictionary<string, object> response = (Dictionary<string, object>)MiniJSON.Json.Deserialize(rawData);
		List<object> friendObjects = (List<object>)response["data"];
		//convert all members from the array to InvitibleFriend objects
		data = friendObjects.ConvertAll<InvitableFriend>((obj => {
			return new InvitableFriend(obj);
		}));

		// Paging stays null when the response has none.
		if (response.ContainsKey("paging"))
		{
			// The paging object must hold "cursors" with both "before" and "after", or this line
			// throws.
			Dictionary<string, object> cursors = (Dictionary<string, object>)((Dictionary<string, object>)response["paging"])["cursors"];
			paging = new Paging(new Cursors(cursors["before"].ToString(), cursors["after"].ToString()));
		}
	}

	public List<InvitableFriend> data { get; set; }
	public Paging paging { get; set; }
	[Serializable]
	public class Cursors{
		public Cursors(string before, string after)
		{
			this.before = before;
			this.after = after;
		}
		public string before { get; set; }
		public string after { get; set; }
	}
	[Serializable]
	public class Paging{
		public Paging(Cursors cursors)
		{
			this.cursors = cursors;
		}
		public Cursors cursors { get; set; }

	}
}
