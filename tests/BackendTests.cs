using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The game's client (ServerActions through Service: queue, HTTP, deserialization) against the server stand-in.</summary>
public class BackendTests
{
	[Fact]
	public void EachResponseTypeArrivesDeserialized()
	{
		using var game = new GameHost();
		game.PlayPastTutorial();
		var api = _.realEndpoints;
		var got = new Dictionary<string, object>();
		// Each label is distinct, so got.Count counts distinct replies; a label used twice would
		// overwrite its first result.
		Action<T> Keep<T>(string name) { return r => got[name] = r; }

		api.GetGameModel(Keep<GameModel>("GameModel"));
		api.GetPlayerData(Keep<PlayerData>("PlayerData"));
		api.CheckIfAbleToUnlockPet(Keep<bool>("bool"));
		api.GetInboxSize(Keep<int>("int"));
		api.RegisterPayment("google", "sc_pack_1", "990000", "USD", Keep<string>("string"));
		api.PetThePet(Keep<PeThePetReposnse>("PeThePetReposnse"), "play");
		api.SpinWheel(Keep<SpinResponse>("SpinResponse"), null);
		api.ShouldSayHello(Keep<ShouldSayHelloResponse>("ShouldSayHelloResponse"));
		api.BuyItemUpgrade("head", 1, 0, Keep<SharedItemReponse>("SharedItemReponse"));
		api.GetShopCards(Keep<PlayerData>("ShopCards"));
		api.GetPetsInBC(Keep<PetsInBCResponse>("PetsInBCResponse"));
		api.GetBeautyContestTopic(Keep<BeautyContestTopicsResponse>("BeautyContestTopicsResponse"));
		api.JoinBeautyContest(1, "cat", "", Keep<JoinBeautyContestResponse>("JoinBeautyContestResponse"));
		api.JoinTutorialContest("cat", "", Keep<TutorialContestResponse>("TutorialContestResponse"));
		api.GetFriends(Keep<FriendsResponse>("FriendsResponse"));
		api.GetPartyFriends(Keep<PartyFriendsResponse>("PartyFriendsResponse"));
		api.GetInvitedFriends(Keep<InvitedFriendsResponse>("InvitedFriendsResponse"));
		api.UpdateMultifriendselector(2, 2, new List<string> { "Ann", "Bob" }, Keep<InvitationMultiResponse>("InvitationMultiResponse"));
		api.GetProfileInformations(_.player.playerData.id, Keep<ProfileInformationResponse>("ProfileInformationResponse"));
		api.GetProfileLikes(_.player.playerData.id.ToString(), Keep<List<Liker>>("List<Liker>"));
		api.GetShopProducts(Keep<ShopProductsResponse>("ShopProductsResponse"));
		api.PaymentPoke(Keep<PaymentPokeResponse>("PaymentPokeResponse"));
		// && binds tighter than ||, so the wait ends once all twenty-two labels are in with no
		// exception so far, or as soon as any exception is recorded; the next assertion tells the
		// two apart.
		Assert.True(game.RunUntil(() => got.Count == 22 && game.Exceptions.Count == 0 || game.Exceptions.Count > 0));
		Assert.Empty(game.Exceptions);

		// The second round needs results of the first: the first friend's id and the first shop
		// card.
		var friends = (FriendsResponse)got["FriendsResponse"];
		api.GetFriend(friends.friends[0].id, Keep<FriendResponse>("FriendResponse"));
		api.BuyShopCard(((PlayerData)got["ShopCards"]).cards.Values.First().card, Keep<BuyShopCardResponse>("BuyShopCardResponse"));
		Assert.True(game.RunUntil(() => got.ContainsKey("BuyShopCardResponse")));
		Assert.Equal(1, ((BuyShopCardResponse)got["BuyShopCardResponse"]).cardsBought);
		Assert.Equal(friends.friends[0].id, ((FriendResponse)got["FriendResponse"]).playerData.id);
		// The coins the server holds after the card purchase must match the soft currency in the
		// reply.
		Assert.Equal(game.Server.Current.Coins, ((BuyShopCardResponse)got["BuyShopCardResponse"]).playerData.SoftCurrency);
		Assert.Empty(game.Exceptions);

		// An object as a Hashtable, a null number, and number texts on a device whose decimal separator is a comma.
		Assert.Equal(1L, Service.Deserialize<System.Collections.Hashtable>(MiniJSON.Json.Deserialize("{\"a\":1}"))["a"]);
		// A null input gives the type's default value, 0 for int.
		Assert.Equal(0, Service.Deserialize<int>(null));
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		try {
			// pl-PL writes decimals with a comma, so these pass only if Deserialize reads the
			// point regardless of the current culture; the finally restores the culture for code
			// that runs after.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
			Assert.Equal(0.99m, Service.Deserialize<decimal>("0.99"));
			Assert.Equal(1.5f, Service.Deserialize<float>("1.5"));
		} finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}
}
