using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The endpoints during the first-play tutorial. The tutorial plays on the local player data: the
/// calls that read or change it are answered here, from TutorialRespones and the tutorial step,
/// and reach their callback on the next frame, as a server reply would. FinishTutorial, reports
/// and any call with no tutorial answer go to the server (the base class).
/// </summary>
public class TutorialFakeServer : ServerActions
{
	static PlayerData Local {
		get { return _.player.playerData; }
	}

	/// <summary>
	/// Callers may set state after the call returns (MiniGameWindow clears isPlayerDataAcknowledged,
	/// the shop takes the price), so the answer comes one frame later.
	/// </summary>
	static void Reply<T>(Action<T> callback, T response)
	{
		if (callback != null) {
			_.instance.StartCoroutine(NextFrame(() => callback(response)));
		}
	}

	static IEnumerator NextFrame(Action action)
	{
		yield return null;
		action();
	}

	/// <summary>
	/// The local data as the server would send it back: a separate object, so the callers'
	/// UpdatePlayerData sees the old and the new values.
	/// </summary>
	static PlayerData Copy(PlayerData data)
	{
		return Service.Deserialize<PlayerData>(ToWire(data));
	}

	/// <summary> Public fields, lists and dictionaries in the form MiniJSON reads them. </summary>
	static object ToWire(object o)
	{
		if (o == null || o is string || o is bool) return o;
		if (o is IDictionary) {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (DictionaryEntry e in (IDictionary)o) dict[e.Key.ToString()] = ToWire(e.Value);
			return dict;
		}
		if (o is IList) {
			List<object> list = new List<object>();
			foreach (object e in (IList)o) list.Add(ToWire(e));
			return list;
		}
		if (o is float || o is double || o is decimal) return Convert.ToDouble(o);
		if (o.GetType().IsPrimitive) return Convert.ToInt64(o);
		Dictionary<string, object> fields = new Dictionary<string, object>();
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			fields[f.Name] = ToWire(f.GetValue(o));
		}
		return fields;
	}

	// Player data reads: the tutorial's own state as it stands when the answer comes, so that the
	// scripted answers built in between are not undone.

	public override void GetPlayerData(Action<PlayerData> callback)
	{
		_.instance.StartCoroutine(NextFrame(() => callback(Copy(Local))));
	}

	public override void GetTimedGift(Action<PlayerData> callback)
	{
		_.instance.StartCoroutine(NextFrame(() => callback(Copy(Local))));
	}

	// Scripted answers, built on the next frame for the step of the call. TutorialRespones
	// changes the local data in place and hands it back.

	static void Scripted<T>(Action<T> callback) where T : ServerResponse
	{
		MiniGameTutorial.TutorialEnum step = _.tutorialStep;
		_.instance.StartCoroutine(NextFrame(() => {
			T res = (T)TutorialRespones.GetTutorialResponse(step);
			if (callback != null) callback(res);
		}));
	}

	public override void SpinWheel(Action<SpinResponse> callback, Action<string, string> onError)
	{
		if (_.tutorialStep.ToString().StartsWith("StartSpin")) Scripted(callback);
		else base.SpinWheel(callback, onError);
	}

	public override void PetThePet(Action<PeThePetReposnse> callback, string how)
	{
		if (_.tutorialStep == MiniGameTutorial.TutorialEnum.PettingStarted) Scripted(callback);
		else base.PetThePet(callback, how);
	}

	/// <summary>
	/// The shop takes the price off the local coins right after this call, so when the answer is
	/// built it counts the item's cost from the coins at the call, as the server would.
	/// </summary>
	public override void BuyItemUpgrade(string part, int level, int price, Action<SharedItemReponse> callback)
	{
		if (_.tutorialStep != MiniGameTutorial.TutorialEnum.ShopOpened) {
			base.BuyItemUpgrade(part, level, price, callback);
			return;
		}
		float coins = Local.SoftCurrency;
		MiniGameTutorial.TutorialEnum step = _.tutorialStep;
		_.instance.StartCoroutine(NextFrame(() => {
			float before = Local.SoftCurrency;
			SharedItemReponse res = (SharedItemReponse)TutorialRespones.GetTutorialResponse(step);
			res.playerData.SoftCurrency = coins - (before - res.playerData.SoftCurrency);
			if (callback != null) callback(res);
		}));
	}

	public override void GetPartyFriends(Action<PartyFriendsResponse> callback)
	{
		if (_.tutorialStep == MiniGameTutorial.TutorialEnum.PartyPopup) Scripted(callback);
		else base.GetPartyFriends(callback);
	}

	public override void GetPartyFriendsFacebook(string accessToken, Action<PartyFriendsResponse> callback)
	{
		if (_.tutorialStep == MiniGameTutorial.TutorialEnum.PartyPopup) Scripted(callback);
		else base.GetPartyFriendsFacebook(accessToken, callback);
	}

	// Local effects of the tutorial's party, gift, contest and closet.

	/// <summary>
	/// The party with the tutorial's party animal pays its cash reward into the local data: the party
	/// window drops the reply, and the mini-game window it reopens reads the player data anew.
	/// </summary>
	public override void PartyHard(int friendId, int score, Action<PlayerData> callback)
	{
		Reply(callback, Copy(TutorialRespones.ApplyChangesToPlayerData(Local, "party")));
	}

	/// <summary> Grants the gift the gift shop put in the timed gift (the tutorial's gift). </summary>
	public override void GrantTimedGift(Action<PlayerData> callback)
	{
		PlayerData pd = Copy(Local);
		PlayerData.Gift gift = pd.timedGift.gift;
		if (pd.timedGift.hasGift && gift != null) {
			pd.SoftCurrency += gift.sc;
			pd.meters["energy"].value += gift.energy;
			if (gift.sharedItems != null) {
				if (pd.sharedItems == null) pd.sharedItems = new Dictionary<string, int>();
				foreach (KeyValuePair<string, int> card in gift.sharedItems) {
					Utilities.addValueToDict(pd.sharedItems, card.Key, card.Value);
				}
			}
			pd.timedGift.hasGift = false;
		}
		Reply(callback, pd);
	}

	/// <summary> Judging pays the reward the contest window shows. </summary>
	public override void JudgeBeautyContest(List<int> scores, Action<PlayerData> callback)
	{
		PlayerData pd = Copy(Local);
		pd.SoftCurrency += _.gameModel.prices.getBcReward(_.player.Level);
		Reply(callback, pd);
	}

	/// <summary> Also answers the int form, which the base class turns into this one. </summary>
	public override void SaveClothes(string pet, ClothesModel clothes, Action<PlayerData> callback)
	{
		PlayerData pd = Copy(Local);
		if (pd.clothes == null) pd.clothes = new Dictionary<string, ClothesModel>();
		pd.clothes[pet] = clothes.Clone();
		Reply(callback, pd);
	}
}
