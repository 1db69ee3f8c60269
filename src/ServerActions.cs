/*
 * Wraps each backend call as a virtual method that funnels through the Send overloads into
 * _.service.Call, so a subclass can override any single call and answer it without the server. The
 * Send forms differ only in which handlers they hand on: the full form takes both error handlers,
 * the short form only a result callback, and the bare form nothing. The result is deserialized
 * only inside the success lambda, so calls nobody reads skip deserialization entirely.
 * GetLocaleAndBundles is the one call that goes through a separate service method rather than
 * Call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's backend client. Each method sends one JSON-RPC call named as the method, with the
/// non-callback arguments as params in order; the result is deserialized to the callback's type.
/// </summary>
public class ServerActions
{
	/// <summary>
	/// Queues the call on the service. A null callback is allowed; a null onError leaves the
	/// service's default, which throws a ServerError.
	/// </summary>
	protected void Send<T>(string method, Action<T> callback, Action<string, string> onError, Action onSrvError, params object[] args)
	{
		// Deserialization runs only when a callback exists, so a null callback also avoids the
		// cost of building T. Note that Call takes args before onSrvError, the reverse of Send's
		// own parameter order.
		_.service.Call(method, result => {
			if (callback != null) callback(Service.Deserialize<T>(result));
		}, onError, args, onSrvError);
	}

	/// <summary>
	/// Both error handlers go through as null, so every call using this form gets the service's
	/// default error handling.
	/// </summary>
	protected void Send<T>(string method, Action<T> callback, params object[] args)
	{
		Send<T>(method, callback, null, null, args);
	}

	/// <summary> A call whose result nobody reads. </summary>
	protected void Send(string method, params object[] args)
	{
		// T is object only to satisfy the generic form; with a null callback the result is never
		// deserialized.
		Send<object>(method, null, null, null, args);
	}

	/// <summary> ClothesModel as a JSON object. </summary>
	protected static Dictionary<string, object> ClothesToJson(ClothesModel c)
	{
		// The keys are the field names the server reads, so renaming one here changes the wire
		// format; ClothesModel(1,2,3,4,5,6) becomes
		// {"head":1,"body":2,"legs":3,"thingy":4,"island":5,"skin":6}.
		return new Dictionary<string, object> {
			{ "head", c.head }, { "body", c.body }, { "legs", c.legs },
			{ "thingy", c.thingy }, { "island", c.island }, { "skin", c.skin }
		};
	}

	// Start and login

	public virtual void GetLocaleAndBundles(string platform, Action<LocaleAndBundles> callback)
	{
		// Deserializes inside its own lambda and invokes the callback without a null check, so
		// this call needs a callback.
		_.service.GetLocaleAndBundles(platform, json => callback(Service.Deserialize<LocaleAndBundles>(json)));
	}

	/// <summary>
	/// These are fire-and-forget: the reply is dropped and failures reach only the service's
	/// default handler.
	/// </summary>
	public virtual void RegisterId(string deviceId) { Send("RegisterId", deviceId); }
	public virtual void RegisterInitStep(string step) { Send("RegisterInitStep", step); }

	public virtual void Login(string deviceId, string language, string deviceModel, string os, string platform, Action<LoginResponse> callback)
	{
		// The server receives these as positional params, so their order here is part of the
		// protocol.
		Send("Login", callback, deviceId, language, deviceModel, os, platform);
	}

	public virtual void FacebookLogin(string accessToken, string language, string deviceModel, string os, string platform, Action<LoginResponse> callback)
	{
		Send("FacebookLogin", callback, accessToken, language, deviceModel, os, platform);
	}

	public virtual void ConnectAccount(string accessToken, Action<ConnectAccountResponse> callback) { Send("ConnectAccount", callback, accessToken); }
	public virtual void DisconnectAccount(string deviceId, Action<DisconnectAccountResponse> callback) { Send("DisconnectAccount", callback, deviceId); }

	public virtual void GetGameModel(Action<GameModel> callback) { Send("GetGameModel", callback); }
	public virtual void LoadPlayer(Action<PlayerData> callback) { Send("LoadPlayer", callback); }
	/// <summary>
	/// The whole dictionary travels as one param, serialized as a JSON object.
	/// </summary>
	public virtual void TrackCampaign(Dictionary<string, string> urlParams) { Send("TrackCampaign", urlParams); }
	public virtual void SendAppLink(Dictionary<string, string> urlParams) { Send("SendAppLink", urlParams); }

	public virtual void SetPushNotificationId(string oneSignalPlayerId, string pushToken, Action callback)
	{
		// Adapts a parameterless callback: the lambda is never null, so the reply is still
		// deserialized as object and then ignored, while a null callback is checked inside.
		Send<object>("SetPushNotificationId", r => { if (callback != null) callback(); }, oneSignalPlayerId, pushToken);
	}

	public virtual void UpdatePushNotification() { Send("UpdatePushNotification"); }
	public virtual void UpdateActivityTime() { Send("UpdateActivityTime"); }

	// Player and pet

	public virtual void GetPlayerData(Action<PlayerData> callback) { Send("GetPlayerData", callback); }
	public virtual void ChoosePet(string playerName, string pet, Action<PlayerData> callback) { Send("ChoosePet", callback, playerName, pet); }
	public virtual void ChooseName(string name) { Send("ChooseName", name); }
	public virtual void UnlockPet(string pet, Action<PlayerData> callback) { Send("UnlockPet", callback, pet); }
	/// <summary>
	/// The reply is deserialized straight to a bool rather than to a response object.
	/// </summary>
	public virtual void CheckIfAbleToUnlockPet(Action<bool> callback) { Send("CheckIfAbleToUnlockPet", callback); }
	public virtual void PetThePet(Action<PeThePetReposnse> callback, string how) { Send("PetThePet", callback, how); }

	/// <summary> The error callback also runs on a connection error. </summary>
	public virtual void SpinWheel(Action<SpinResponse> callback, Action<string, string> onError)
	{
		// Left null when onError is null, so both handlers stay unset and the service default
		// applies.
		Action onSrvError = null;
		// A connection failure is reported through the same handler, with "SpinWheel" as the first
		// argument and "connection error" as the second.
		if (onError != null) onSrvError = () => onError("SpinWheel", "connection error");
		// Uses the full Send form, because the short form would drop both error handlers.
		Send("SpinWheel", callback, onError, onSrvError);
	}

	public virtual void SetPushSettingState(string kind, bool enable, Action<PlayerData> callback) { Send("SetPushSettingState", callback, kind, enable); }

	// Tutorials and stats

	public virtual void SendTutorialStep(int step, string stepName, string tutorialName, int version) { Send("SendTutorialStep", step, stepName, tutorialName, version); }
	public virtual void FinishTutorial(Action<PlayerData> callback) { Send("FinishTutorial", callback); }
	public virtual void ClaimFacebookReward(Action<PlayerData> callback) { Send("ClaimFacebookReward", callback); }
	public virtual void SendStat(string name) { Send("SendStat", name); }
	public virtual void ShouldSayHello(Action<ShouldSayHelloResponse> callback) { Send("ShouldSayHello", callback); }
	public virtual void SayHello(Action<PlayerData> callback) { Send("SayHello", callback); }
	public virtual void GetInboxSize(Action<int> callback) { Send("GetInboxSize", callback); }
	/// <summary>
	/// An int[] is not an object[], so it binds as a single param holding the whole array rather
	/// than spreading into several params.
	/// </summary>
	public virtual void ReadInbox(int[] messageIds, Action<InboxResponse> callback) { Send("ReadInbox", callback, messageIds); }

	// Clothes and items

	/// <summary> Params: pet, clothes object {head, body, legs, thingy, island, skin}. </summary>
	public virtual void SaveClothes(string pet, ClothesModel clothes, Action<PlayerData> callback)
	{
		// The model goes as one JSON object param after the pet name, built by ClothesToJson, not
		// as six separate numbers.
		Send("SaveClothes", callback, pet, ClothesToJson(clothes));
	}

	/// <summary> Same call as the ClothesModel form. </summary>
	public virtual void SaveClothes(string pet, int head, int body, int legs, int thingy, int island, int skin, Action<PlayerData> callback)
	{
		// Goes through the virtual ClothesModel overload, so a subclass overriding only that one
		// also handles this form.
		SaveClothes(pet, new ClothesModel(head, body, legs, thingy, island, skin), callback);
	}

	public virtual void SaveHistoricClothes(string pet, int head, int body, int legs, int thingy, int island, Action<PlayerData> callback)
	{
		// Unlike SaveClothes, the parts go as separate positional params, and there is no skin.
		Send("SaveHistoricClothes", callback, pet, head, body, legs, thingy, island);
	}

	public virtual void BuyItemUpgrade(string part, int level, int price, Action<SharedItemReponse> callback) { Send("BuyItemUpgrade", callback, part, level, price); }
	public virtual void RecoverDestroyedItems(int level, string itemType, Action<PlayerData> callback) { Send("RecoverDestroyedItems", callback, level, itemType); }
	public virtual void LevelUpItem(int sharedItemId, Action<PlayerData> callback) { Send("LevelUpItem", callback, sharedItemId); }
	public virtual void WashUpItem(int sharedItemId, Action<PlayerData> callback) { Send("WashUpItem", callback, sharedItemId); }
	/// <summary>
	/// The explicit object[] is needed because a string[] converts to object[] by array covariance;
	/// passed directly, it would become the args array itself and send each id as its own param.
	/// </summary>
	public virtual void UpdateNewShareItems(string[] itemIds) { Send("UpdateNewShareItems", new object[] { itemIds }); }

	// Gifts and cards

	public virtual void GetTimedGift(Action<PlayerData> callback) { Send("GetTimedGift", callback); }
	public virtual void GrantTimedGift(Action<PlayerData> callback) { Send("GrantTimedGift", callback); }
	public virtual void GrantScGift(Action<PlayerData> callback) { Send("GrantScGift", callback); }
	public virtual void GrantHcGift(Action<PlayerData> callback) { Send("GrantHcGift", callback); }
	public virtual void BuyScGift(Action<PlayerData> callback) { Send("BuyScGift", callback); }
	public virtual void GetShopCards(Action<PlayerData> callback) { Send("GetShopCards", callback); }
	public virtual void BuyShopCard(int cardId, Action<BuyShopCardResponse> callback) { Send("BuyShopCard", callback, cardId); }

	// Beauty contest

	public virtual void GetPetsInBC(Action<PetsInBCResponse> callback) { Send("GetPetsInBC", callback); }
	public virtual void GetBeautyContestTopic(Action<BeautyContestTopicsResponse> callback) { Send("GetBeautyContestTopic", callback); }

	public virtual void JoinBeautyContest(int contestId, string pet, string photoBase64, Action<JoinBeautyContestResponse> callback)
	{
		// The photo goes as a base64 string param, so large images make the request body large.
		Send("JoinBeautyContest", callback, contestId, pet, photoBase64);
	}

	public virtual void JoinTutorialContest(string pet, string photoBase64, Action<TutorialContestResponse> callback)
	{
		Send("JoinTutorialContest", callback, pet, photoBase64);
	}

	/// <summary>
	/// A List is not an object[], so the scores are sent as one JSON array param.
	/// </summary>
	public virtual void JudgeBeautyContest(List<int> scores, Action<PlayerData> callback) { Send("JudgeBeautyContest", callback, scores); }
	public virtual void InviteFriend(int playerId) { Send("InviteFriend", playerId); }

	// Friends, party and profiles

	public virtual void GetFriends(Action<FriendsResponse> callback) { Send("GetFriends", callback); }
	public virtual void GetFriend(int friendId, Action<FriendResponse> callback) { Send("GetFriend", callback, friendId); }
	/// <summary>
	/// Like ReadInbox, the id array is sent as one array param.
	/// </summary>
	public virtual void GetMultipleBasicInfo(int[] playerIds, Action<FriendsResponse> callback) { Send("GetMultipleBasicInfo", callback, playerIds); }
	public virtual void GetPartyFriends(Action<PartyFriendsResponse> callback) { Send("GetPartyFriends", callback); }
	public virtual void GetPartyFriendsFacebook(string accessToken, Action<PartyFriendsResponse> callback) { Send("GetPartyFriendsFacebook", callback, accessToken); }
	public virtual void PartyHard(int friendId, int score, Action<PlayerData> callback) { Send("PartyHard", callback, friendId, score); }
	public virtual void GetInvitedFriends(Action<InvitedFriendsResponse> callback) { Send("GetInvitedFriends", callback); }
	public virtual void InvitationSent(int count) { Send("InvitationSent", count); }

	public virtual void UpdateMultifriendselector(int total, int sent, List<string> invitedNames, Action<InvitationMultiResponse> callback)
	{
		Send("UpdateMultifriendselector", callback, total, sent, invitedNames);
	}

	public virtual void GetProfileInformations(int playerId, Action<ProfileInformationResponse> callback) { Send("GetProfileInformations", callback, playerId); }
	public virtual void SendUserProfileClicked(int playerId) { Send("SendUserProfileClicked", playerId); }
	public virtual void GetProfileLikes(string playerId, Action<List<Liker>> callback) { Send("GetProfileLikes", callback, playerId); }
	public virtual void LikeProfile(string playerId) { Send("LikeProfile", playerId); }
	public virtual void GetCreationLikes(string creationId, Action<List<Liker>> callback) { Send("GetCreationLikes", callback, creationId); }
	public virtual void LikeCreation(string creationId) { Send("LikeCreation", creationId); }
	public virtual void CommentCreation(string creationId, string comment) { Send("CommentCreation", creationId, comment); }

	// Payments

	public virtual void GetShopProducts(Action<ShopProductsResponse> callback) { Send("GetShopProducts", callback); }
	public virtual void BuyPackage(string productId, Action<PlayerData> callback) { Send("BuyPackage", callback, productId); }

	public virtual void ClaimGoogleReceipt(string purchaseJson, string signature, Action<BuyResponse> callback)
	{
		Send("ClaimGoogleReceipt", callback, purchaseJson, signature);
	}

	public virtual void ClaimAppleReceipt(string productId, string receipt, string currency, Action<BuyResponse> callback)
	{
		Send("ClaimAppleReceipt", callback, productId, receipt, currency);
	}

	public virtual void RegisterPayment(string provider, string productId, string priceMicros, string currency, Action<string> callback)
	{
		// The price goes as a string of micros, and the reply is deserialized to a plain string.
		Send("RegisterPayment", callback, provider, productId, priceMicros, currency);
	}

	/// <summary>
	/// The reason, code and opening method go positionally in that order; the reply is not read.
	/// </summary>
	public virtual void SentPaymentsError(string reason, string code, string openingMethod) { Send("SentPaymentsError", reason, code, openingMethod); }
	public virtual void PaymentPoke(Action<PaymentPokeResponse> callback) { Send("PaymentPoke", callback); }
}
