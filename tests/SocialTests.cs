/*
 * Plays the game's social screens end to end through GameHost. AddPlayer and AddPhoto seed friends
 * and photos into the players held by game.Server, under its Sync lock. Each fact then plays past
 * the tutorial, opens windows with Tap and WaitFor, and waits on frames with RunUntil. It checks
 * both what the windows show and the calls the client made, read back through Calls and Sent.
 * Seeding is done before the window that loads it is opened. OpenProfile, GoToParty and
 * OpenFriendsList chain the taps several facts share, and each fact ends by requiring that no game
 * exception was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>Parties and the rhythm game, profiles, photos, friends, invites, ranking and the inbox.</summary>
public class SocialTests
{
	/// <summary>The rows a list's scroll shows, top first.</summary>
	static List<T> Rows<T>(DynamicScroll scroll) where T : Component =>
		scroll.manager.managedItems.OrderByDescending(i => i.getLocalY()).Select(i => i.content.GetComponent<T>()).ToList();

	/// <summary>
	/// Items of the shops (ids 5 up) only: a profile's best items show the pets' own common ones (ids below 5) only
	/// while the closet is open (CardElement.SetCardTexture).
	/// </summary>
	static JsonObject ShopItems() => new JsonObject { ["24"] = 1 };

	/// <summary>Another player of the server (a friend), with a name and paws.</summary>
	static GameServer.Player AddPlayer(GameHost game, int id, string name, int paws)
	{
		// Each server edit in these helpers is made while holding game.Server.Sync, the same lock
		// the facts take when they change server data directly.
		lock (game.Server.Sync) {
			// Data starts as a deep clone of the server's NewPlayer template, so the name, paws
			// and items set below change this player only and not the template. Login, which also
			// keys the entry in Players, and AuthId are both built from the id, so two friends
			// need two ids.
			var p = new GameServer.Player { Id = id, Login = "device:friend" + id, AuthId = "auth" + id, Data = game.Server.NewPlayer.DeepClone().AsObject() };
			p.Data["id"] = id;
			p.Data["name"] = name;
			// "stars" is the paws count. Here 12 shows as "12" in the party selector and as
			// "[icon:paw] 12" in the profile header, and it orders the ranking, friends and likers
			// lists.
			p.Data["stars"] = paws;
			p.Data["tutorialFinished"] = true;
			// One card of shop item 24, so a friend's profile has a best item to show outside the
			// closet. The profile fact raises it to two cards and adds item 62.
			p.Data["sharedItems"] = ShopItems();
			game.Server.Players[p.Login] = p;
			return p;
		}
	}

	/// <summary>The wheel's party: the connect offer declined, the first friend picked; waits for the party window.</summary>
	static PartyWindow GoToParty(GameHost game)
	{
		// For a player not on Facebook the party opens with the connect offer, which must be
		// cancelled before the friend selector appears.
		new PartyStarter().StartParty();
		game.Tap(game.WaitFor<FbInviteFriendsPopup>(c => c.fbInviteFriendsPopup).cancelButton);
		// Row 0 is the only friend when the caller has added a single player, as the rhythm fact
		// does with Zoe.
		game.Tap(game.WaitFor<PlayerPartySelector>(c => c.playerPartySelector).playerToParty[0].sendForPartyButton);
		// Returns as soon as the window exists; the friend's arrival and the game's end are not
		// awaited, so callers wait on their own condition.
		return game.WaitFor<PartyWindow>(c => c.partyWindow);
	}

	/// <summary>How far along its lane (0..1) a bubble is, from where it is drawn on the lane's straight curve.</summary>
	static float Progress(GameObject lane, GameObject bubble)
	{
		var curve = lane.GetComponent<BezierCurve>();
		float start = curve.GetPointAt(0).y, end = curve.GetPointAt(1).y;
		// Only y is used: the bubble's local y is scaled by 1/0.2 into the curve's units and
		// placed between the curve's y at 0 and at 1. For a curve from y 0 to y 10, a bubble at
		// local y 1.16 gives 5.8, so 0.58, the first hit's target in the rhythm fact.
		return (bubble.transform.localPosition.y / 0.2f - start) / (end - start);
	}

	/// <summary>A player's photo on the server: a creation from a contest, liked by the given players, taken `age` seconds ago.</summary>
	static GameServer.Player.Creation AddPhoto(GameHost game, GameServer.Player owner, long age, params int[] likers)
	{
		lock (game.Server.Sync) {
			// Id counts the owner's creations, so Zoe's second photo is "100.2". Timestamp is now
			// minus age, so a larger age is an older photo: in the profile fact the unliked photo
			// aged 5000 comes before the liked one aged 100 among the new photos.
			var c = new GameServer.Player.Creation { Id = owner.Id + "." + (owner.Creations.Count + 1), Pet = owner.Pet, ContestId = 1, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - age };
			// Each liker is stored with the current UTC time as the moment of the like.
			foreach (var id in likers) c.Likers.Add((id, DateTime.UtcNow));
			owner.Creations.Add(c);
			return c;
		}
	}

	/// <summary>The player opens the ranking with the main screen's pet button and taps that player's row.</summary>
	static UserProfile OpenProfile(GameHost game, int playerId)
	{
		game.Tap(game.WaitFor<MiniGameWindow>(c => c.miniGameWindow).petButton);
		var ranking = game.WaitFor<RankingMenu>(c => c.rankingMenu);
		// managedItems?.Count > 0 is false while the list is still null, so this waits for the
		// ranking's first rows instead of throwing.
		Assert.True(game.RunUntil(() => ranking.masterScroll.manager.managedItems?.Count > 0));
		var items = ranking.masterScroll.manager.managedItems;
		// Evaluated anew on each check, so it sees the rows as they stand after each drag. Only
		// items active in the hierarchy count, so a hidden item still holding that id is never
		// tapped.
		Func<DynamicItem> row = () => items.FirstOrDefault(i => i.content.activeInHierarchy && ((RankingData)i.currentData).id == playerId);
		for (int n = 0; row() == null && n < 10; n++) { // the player drags the list up a row (a world unit is 100 of the list's), slowly, and holds before letting go
			// The drag starts on whichever item is first in managedItems, read afresh on each pass
			// because the items move.
			var at = items[0].transform.position;
			Chui.Touch.Begin(items[0].content, at);
			// Nine one-frame steps of 0.3 world units move the touch 2.7 units, 270 list units,
			// the same offset End is given.
			for (int y = 1; y <= 9; y++) { Chui.Touch.Move(null, at + new Vector3(0, y * .3f, 0)); game.Frames(1); }
			game.Frames(10);
			Chui.Touch.End(null, at + new Vector3(0, 2.7f, 0));
		}
		// If ten drags did not bring the row into view, row() is null here and reading content
		// throws, which fails the fact.
		game.Tap(row().content);
		var profile = game.WaitFor<UserProfile>(c => c.userProfile);
		// The header shows dashes until the profile's informations arrive.
		Assert.True(game.RunUntil(() => profile.profileHeader.playerName.text != "-"));
		game.Frames(1);
		return profile;
	}

	/// <summary>The friends tile of one's own profile opens the list; the player waits for its rows (a tap before the friends arrive would close the list under their reply).</summary>
	static FriendsList OpenFriendsList(GameHost game, UserProfile profile)
	{
		// Index 1 is the friends tile; the stats read pets, friends, rank, items, contests.
		game.Tap(profile.profileHeader.statsItemsInjectors[1].GetComponentInChildren<ProfilStatItem>());
		var list = game.WaitFor<FriendsList>(c => c.friendsList);
		Assert.True(game.RunUntil(() => list.masterScroll.manager.managedItems?.Count > 0));
		return list;
	}

	/// <summary>
	/// Collects the SinglePhotoElement components under the instance a section's Injector created.
	/// GetComponentsInChildren without an argument leaves out inactive objects, so only shown
	/// photos count, in hierarchy order.
	/// </summary>
	static List<SinglePhotoElement> Photos(GameObject section) =>
		section.GetComponent<Chui.Injector>().Instance.GetComponentsInChildren<SinglePhotoElement>().ToList();

	[Fact]
	public void PartyListsFriendsAfterTheConnectOfferAndGoesToThePickedFriendsParty()
	{
		using var game = new GameHost();
		AddPlayer(game, 100, "Zoe", 12);
		game.PlayPastTutorial();
		// The wheel's party action (GameWheel) starts the party.
		new PartyStarter().StartParty();
		var offer = game.WaitFor<FbInviteFriendsPopup>(c => c.fbInviteFriendsPopup);
		// Exactly one friends request goes out when the party starts, before any choice is made in
		// the offer.
		Assert.Single(game.Calls("GetPartyFriends"));
		Assert.Equal("10 5 500", string.Join(" ", offer.energyLabel.text, offer.startLabel.text, offer.coinLabel.text)); // what connecting gives
		game.Tap(offer.cancelButton);

		var selector = game.WaitFor<PlayerPartySelector>(c => c.playerPartySelector);
		// The players a party can fetch: the server's other player, not the model's pets.
		Assert.Equal(new[] { "Zoe" }, selector.playerToParty.Select(r => r.nameText.text));
		// Paws show here as a plain number, without the icon the profile header adds.
		Assert.Equal("12", selector.playerToParty[0].starsText.text);
		game.Tap(selector.playerToParty[0].sendForPartyButton);
		// 150 frames are the pet's five seconds, at 30 frames a second. They run while the fact
		// holds the server's Sync lock.
		lock (game.Server.Sync) game.Frames(150); // the friend's pet takes five seconds to come

		var party = game.WaitFor<PartyWindow>(c => c.partyWindow);
		Assert.True(game.RunUntil(() => party.partyFriend?.name == "Zoe"));
		// The chosen friend is fetched once, by id. Numbers are recorded by Calls as long, hence
		// 100L.
		Assert.Equal(new List<object> { 100L }, game.Calls("GetFriend").Single());
		// Picking a friend closes the selector.
		Assert.Null(game.Window(c => c.playerPartySelector));
		// The party music fades in as the pets start their dance, not before.
		var music = _.audioManager.musicManager.audioSource;
		var dancer = party.pet.transform.GetChild(0).GetComponent<Animator>();
		// Waits up to 600 frames for the pet's Animator to set its "Chicken" bool. The party clip
		// must not be playing yet at that point and must start within the next 30 frames.
		Assert.True(game.RunUntil(() => dancer.GetBool("Chicken"), 600));
		Assert.NotEqual("pet_party_new_v1", music.clip?.name);
		Assert.True(game.RunUntil(() => music.clip?.name == "pet_party_new_v1", 30));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void RhythmGameScoresHitsByTheirWindowsAndThePartyPaysWithTheScore()
	{
		using var game = new GameHost();
		AddPlayer(game, 100, "Zoe", 12);
		game.PlayPastTutorial();
		// Server coins before the party, to check the 30 the reward adds.
		double coins = game.Server.Current.Coins;
		var music = GoToParty(game).GetComponentInChildren<MusicMiniGame>();
		// The score bar's fill is read from its top anchor's relative value, so a miss can be seen
		// lowering it.
		Func<float> bar = () => music.scoreProgress.progressBar.topAnchor.relative;

		// The player taps each bubble as it passes: the first early (good), the second a little later (great), the rest
		// on the hit spot (perfect); once, a lane with no bubble near the spot (a miss).
		var hits = new List<string>();
		float sum = 0, barBeforeMiss = 0, barAfterMiss = 0;
		bool missed = false;
		Assert.True(game.RunUntil(() => {
			for (int i = 0; i < music.lanes.Count; i++)
				foreach (Transform t in music.lanes[i].transform) {
					if (!t.gameObject.activeSelf) continue;
					// The point along the lane where each tap happens: 0.58 for the first bubble,
					// 0.62 for the second and 0.68 for the rest. The Animator triggers must judge
					// these good, great and perfect.
					float target = hits.Count == 0 ? 0.58f : hits.Count == 1 ? 0.62f : 0.68f;
					// Bubbles short of the target are left for a later frame. Every bubble past it
					// in this pass is tapped, each against the target for the hit count at that
					// moment.
					if (Progress(music.lanes[i], t.gameObject) < target) continue;
					game.Tap(music.buttons[i]);
					// The lane model's last Animator trigger is the judgement the game gave the
					// tap.
					hits.Add(music.lanesModels[i].GetComponent<Animator>().triggerHistory.Last());
					// The expected score share of each hit, chosen by the count after this hit was
					// added. Count 1 is the first hit (good, 0.5), count 2 the second (great,
					// 0.75), and every later hit adds 1.
					sum += hits.Count == 1 ? 0.5f : hits.Count == 2 ? 0.75f : 1f;
				}
			if (hits.Count == 2 && !missed) {
				// After the second hit, and only once, the first of the four lanes with no active
				// bubble past halfway is tapped as the miss. First throws if every lane has such a
				// bubble.
				int empty = Enumerable.Range(0, 4).First(i => music.lanes[i].transform.Cast<Transform>().All(t => !t.gameObject.activeSelf || Progress(music.lanes[i], t.gameObject) < 0.5f));
				barBeforeMiss = bar();
				game.Tap(music.buttons[empty]);
				barAfterMiss = bar();
				// A miss takes 0.25 off the expected sum.
				sum -= 0.25f;
				missed = true;
			}
			// The loop runs until the client sends PartyHard, for at most 2400 frames.
			return game.Sent("PartyHard");
		}, 2400), "the party did not end; game exceptions: " + string.Join("\n", game.Exceptions));

		// Bubbles are counted by their "spawn" triggers over all lanes, and the number of hits
		// must equal that count.
		int bubbles = music.lanesModels.Sum(m => m.GetComponent<Animator>().triggerHistory.Count(x => x == "spawn"));
		Assert.Equal(bubbles, hits.Count);
		Assert.Equal(new[] { "hitGood", "hitGreat", "hitPerfect" }, hits.Take(3));
		Assert.All(hits.Skip(3), h => Assert.Equal("hitPerfect", h));
		Assert.True(barAfterMiss < barBeforeMiss);
		// Five hits in a row raise the combo a level, up to perfect.
		foreach (var combo in new[] { "good", "great", "perfect" })
			Assert.Contains("Upgrade", music.transform.Find(combo + "ComboTextPrefab(Clone)").GetComponent<Animator>().triggerHistory);

		// The score the client must send, traced with 20 bubbles: 0.5 + 0.75 + 18 × 1 − 0.25 = 19,
		// and 19 / 20 × 100 floors to 95. Clamp01 keeps the result within 0..100.
		int score = Mathf.FloorToInt(Mathf.Clamp01(sum / bubbles) * 100);
		// PartyHard carries the friend's id and the score.
		Assert.Equal(new List<object> { 100L, (long)score }, game.Calls("PartyHard").Single());
		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		Assert.Equal(score.ToString(), reward.scoreLabel.text);
		// The reward is 30 coins, and the server already holds them before the claim is tapped.
		Assert.Equal("30", reward.rewardRow.GetComponentInChildren<PetTextContent>(true).text);
		Assert.False(reward.shareButton.gameObject.activeSelf);
		Assert.Equal(coins + 30, game.Server.Current.Coins);
		game.Tap(reward.claimButton);
		// Claiming closes the party and returns to the mini game window.
		Assert.True(game.RunUntil(() => game.Window(c => c.partyWindow) == null && game.Window(c => c.miniGameWindow) != null));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void ProfileShowsHeaderPhotosItemsAndRankingAndTakesALike()
	{
		using var game = new GameHost();
		var zoe = AddPlayer(game, 100, "Zoe", 12);
		AddPlayer(game, 101, "Ben", 3);
		lock (game.Server.Sync) {
			// Ben's earlier like makes the header's like counter read 1 before the player adds a
			// second.
			zoe.ProfileLikers.Add((101, DateTime.UtcNow));
			// Two cards of item 24 and one of item 62, both shop items, give the two best-item
			// cards.
			zoe.Data["sharedItems"]["24"] = 2;
			zoe.Data["sharedItems"]["62"] = 1;
		}
		AddPhoto(game, zoe, 100, 101);
		AddPhoto(game, zoe, 5000);
		game.PlayPastTutorial();
		var profile = OpenProfile(game, 100);

		// Opening a profile sends one click report and one informations request, each with the id
		// as a number.
		Assert.Equal(new List<object> { 100L }, game.Calls("SendUserProfileClicked").Single());
		Assert.Equal(new List<object> { 100L }, game.Calls("GetProfileInformations").Single());
		var header = profile.profileHeader;
		Assert.Equal("Zoe", header.playerName.text);
		Assert.Equal("[icon:paw] 12", header.playerScoreText.text);
		Assert.Equal("1", header.petLikesCounter.text);
		// Stats: pets, friends (the other two players and the model's six pets), rank, items, contests.
		Assert.Equal(new[] { "1", "8", "0", "2", "2" }, header.statsItemsInjectors.Select(s => s.GetComponentInChildren<ProfilStatItem>().valueText.text));
		// New photos oldest first; each shows its likes.
		Assert.Equal(new[] { "[icon:hearth] 0", "[icon:hearth] 1" }, Photos(profile.newPhotosElement).Select(p => p.likesCounter.text));
		Assert.Equal(2, Photos(profile.bestPhotosElement).Count);
		Assert.Equal(2, profile.bestItemsElement.GetComponent<Chui.Injector>().Instance.GetComponentsInChildren<CardElement>().Length);
		// With no rank yet, the ranking section shows its blank text.
		Assert.Equal("No ranking yet", profile.rankingElement.GetComponent<Chui.Injector>().GetInstanceComponent<RankingRankElement>().blankText.text);

		Assert.True(header.likeButton.activeSelf);
		game.Tap(header.likeButton);
		Assert.True(game.RunUntil(() => game.Sent("LikeProfile")));
		// LikeProfile carries the id as the string "100", unlike the number the profile requests
		// use.
		Assert.Equal(new List<object> { "100" }, game.Calls("LikeProfile").Single());
		// The counter goes from 1 to 2, the button hides, and the server records the like, giving
		// Zoe two likers.
		Assert.Equal("2", header.petLikesCounter.text);
		Assert.False(header.likeButton.activeSelf);
		Assert.Equal(2, zoe.ProfileLikers.Count);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void PhotoShowsLikesAndNamedCommentsTakesALikeAndAKeptCommentAndOpensLikers()
	{
		using var game = new GameHost();
		var zoe = AddPlayer(game, 100, "Zoe", 12);
		AddPlayer(game, 101, "Ben", 3);
		var photo = AddPhoto(game, zoe, 1000, 101);
		// Each comment is an author id, a text and a Unix time. Ben's comment is 300 seconds old
		// and Zoe's 100, so Zoe's is the newer.
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		photo.Comments.Add((101, "Nice hat", now - 300));
		photo.Comments.Add((100, "Thanks!", now - 100));
		// The playing player is named Amy, the name their own comment must show later.
		game.PlayPastTutorial(d => d["name"] = "Amy");
		var profile = OpenProfile(game, 100);
		game.Tap(Photos(profile.newPhotosElement).Single());

		var window = game.WaitFor<PhotoWindow>(c => c.photoDetails);
		Assert.Equal("1", window.likesCounter.text);
		Assert.Equal("2", window.commentCounter.text);
		// Newest first; the names come from the players' basic info.
		var comments = window.commentsContainer.GetComponent<PetPackLayout>().itemsToPack.Skip(1).Select(r => r.GetComponent<CommentScrollElement>()).ToList();
		Assert.True(game.RunUntil(() => comments.All(c => c.nameText.text != "")));
		// The writers' names are fetched in one batch of their ids, in the order the comments
		// show.
		Assert.Equal(new List<object> { new List<object> { 100L, 101L } }, game.Calls("GetMultipleBasicInfo").Single());
		Assert.Equal(new[] { "Thanks!", "Nice hat" }, comments.Select(c => c.commentText.text));
		Assert.Equal(new[] { "Zoe", "Ben" }, comments.Select(c => c.nameText.text));

		game.Tap(window.likeButtonButton);
		Assert.True(game.RunUntil(() => game.Sent("LikeCreation")));
		// LikeCreation carries the photo's id, "100.1" for Zoe's first photo.
		Assert.Equal(new List<object> { photo.Id }, game.Calls("LikeCreation").Single());
		Assert.Equal("2", window.likesCounter.text);
		Assert.False(window.likeButtonButton.activeSelf);

		game.Tap(window.commentField);
		Assert.Equal("Photo", window.underPhotoText.text);
		game.Tap(window.sendCommentClickableArea);
		var input = game.WaitFor<CommentInput>(c => c.commentInput);
		game.Tap(input.sendButton); // an empty comment is not sent
		input.input.Text = "Cute!";
		game.Tap(input.sendButton);
		Assert.True(game.RunUntil(() => game.Sent("CommentCreation")));
		Assert.Equal(new List<object> { photo.Id, "Cute!" }, game.Calls("CommentCreation").Single());
		// The sent comment raises the counter from 2 to 3.
		Assert.Equal("3", window.commentCounter.text);
		game.Tap(window.likeslistShower);
		var likers = game.WaitFor<LikeList>(c => c.likersList);
		Assert.True(game.RunUntil(() => likers.counter.text != "")); // the likers have arrived
		// The likers are fetched once, by the photo's id.
		Assert.Equal(new List<object> { photo.Id }, game.Calls("GetCreationLikes").Single());

		// The server kept the comment: the reopened profile's photo shows it first, with its writer's name.
		_.windowManager.CloseAllWindowsButNotMe("MiniGameWindow");
		profile = OpenProfile(game, 100);
		game.Tap(Photos(profile.newPhotosElement).Single());
		window = game.WaitFor<PhotoWindow>(c => c.photoDetails);
		comments = window.commentsContainer.GetComponent<PetPackLayout>().itemsToPack.Skip(1).Select(r => r.GetComponent<CommentScrollElement>()).ToList();
		Assert.True(game.RunUntil(() => comments.All(c => c.nameText.text != "")));
		// The comment written above is listed first, under the player's name Amy, so it came back
		// from the server.
		Assert.Equal(new[] { "Cute!", "Thanks!", "Nice hat" }, comments.Select(c => c.commentText.text));
		Assert.Equal(new[] { "Amy", "Zoe", "Ben" }, comments.Select(c => c.nameText.text));

		// A liker's profile, opened from the photo's likers list and left again, leaves the photo taking comments.
		game.Tap(window.likeslistShower);
		likers = game.WaitFor<LikeList>(c => c.likersList);
		Assert.True(game.RunUntil(() => likers.counter.text != ""));
		// Rows are read top first, so index 0 is the top liker.
		game.Tap(Rows<LikeListElement>(likers.masterScroll)[0]);
		var liker = game.WaitFor<UserProfile>(c => c.userProfile);
		Assert.True(game.RunUntil(() => liker.profileHeader.playerName.text != "-"));
		game.Tap(liker.profileHeader.backButton);
		game.Tap(likers.closeButton);
		game.Tap(window.sendCommentClickableArea);
		input = game.WaitFor<CommentInput>(c => c.commentInput);
		input.input.Text = "Again!";
		game.Tap(input.sendButton);
		// The fourth comment is counted right after the send: the photo window still takes
		// comments after a profile opened over it has been closed.
		Assert.Equal("4", window.commentCounter.text);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void LikersListSortsByPawsWithTheCountAndARowOpensThatProfile()
	{
		using var game = new GameHost();
		var zoe = AddPlayer(game, 100, "Zoe", 12);
		AddPlayer(game, 101, "Ben", 3);
		AddPlayer(game, 102, "Amy", 20);
		lock (game.Server.Sync) {
			zoe.ProfileLikers.Add((101, DateTime.UtcNow));
			zoe.ProfileLikers.Add((102, DateTime.UtcNow));
		}
		game.PlayPastTutorial();
		var profile = OpenProfile(game, 100);
		game.Tap(profile.profileHeader.openLikeListButton);

		var list = game.WaitFor<LikeList>(c => c.likersList);
		Assert.True(game.RunUntil(() => list.counter.text != ""));
		// GetProfileLikes also carries the id as a string.
		Assert.Equal(new List<object> { "100" }, game.Calls("GetProfileLikes").Single());
		Assert.Equal("2", list.counter.text);
		var rows = Rows<LikeListElement>(list.masterScroll);
		// Likers are ordered by paws, highest first: Amy with 20 before Ben with 3.
		Assert.Equal(new[] { "Amy", "Ben" }, rows.Select(r => r.nameText.text));
		Assert.Equal(new[] { "20", "3" }, rows.Select(r => r.pawValueText.text));

		game.Tap(rows[0]);
		// The first click report came from OpenProfile, so the row's tap sends the second one, for
		// Amy's id 102.
		Assert.True(game.RunUntil(() => game.Calls("SendUserProfileClicked").Count == 2));
		Assert.Equal(new List<object> { 102L }, game.Calls("SendUserProfileClicked").Last());
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void FriendsListSortsByPawsARowOpensAProfileAndInviteOffersFacebook()
	{
		using var game = new GameHost();
		AddPlayer(game, 100, "Zoe", 500);
		AddPlayer(game, 101, "Ben", 300);
		game.PlayPastTutorial();
		var profile = OpenProfile(game, game.Server.Current.Id); // a new player's own profile
		var list = OpenFriendsList(game, profile);
		// Ordered by paws, highest first: Zoe with 500 before Ben with 300, then the model's pets
		// Nick and Jimmy, which the ranking fact shows at 177 and 156.
		Assert.Equal(new[] { "Zoe", "Ben", "Nick", "Jimmy" }, Rows<FriendListElement>(list.masterScroll).Select(r => r.nameText.text));
		game.Tap(Rows<FriendListElement>(list.masterScroll)[1]);
		// Before the profile's informations arrive its friends tile does nothing.
		game.Tap(game.Window(c => c.userProfile).GetComponent<UserProfile>().profileHeader.statsItemsInjectors[1].GetComponentInChildren<ProfilStatItem>());
		Assert.True(game.RunUntil(() => game.Window(c => c.userProfile)?.GetComponent<UserProfile>().profileHeader.playerName.text == "Ben"));
		// The profile loaded is Ben's, 101, the row at index 1.
		Assert.Equal(new List<object> { 101L }, game.Calls("GetProfileInformations").Last());
		// A fake pet's row opens its profile too; a like given there is kept and listed.
		game.Tap(Rows<FriendListElement>(list.masterScroll)[2]);
		Assert.True(game.RunUntil(() => game.Window(c => c.userProfile)?.GetComponent<UserProfile>().profileHeader.playerName.text == "Nick"));
		var nick = game.Window(c => c.userProfile).GetComponent<UserProfile>().profileHeader;
		game.Tap(nick.likeButton);
		Assert.True(game.RunUntil(() => game.Sent("LikeProfile")));
		game.Tap(nick.openLikeListButton);
		// A count of 1 means the like just given on Nick's profile is listed.
		Assert.True(game.RunUntil(() => game.Window(c => c.likersList)?.GetComponent<LikeList>().counter.text == "1"));
		Assert.Null(game.Window(c => c.modalPopup));

		// Not logged in to Facebook: the invite button offers the Facebook connect popup.
		_.windowManager.CloseAllWindowsButNotMe("MiniGameWindow");
		var again = OpenProfile(game, game.Server.Current.Id);
		game.Tap(OpenFriendsList(game, again).inviteFriends);
		game.WaitFor<FbInviteFriendsPopup>(c => c.fbInviteFriendsPopup);
		// Showing the offer counts it in PlayerPrefs. The SMS fact shows that at five the invite
		// goes to other ways instead.
		Assert.Equal(1, PlayerPrefs.GetInt("facebookPopupShownCounter", 0));

		// The invite popup's Facebook button offers the connect popup too, whose cancel runs the popup's close action.
		bool closed = false;
		// The invite popup is opened directly, with a close action that sets closed.
		_.windowManager.OpenWindow(_.WindowsCatalogue.invitePopup).GetComponent<InvitePopup>().AddActionOnClose(() => closed = true);
		game.Tap(game.WaitFor<InvitePopup>(c => c.invitePopup).inviteFacebook);
		game.Tap(game.WaitFor<FbConnectPopup>(c => c.fbConnectPopup).cancelButton);
		Assert.True(closed);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void InvitePopupSendsAFacebookRequestReportsItAndThenListsThePartyFriend()
	{
		using var game = new GameHost();
		// An empty fakepets array removes the model's pets, leaving the Facebook player with
		// nobody for the party.
		lock (game.Server.Sync) game.Server.Model["fakepets"] = new JsonArray();
		game.PlayPastTutorial(facebook: true);
		// A logged-in player without friends is asked to invite some before the party.
		new PartyStarter().StartParty();
		var invite = game.WaitFor<InvitePopup>(c => c.invitePopup);
		// A Facebook player's party friends come from GetPartyFriendsFacebook, called once.
		Assert.Single(game.Calls("GetPartyFriendsFacebook"));
		game.Tap(invite.inviteFacebook);

		var info = game.WaitFor<InfoPopup>(c => c.infoPopup);
		Assert.True(game.RunUntil(() => game.Sent("InvitationSent")));
		Assert.Equal(new List<object> { 3L }, game.Calls("InvitationSent").Single());
		// The info popup's action goes on to the selector, which now lists Maggie.
		game.Tap(info.actionButton);
		var selector = game.WaitFor<PlayerPartySelector>(c => c.playerPartySelector);
		Assert.Equal(new[] { "Maggie" }, selector.playerToParty.Select(r => r.nameText.text));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void QuittingTheRetryOfACancelledInviteGoesOnToTheParty()
	{
		using var game = new GameHost();
		lock (game.Server.Sync) game.Server.Model["fakepets"] = new JsonArray();
		game.PlayPastTutorial(facebook: true);
		new PartyStarter().StartParty();
		// The next Facebook request is answered as cancelled, so the retry popup opens instead of
		// the info popup.
		Facebook.Unity.FB.StandInCancelNextRequest = true;
		game.Tap(game.WaitFor<InvitePopup>(c => c.invitePopup).inviteFacebook);

		var retry = game.WaitFor<TryAgainPopup>(c => c.tryAgainPopup);
		// Quitting the retry closes it and still leads to the selector, with no invitation
		// reported.
		game.Tap(retry.quitButton);
		Assert.Null(game.Window(c => c.tryAgainPopup));
		game.WaitFor<PlayerPartySelector>(c => c.playerPartySelector);
		Assert.False(game.Sent("InvitationSent"));
	}

	[Fact]
	public void RankingFromThePetButtonListsPlayersByPaws()
	{
		using var game = new GameHost();
		AddPlayer(game, 100, "Zoe", 500);
		// With 160 paws, "Me" falls between the model's pets.
		var mini = game.PlayPastTutorial(d => { d["name"] = "Me"; d["stars"] = 160; });
		game.Tap(mini.petButton);

		var ranking = game.WaitFor<RankingMenu>(c => c.rankingMenu);
		Assert.True(game.RunUntil(() => ranking.masterScroll.manager.managedItems?.Count > 0));
		var rows = Rows<RankingElement>(ranking.masterScroll);
		// Ranked by paws, highest first, numbered from 1.
		Assert.Equal(new[] { "Zoe", "Nick", "Me", "Jimmy" }, rows.Select(r => r.nameText.text));
		Assert.Equal(new[] { "1", "2", "3", "4" }, rows.Select(r => r.rankText.text));
		Assert.Equal(new[] { "500", "177", "160", "156" }, rows.Select(r => r.scoreText.text));
		// Only the player's own row, the third, is highlighted.
		Assert.True(rows[2].meHighlight.activeSelf);
		Assert.False(rows[0].meHighlight.activeSelf);

		// The player drags the list up a little, lets go, then drags it down further than that: it stops where it started.
		var at = rows[0].transform.position;
		// The list is dragged up 1.2 units and then down 2, each in three one-frame steps followed
		// by a 10-frame hold. The net move would leave it 0.8 below where it began, yet it must
		// end at its start, to two decimals.
		foreach (var dy in new[] { 1.2f, -2f }) {
			var from = rows[0].transform.position;
			Chui.Touch.Begin(rows[0].gameObject, from);
			for (int i = 1; i <= 3; i++) { Chui.Touch.Move(null, from + new Vector3(0, dy * i / 3, 0)); game.Frames(1); }
			game.Frames(10);
			Chui.Touch.End(null, from + new Vector3(0, dy, 0));
		}
		game.Frames(10);
		Assert.Equal(at.y, rows[0].transform.position.y, 2);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void UnreadMessagesOpenTheInboxWhoseGiftsShowAndWhoseCloseGivesWhatTheyCarry()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => {
			// 40 coins lost to sadness show on the inbox's lost line.
			d["scBySadnessLost"] = 40;
			// Three messages: 1 is an unread party reward, 2 an already read like, and 3 an unread
			// gift carrying coins and one card of item 24.
			d["inbox"] = new JsonArray(
				new JsonObject { ["id"] = 1, ["type"] = "party", ["topic"] = "party_contest", ["from"] = new JsonObject { ["name"] = "Ann" }, ["reward"] = new JsonObject { ["sc"] = 100, ["spins"] = 2 }, ["read"] = false },
				new JsonObject { ["id"] = 2, ["type"] = "like", ["read"] = true },
				new JsonObject { ["id"] = 3, ["type"] = "gift", ["read"] = false, ["gifts"] = new JsonArray(
					new JsonObject { ["modelId"] = "timed_gift", ["sc"] = 50, ["energy"] = 0, ["sharedItems"] = new JsonObject { ["24"] = 1 } }) });
		});
		var inbox = game.WaitFor<NotificationsWindow>(c => c.notificationsWindow);
		Assert.True(game.RunUntil(() => game.Sent("GetInboxSize") && mini.menu.notifications.text != ""));
		// The badge counts the two unread messages.
		Assert.Equal("2", mini.menu.notifications.text);
		var rows = inbox.messageRow.transform.parent.Cast<Transform>().Select(t => t.gameObject).ToList();
		// Only two rows show for the three messages.
		Assert.Equal(new[] { "Ann: Party look [icon:coin] 100 +2 spins", "gift" }, rows.Select(r => r.GetComponentInChildren<PetTextContent>().text));
		Assert.Equal("Your pet was sad and lost 40 coins", inbox.lostScLabel.text);
		// Only the gift row has its button shown.
		Assert.Equal(new[] { false, true }, rows.Select(r => r.GetComponentInChildren<PetButton>(true).gameObject.activeSelf));

		game.Tap(rows[1].GetComponentInChildren<PetButton>());
		Assert.Equal(2, game.TapThroughGift(game.WaitFor<GiftWindow>(c => c.giftWindow)).Count); // its coins and its card
		game.Tap(inbox.closeButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.notificationsWindow) == null && !mini.menu.notifications.gameObject.activeSelf));
		// Closing the inbox marks the unread ids 1 and 3 as read, in one call.
		Assert.Equal(new object[] { new List<object> { 1L, 3L } }, game.Calls("ReadInbox").Single());
		Assert.Equal(650, _.player.SoftCurrency);
		Assert.Equal(22, game.Server.Current.Energy);
		// The gift's card 24 has reached the server.
		Assert.Equal(1, game.Server.Current.Cards(24));
		Assert.Null(_.windowManager.transform.Find("Blende"));

		int refreshes = game.Calls("GetPlayerData").Count;
		// Pausing and resuming the app refreshes the player data. With every message read, the
		// inbox stays closed afterwards.
		Engine.ApplicationPause(true);
		Engine.ApplicationPause(false);
		Assert.True(game.RunUntil(() => game.Calls("GetPlayerData").Count > refreshes));
		game.Frames(30);
		Assert.Null(game.Window(c => c.notificationsWindow));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void MultiFriendSelectorSearchesSelectsAllAndInvitesInBatchesForTheReward()
	{
		using var game = new GameHost();
		// Sixty invitable friends, with ids "inv-1" to "inv-60" and names "Friend 1" to "Friend
		// 60".
		Facebook.Unity.FB.StandInInvitableFriends = Enumerable.Range(1, 60).Select(i => new KeyValuePair<string, string>("inv-" + i, "Friend " + i)).ToList();
		game.PlayPastTutorial(d => d["sharedItems"] = ShopItems(), facebook: true);
		double energy = game.Server.Current.Energy;
		var profile = OpenProfile(game, game.Server.Current.Id);
		// Logged in to Facebook: the friends list's invite button opens the selector.
		game.Tap(OpenFriendsList(game, profile).inviteFriends);
		var mfs = game.WaitFor<MultiFriendSelector>(c => c.multiFriendSelector);
		Assert.True(game.RunUntil(() => game.Sent("GetInvitedFriends") && mfs.allFriends?.Length == 60));
		Assert.Equal("Friend 1", Rows<FriendGameObject>(mfs.masterScroll)[0].nameText.text);

		var search = mfs.textSearchText.GetComponent<PetKeyboardInput>();
		// "friend 5" matches Friend 5 and Friend 50 to 59, eleven in all.
		search.Text = "friend 5";
		// Case-insensitive matches, sorted by name with the id ("Friend 50inv-50" before "Friend 5inv-5").
		Assert.Equal(11, mfs.masterScroll.manager.countOfItems);
		Assert.Equal(new[] { "Friend 50", "Friend 51", "Friend 52", "Friend 53" }, Rows<FriendGameObject>(mfs.masterScroll).Take(4).Select(r => r.nameText.text));
		search.Text = "";

		// Unticking "select all" leaves nobody to invite: the invite button sends nothing.
		var selectAll = mfs.selectAllCheckBox.GetComponentInChildren<FakeSliderButton>();
		// Everyone starts ticked, so this tap unticks them all, and the next tap of the box ticks
		// all 60 again.
		game.Tap(selectAll);
		game.Tap(mfs.inviteButton);
		game.Frames(5);
		Assert.False(game.Sent("UpdateMultifriendselector"));
		game.Tap(selectAll);
		game.Tap(mfs.inviteButton);

		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		var sent = game.Calls("UpdateMultifriendselector").Single();
		// Both leading arguments are 60, and the third holds the 60 invited ids.
		Assert.Equal(new object[] { 60L, 60L }, sent.Take(2));
		Assert.Equal(60, ((List<object>)sent[2]).Count);
		// The reward is 120 energy for the 60 invites, and the server adds it.
		Assert.Equal("120", reward.rewardRow.GetComponentInChildren<PetTextContent>(true).text);
		Assert.Equal(energy + 120, game.Server.Current.Energy);
		game.Tap(reward.claimButton);
		// After the claim, nobody is left to invite.
		Assert.True(game.RunUntil(() => mfs.textNoFriendsToInvite.activeSelf));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void AfterFiveFacebookOffersTheFriendsListInvitesOtherWaysBySms()
	{
		using var game = new GameHost();
		game.PlayPastTutorial(d => d["sharedItems"] = ShopItems());
		// A counter already at 5 makes the friends list's invite skip the Facebook offer.
		PlayerPrefs.SetInt("facebookPopupShownCounter", 5);
		var profile = OpenProfile(game, game.Server.Current.Id);
		game.Tap(OpenFriendsList(game, profile).inviteFriends);

		var other = game.WaitFor<InviteOtherWaysPopup>(c => c.inviteOtherWaysPopup);
		Assert.Null(game.Window(c => c.fbInviteFriendsPopup));
		game.Tap(other.inviteButton);
		// The invite opens an SMS link that carries a body.
		Assert.StartsWith("sms:?body=", Engine.LastOpenedURL);
		Assert.True(game.RunUntil(() => game.Calls("SendStat").Any(c => (string)c[0] == "inviteOtherFbConnectPopup")));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}
}
