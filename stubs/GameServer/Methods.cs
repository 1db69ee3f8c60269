// Stand-in for the game's backend server: the RPC methods, each applying the plain effect its name says.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        void RegisterMethods()
        {
            // ---- login and loading ----
            AddOpen("Login", (p, a) => LoginAs("device:" + Str(a, 0, "deviceId"), a));
            AddOpen("FacebookLogin", (p, a) => LoginAs("facebook:" + Str(a, 0, "accessToken"), a));
            // Links the Facebook login to the player, unless that account already has a player of its own, which the game then reloads as.
            // Linking earns the Facebook reward once: the first-play tutorial's end claims it, a player past the tutorial gets it here.
            Add("ConnectAccount", (p, a) =>
            {
                string login = "facebook:" + Str(a, 0, "accessToken");
                if (!Players.TryGetValue(login, out Player f))
                {
                    Players[login] = f = p;
                    JsonObject reward = FacebookReward(p);
                    if (reward == null) p.Data["rewards"].AsArray().Add(reward = new JsonObject { ["name"] = "facebook", ["state"] = "ready" });
                    if (p.TutorialFinished && (string)reward["state"] == "ready") GiveFacebookReward(p, reward);
                }
                return new JsonObject { ["reload"] = f != p, ["authId"] = f.AuthId, ["playerData"] = f.Snapshot() };
            });
            // Unlinks the player's Facebook logins and keeps the player as the device's account, unless the device has another.
            Add("DisconnectAccount", (p, a) =>
            {
                string device = "device:" + Str(a, 0, "deviceId");
                if (Players.TryGetValue(device, out Player d) && d != p) return new JsonObject { ["error"] = "the device has another account" };
                foreach (string login in Players.Where(kv => kv.Value == p && kv.Key.StartsWith("facebook:")).Select(kv => kv.Key).ToList()) Players.Remove(login);
                Players[device] = p;
                return new JsonObject { ["authId"] = p.AuthId };
            });
            AddOpen("GetGameModel", (p, a) => Model.DeepClone());
            Add("GetPlayerData", (p, a) => p.Snapshot());
            Add("LoadPlayer", (p, a) => p.Snapshot());

            // ---- records only ----
            foreach (string m in new[] { "RegisterId", "RegisterInitStep", "SendStat", "SendTutorialStep", "UpdateActivityTime",
                                         "TrackCampaign", "SendAppLink", "SentPaymentsError" })
                AddOpen(m, (p, a) => null);
            foreach (string m in new[] { "SendUserProfileClicked", "InvitationSent", "InviteFriend", "UpdatePushNotification" })
                Add(m, (p, a) => null);
            Add("SetPushNotificationId", (p, a) => { p.PushId = Str(a, 0, "playerId"); p.PushToken = Str(a, 1, "pushToken"); return null; });

            // ---- settings, names, tutorial ----
            Add("SetPushSettingState", (p, a) =>
            {
                string kind = Str(a, 0, "kind");
                string field = kind == "needs" ? "allowPetNeedsPush" : kind == "friends" ? "allowFriendsPush"
                             : kind == "multiplayer" ? "allowMultiplayerPush" : kind == "profile" ? "allowProfilePush" : null;
                if (field == null) throw new RpcError(GameRule, "unknown push kind " + kind);
                p.Data[field] = Bool(a, 1, "enable");
                return p.Snapshot();
            });
            Add("ChooseName", (p, a) => { p.Data["name"] = Str(a, 0, "name"); return null; });
            Add("ChoosePet", (p, a) =>
            {
                string pet = Animal(Str(a, 1, "pet"))["animal_id"].GetValue<string>();
                // No name given (the name popup sent its own ChooseName) keeps the player's name.
                if (Str(a, 0, "playerName") != null) p.Data["name"] = Str(a, 0, "playerName");
                // A player with only the starting pet swaps it for the chosen one; others choose among their own pets.
                if (p.Clothes(pet) == null)
                {
                    if ((int)Num(p.Data["ownedPets"]) > 0) throw new RpcError(GameRule, "pet not owned: " + pet);
                    p.Data["clothes"] = new JsonObject();
                }
                GivePet(p, pet);
                return p.Snapshot();
            });
            Add("FinishTutorial", (p, a) => { p.Data["tutorialFinished"] = true; return p.Snapshot(); });
            Add("ClaimFacebookReward", (p, a) =>
            {
                JsonObject reward = FacebookReward(p);
                if (reward == null || (string)reward["state"] != "ready") throw new RpcError(GameRule, "no facebook reward");
                GiveFacebookReward(p, reward);
                return p.Snapshot();
            });

            // ---- clothes and items ----
            Add("SaveClothes", (p, a) =>
            {
                JsonObject c = OwnedClothes(p, Str(a, 0, "pet"));
                if (a.Count > Parts.Length)
                    for (int i = 0; i < Parts.Length; i++) c[Parts[i]] = Int(a, i + 1, Parts[i]);
                else
                {
                    JsonObject given = Arg(a, 1, "clothes") as JsonObject ?? throw new RpcError(InvalidParams, "clothes is not an object");
                    foreach (string part in Parts)
                        if (given[part] != null) c[part] = (int)Num(given[part]);
                }
                return p.Snapshot();
            });
            Add("SaveHistoricClothes", (p, a) =>
            {
                JsonObject c = OwnedClothes(p, Str(a, 0, "pet"));
                for (int i = 0; i < 5; i++) c[Parts[i]] = Int(a, i + 1, Parts[i]);
                return p.Snapshot();
            });
            Add("UpdateNewShareItems", (p, a) =>
            {
                JsonArray ids = Arg(a, 0, "itemIds") as JsonArray ?? new JsonArray();
                p.Data["newSharedItems"] = new JsonArray(ids.Select(n => (JsonNode)(n is JsonValue v && v.TryGetValue(out string s) ? s : n?.ToJsonString())).ToArray());
                return null;
            });
            Add("BuyItemUpgrade", (p, a) =>
            {
                string part = Str(a, 0, "part").ToLowerInvariant();
                int level = Int(a, 1, "level");
                if (Array.IndexOf(Parts, part) < 0 || part == "skin") throw new RpcError(GameRule, "unknown part " + part);
                int price = UpgradePrice(p, part, level);
                if (price <= 0) price = Int(a, 2, "price");
                Pay(p, price);
                string key = part + "Level";
                p.Data["upgrades"][key] = Math.Max((int)Num(p.Data["upgrades"][key]), level);
                // The bought item (levels 1-4 are the items themselves) is put on the player's pet, as the game shows it at once.
                if (level < 5 && p.Clothes(p.Pet) != null) p.Clothes(p.Pet)[part] = level;
                // Each bought item adds a star, as the closet and the upgrade shop show it (Closet.AnimatePetAfterPurchase); the draw (5) is no item.
                if (level < 5) p.Data["stars"] = p.Stars + 1;
                JsonObject item = RollItem(x => (string)x["type"] == part);
                var ids = new JsonArray();
                if (item != null) { p.AddItem(ItemId(item)); ids.Add(ItemId(item)); }
                return new JsonObject { ["playerData"] = p.Snapshot(), ["sharedItemId"] = ids };
            });
            Add("LevelUpItem", (p, a) =>
            {
                int id = Int(a, 0, "sharedItemId");
                JsonObject item = OwnedItem(p, id);
                int level = ItemLevel(p, id);
                JsonObject next = LevelInfo(item, level + 1) ?? throw new RpcError(GameRule, "item is at max level");
                int need = (int)Num(next["cardsNeeded"]);
                if (p.Cards(id) < need) throw new RpcError(GameRule, "not enough cards");
                Pay(p, (int)Num(next["cost"]));
                p.SharedItems[id.ToString()] = p.Cards(id) - need;
                p.Data["sharedItemsLevels"][id.ToString()] = level + 1;
                return p.Snapshot();
            });
            Add("WashUpItem", (p, a) =>
            {
                int id = Int(a, 0, "sharedItemId");
                JsonObject item = OwnedItem(p, id);
                Pay(p, (int)Num(LevelInfo(item, ItemLevel(p, id))?["washing_cost"]));
                // The game counts state 1 as the state that cannot be washed again (Player.canItemBeWashed).
                p.Data["cleannessItemState"][id.ToString()] = 1;
                p.Data["sharedItemsTimestamps"][id.ToString()] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return p.Snapshot();
            });
            Add("RecoverDestroyedItems", (p, a) =>
            {
                int level = Int(a, 0, "level");
                string type = Str(a, 1, "itemType");
                JsonArray destroyed = p.Data["destroyedItems"].AsArray();
                JsonNode d = destroyed.FirstOrDefault(x => (int)Num(x["l"]) == level && string.Equals((string)x["i"], type, StringComparison.OrdinalIgnoreCase))
                             ?? throw new RpcError(GameRule, "no destroyed item");
                Pay(p, (int)Num(d["p"]));
                destroyed.Remove(d);
                return p.Snapshot();
            });

            // ---- wheel and pet ----
            Add("SpinWheel", (p, a) =>
            {
                int cost = (int)Num(Model["spin_cost"] ?? 1);
                if (p.Energy < cost) throw new RpcError(GameRule, "not enough energy");
                p.Energy -= cost;
                JsonObject part = Pick(Settings["wheel_parts"].AsArray().OfType<JsonObject>().ToList(), x => Num(x["probability"]));
                string action = (string)part["action_id"];
                int value = (int)Num(part["action_value"]);
                double sc = 0, food = 0, energy = 0;
                JsonNode contestants = null;
                if (action.StartsWith("sc"))
                {
                    string field = action == "sc1" ? "wheel_sc_small" : action == "sc2" ? "wheel_sc_medium" : action == "sc3" ? "wheel_sc_big" : "wheel_sc_large";
                    JsonNode price = ByOrder(Model["prices"]?["wheel_price"], p.Level)?[field];
                    sc = price != null ? Num(price) : value;
                    p.Coins += sc;
                }
                else if (action == "food") { food = Math.Min(100, p.Food + value) - p.Food; p.Food += food; }
                else if (action == "play") { p.Play = Math.Min(100, p.Play + value); }
                else if (action == "energy") { energy = value; p.Energy += value; }
                else if (action == "bc") contestants = Contest(p);
                // The game adds foodDiffrence to the reply's food meter (GameWheel.Spin), as the tutorial's replies
                // report food: the reply's meter is the one before the gain.
                JsonObject data = p.Snapshot();
                data["meters"]["food"]["value"] = p.Food - food;
                // The contest tutorial starts once, past the first-play tutorial, on the spin that spends the last energy.
                bool bcTutorial = p.TutorialFinished && !p.BcTutorialStarted && p.Energy < cost;
                p.BcTutorialStarted |= bcTutorial;
                return new JsonObject
                {
                    ["action"] = action, ["playerData"] = data, ["contestants"] = contestants, ["startBcTutorial"] = bcTutorial,
                    ["scDiffrence"] = (int)sc, ["foodDiffrence"] = food, ["energyDiffrence"] = energy
                };
            });
            Add("PetThePet", (p, a) =>
            {
                double gain = Math.Min(100, p.Play + Num(Global[Str(a, 0, "how") == "play" ? "play_fun" : "stroke_fun"])) - p.Play;
                p.Play += gain;
                // The game adds playDiffrence to the reply's play meter (PetPetterCatcher.AddPlay): the meter before the gain.
                JsonObject data = p.Snapshot();
                data["meters"]["play"]["value"] = p.Play - gain;
                return new JsonObject { ["playerData"] = data, ["playDiffrence"] = gain };
            });
            Add("CheckIfAbleToUnlockPet", (p, a) =>
            {
                JsonNode u = p.Data["upgrades"];
                bool maxed = new[] { "head", "body", "legs", "thingy", "island" }.All(x => Num(u[x + "Level"]) >= 5);
                return maxed && Animals.Any(x => p.Clothes((string)x["animal_id"]) == null);
            });
            Add("UnlockPet", (p, a) =>
            {
                string pet = Animal(Str(a, 0, "pet"))["animal_id"].GetValue<string>();
                if (p.Clothes(pet) != null) throw new RpcError(GameRule, "pet already owned");
                GivePet(p, pet);
                p.Data["ownedPets"] = (int)Num(p.Data["ownedPets"]) + 1;
                p.Data["upgrades"] = new JsonObject { ["headLevel"] = 0, ["bodyLevel"] = 0, ["legsLevel"] = 0, ["thingyLevel"] = 0, ["islandLevel"] = 0 };
                return p.Snapshot();
            });
            Add("ShouldSayHello", (p, a) => new JsonObject { ["shouldSayHello"] = p.LastHello == null || DateTime.UtcNow - p.LastHello.Value > TimeSpan.FromDays(1) });
            Add("SayHello", (p, a) => { p.LastHello = DateTime.UtcNow; return p.Snapshot(); });
            Add("GetInboxSize", (p, a) => p.Data["inbox"]?.AsArray().Count(m => m?["read"]?.GetValue<bool>() != true) ?? 0);
            Add("ReadInbox", (p, a) =>
            {
                // The messages the player was shown are read and give what they carry (coins, a spin's energy per spin, gifts);
                // the coins lost to sadness have been told, so their count goes back to 0.
                var ids = (Arg(a, 0, "messageIds") as JsonArray ?? new JsonArray()).Select(n => (int)Num(n)).ToList();
                foreach (JsonObject m in p.Data["inbox"].AsArray().OfType<JsonObject>())
                {
                    if (m["read"]?.GetValue<bool>() == true || !ids.Contains((int)Num(m["id"]))) continue;
                    m["read"] = true;
                    p.Coins += Num(m["reward"]?["sc"]);
                    p.Energy += Num(m["reward"]?["spins"]) * Num(Model["spin_cost"] ?? 1);
                    foreach (JsonNode gift in m["gifts"] as JsonArray ?? new JsonArray()) ApplyGift(p, gift);
                }
                p.Data["scBySadnessLost"] = 0;
                return new JsonObject { ["inbox"] = p.Data["inbox"].DeepClone(), ["player"] = p.Snapshot() };
            });

            // ---- cards and gifts ----
            Add("GetShopCards", (p, a) =>
            {
                if (DateTime.UtcNow >= p.NextCards)
                {
                    var cards = new JsonObject();
                    foreach (string rarity in Rarities)
                    {
                        JsonObject item = RollItem(x => (string)x["rarity"] == rarity);
                        if (item != null) cards[rarity] = new JsonObject { ["card"] = ItemId(item), ["amount"] = (int)Num(Global[rarity + "_card_limit"]) };
                    }
                    p.Data["cards"] = cards;
                    p.NextCards = DateTime.UtcNow.AddSeconds(CardsSeconds);
                }
                return p.Snapshot();
            });
            Add("BuyShopCard", (p, a) =>
            {
                int id = Int(a, 0, "cardId");
                var entry = p.Data["cards"].AsObject().FirstOrDefault(kv => (int)Num(kv.Value?["card"]) == id);
                if (entry.Value == null) throw new RpcError(GameRule, "card not in shop");
                int amount = (int)Num(entry.Value["amount"]);
                if (amount <= 0) throw new RpcError(GameRule, "no cards left");
                string r = entry.Key;
                Pay(p, (int)(Num(Global[r + "_card_cost"]) + (Num(Global[r + "_card_limit"]) - amount) * Num(Global["next_" + r + "_card"])));
                entry.Value["amount"] = amount - 1;
                p.AddItem(id);
                return new JsonObject { ["cardsBought"] = 1, ["playerData"] = p.Snapshot() };
            });
            Add("GetTimedGift", (p, a) =>
            {
                JsonObject tg = p.Data["timedGift"].AsObject();
                if (tg["hasGift"]?.GetValue<bool>() != true && DateTime.UtcNow >= p.NextTimedGift)
                {
                    tg["hasGift"] = true;
                    tg["gift"] = RollGift(p, "timed_gift");
                    tg["secondsLeft"] = 0;
                }
                return p.Snapshot();
            });
            Add("GrantTimedGift", (p, a) =>
            {
                JsonObject tg = p.Data["timedGift"].AsObject();
                if (tg["hasGift"]?.GetValue<bool>() != true) throw new RpcError(GameRule, "no timed gift");
                ApplyGift(p, tg["gift"]);
                tg["hasGift"] = false;
                tg["gift"] = null;
                p.NextTimedGift = DateTime.UtcNow.AddSeconds(TimedGiftSeconds);
                return p.Snapshot();
            });
            Add("BuyScGift", (p, a) =>
            {
                if (p.Data["scGift"] != null) throw new RpcError(GameRule, "coin gift not opened yet");
                Pay(p, (int)Num(GiftLevel("sc_gift", p.Level)["price"]));
                p.Data["scGift"] = RollGift(p, "sc_gift");
                return p.Snapshot();
            });
            Add("GrantScGift", (p, a) => GrantGift(p, "scGift"));
            Add("GrantHcGift", (p, a) => GrantGift(p, "hcGift"));

            // ---- payments ----
            Add("GetShopProducts", (p, a) => new JsonObject { ["products"] = new JsonArray(Packages.Select(Product).ToArray()) });
            Add("RegisterPayment", (p, a) =>
            {
                var pay = new Player.Payment { TxId = "tx-" + nextTx++, ProductId = Str(a, 1, "productId") };
                p.Payments.Add(pay);
                return pay.TxId;
            });
            Add("BuyPackage", (p, a) => { Credit(p, FindPackage(Str(a, 0, "productId")) ?? throw new RpcError(GameRule, "unknown product")); return p.Snapshot(); });
            Add("ClaimGoogleReceipt", (p, a) =>
            {
                string product = null;
                try { product = (string)JsonNode.Parse(Str(a, 0, "purchaseJson"))?["productId"]; } catch (Exception) { }
                return Claim(p, product);
            });
            Add("ClaimAppleReceipt", (p, a) => Claim(p, Str(a, 0, "productId")));
            Add("PaymentPoke", (p, a) =>
            {
                var done = new JsonArray();
                foreach (Player.Payment pay in p.Payments.Where(x => x.Paid && !x.Reported)) { pay.Reported = true; done.Add(pay.TxId); }
                int ads = p.AdViews;
                p.AdViews = 0;
                for (int i = 0; i < ads; i++)
                {
                    p.Energy += Num(Global["commercial_energy"]);
                    p.Data["watchedCommercials"].AsArray().Add((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                }
                return new JsonObject { ["playerData"] = p.Snapshot(), ["products"] = done, ["watchedCommercials"] = ads };
            });

            // ---- beauty contests ----
            Add("GetBeautyContestTopic", (p, a) =>
            {
                var topics = new JsonArray();
                int next = int.MaxValue;
                foreach (JsonObject c in Contests.Where(c => (string)c["duration"] != "tutorial"))
                {
                    int left = SecondsLeft(c);
                    next = Math.Min(next, left);
                    topics.Add(new JsonObject { ["id"] = (int)Num(c["id"]), ["modelId"] = (int)Num(c["modelId"]), ["secondsLeft"] = left });
                }
                return new JsonObject { ["secondsToNext"] = next == int.MaxValue ? 0 : next, ["topics"] = topics };
            });
            Add("GetPetsInBC", (p, a) =>
            {
                p.InContest.RemoveAll(x => x.ends <= DateTime.UtcNow);
                return new JsonObject { ["pets"] = new JsonArray(p.InContest.Select(x => (JsonNode)new JsonObject
                    { ["pet"] = x.pet, ["contestId"] = x.contestId, ["timeLeft"] = (int)(x.ends - DateTime.UtcNow).TotalSeconds }).ToArray()) };
            });
            Add("JoinBeautyContest", (p, a) =>
            {
                int id = Int(a, 0, "contestId");
                JsonObject c = Contests.FirstOrDefault(x => (int)Num(x["id"]) == id) ?? throw new RpcError(GameRule, "unknown contest");
                string pet = Str(a, 1, "pet");
                OwnedClothes(p, pet);
                int left = SecondsLeft(c);
                bool joined = !p.InContest.Any(x => x.pet == pet && x.ends > DateTime.UtcNow);
                if (joined)
                {
                    JoinContest(p, pet, id, left);
                    p.Coins += Num(c["participation_reward"]);
                }
                return new JsonObject { ["contestId"] = id, ["joined"] = joined, ["secondsLeft"] = left, ["playerData"] = p.Snapshot() };
            });
            Add("JoinTutorialContest", (p, a) =>
            {
                JsonObject c = Contests.FirstOrDefault(x => (string)x["duration"] == "tutorial") ?? throw new RpcError(GameRule, "no tutorial contest");
                string pet = Str(a, 0, "pet");
                OwnedClothes(p, pet);
                int left = (int)Num(Global["bc_time_between"]);
                JoinContest(p, pet, (int)Num(c["id"]), left);
                return new JsonObject { ["secondsLeft"] = left, ["playerData"] = p.Snapshot() };
            });
            Add("JudgeBeautyContest", (p, a) =>
            {
                JsonNode bc = ByOrder(Model["prices"]?["rewards"], p.Level)?["bc"];
                p.Coins += bc != null ? Num(bc) : Num(Global["bc_reward"]);
                return p.Snapshot();
            });

            // ---- friends, parties, profiles ----
            Add("GetFriends", (p, a) => new JsonObject { ["friends"] = new JsonArray(Friends(p).ToArray()) });
            Add("GetMultipleBasicInfo", (p, a) =>
            {
                var ids = (Arg(a, 0, "playerIds") as JsonArray ?? new JsonArray()).Select(n => (int)Num(n)).ToList();
                var all = Friends(null).ToList();
                // In the order asked (the game pairs them with its comments by position).
                return new JsonObject { ["friends"] = new JsonArray(ids.Select(id => all.FirstOrDefault(f => (int)Num(f["id"]) == id)).Where(f => f != null).Select(f => f.DeepClone()).ToArray()) };
            });
            Add("GetFriend", (p, a) =>
            {
                int id = Int(a, 0, "friendId");
                return new JsonObject { ["playerData"] = FriendData(id), ["isFriend"] = id != p.Id };
            });
            Add("GetPartyFriends", (p, a) => PartyFriends(p));
            Add("GetPartyFriendsFacebook", (p, a) => PartyFriends(p));
            Add("PartyHard", (p, a) =>
            {
                // 0 is the game's own party animal (no friend picked, PartyWindow.CreateInstance).
                int friend = Int(a, 0, "friendId");
                if (friend != 0) FriendData(friend);
                Int(a, 1, "score");
                p.Coins += PartyReward(p);
                return p.Snapshot();
            });
            Add("GetProfileInformations", (p, a) =>
            {
                Player who = ProfileOwner(Int(a, 0, "playerId"));
                JsonObject data = who.Snapshot(), shared = data["sharedItems"].AsObject();
                // The profile's best items are the shared items; ids below 5 (the pets' own skins) are drawn only in the closet.
                foreach (string item in shared.Select(kv => kv.Key).Where(k => int.Parse(k) < 5).ToList()) shared.Remove(item);
                return new JsonObject
                {
                    ["profileLikes"] = new JsonArray(who.ProfileLikers.Select(l => (JsonNode)l.playerId.ToString()).ToArray()),
                    ["name"] = (string)data["name"], ["paws"] = ((int)Num(data["stars"])).ToString(), ["fbId"] = "", ["friendsCount"] = Friends(who).Count(f => (int)f["id"] != who.Id).ToString(),
                    ["bcCounter"] = who.Creations.Count.ToString(), ["playerRank"] = "0", ["rankingHistory"] = new JsonArray(),
                    ["creationHistory"] = new JsonArray(who.Creations.Select(c => (JsonNode)new JsonObject
                    {
                        ["id"] = c.Id, ["timestamp"] = c.Timestamp, ["photoUrl"] = "", ["totalScore"] = 0,
                        ["likers"] = new JsonArray(c.Likers.Select(l => (JsonNode)l.playerId.ToString()).ToArray()),
                        ["comments"] = new JsonArray(c.Comments.Select(m => (JsonNode)new JsonObject { ["player"] = m.playerId.ToString(), ["comment"] = m.text, ["timestamp"] = m.at.ToString(), ["creationId"] = c.Id }).ToArray())
                    }).ToArray()),
                    ["playerData"] = data
                };
            });
            Add("LikeProfile", (p, a) =>
            {
                Player who = ProfileOwner(int.Parse(Str(a, 0, "playerId")));
                if (who != p && !who.ProfileLikers.Any(l => l.playerId == p.Id))
                {
                    who.ProfileLikers.Add((p.Id, DateTime.UtcNow));
                    who.Data["profilLikes"] = (int)Num(who.Data["profilLikes"]) + 1;
                }
                return null;
            });
            Add("GetProfileLikes", (p, a) => Likers(ProfileOwner(int.Parse(Str(a, 0, "playerId"))).ProfileLikers));
            Add("LikeCreation", (p, a) =>
            {
                Player.Creation c = FindCreation(Str(a, 0, "creationId"));
                if (!c.Likers.Any(l => l.playerId == p.Id)) c.Likers.Add((p.Id, DateTime.UtcNow));
                return null;
            });
            Add("CommentCreation", (p, a) =>
            {
                FindCreation(Str(a, 0, "creationId")).Comments.Add((p.Id, Str(a, 1, "comment"), DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
                return null;
            });
            Add("GetCreationLikes", (p, a) => Likers(FindCreation(Str(a, 0, "creationId")).Likers));
            Add("GetInvitedFriends", (p, a) => new JsonObject { ["friends"] = new JsonArray(p.Invited.Select(n => (JsonNode)n).ToArray()), ["information"] = "" });
            Add("UpdateMultifriendselector", (p, a) =>
            {
                var names = (Arg(a, 2, "invitedNames") as JsonArray ?? new JsonArray()).Select(n => (string)n).ToList();
                var fresh = names.Where(n => !p.Invited.Contains(n)).Distinct().ToList();
                var already = names.Where(n => p.Invited.Contains(n)).ToList();
                p.Invited.AddRange(fresh);
                int energy = fresh.Count * (int)Num(Global["fb_invite_energy"]);
                p.Energy += energy;
                return new JsonObject
                {
                    ["information"] = energy > 0 ? "rewardGranted." + energy : "noReward", ["totalInvSend"] = p.Invited.Count,
                    ["friendsInvited"] = new JsonArray(fresh.Select(n => (JsonNode)n).ToArray()), ["alredyInvited"] = new JsonArray(already.Select(n => (JsonNode)n).ToArray())
                };
            });
        }

        // ---- login ----

        JsonNode LoginAs(string login, JsonArray a)
        {
            Player p;
            bool created = !Players.TryGetValue(login, out p);
            if (created)
            {
                p = new Player { Id = nextPlayerId++, Login = login, AuthId = Guid.NewGuid().ToString("N"), Data = NewPlayer.DeepClone().AsObject() };
                p.Data["id"] = p.Id;
                // Only an account with a Facebook login has the Facebook reward (a device player earns it by ConnectAccount).
                if (!login.StartsWith("facebook:")) p.Data["rewards"].AsArray().Remove(FacebookReward(p));
                p.NextTimedGift = DateTime.UtcNow.AddSeconds(Num(NewPlayer["timedGift"]?["secondsLeft"]));
                p.NextCards = DateTime.UtcNow;
                Players[login] = p;
            }
            p.Language = Str(a, 1, "language");
            p.DeviceModel = a.Count > 2 ? Str(a, 2, "deviceModel") : null;
            p.Os = a.Count > 3 ? Str(a, 3, "os") : null;
            p.Platform = a.Count > 4 ? Str(a, 4, "platform") : null;
            // A new session for this login; the account's other sessions are superseded.
            if (session != null) Sessions.Remove(session);
            foreach (string other in Sessions.Where(s => s.Value == p).Select(s => s.Key).ToList())
            {
                Sessions.Remove(other);
                superseded.Add(other);
            }
            session = Guid.NewGuid().ToString("N");
            Sessions[session] = p;
            Current = p;
            Tick(p);
            return new JsonObject { ["authId"] = p.AuthId, ["player"] = p.Snapshot(), ["newAccount"] = created, ["gameId"] = "1" };
        }

        /// <summary>The player's Facebook reward row, if it has one.</summary>
        static JsonObject FacebookReward(Player p) => p.Data["rewards"].AsArray().OfType<JsonObject>().FirstOrDefault(r => (string)r["name"] == "facebook");

        /// <summary>The model's reward for connecting Facebook (coins, energy, stars), given once: the row is claimed.</summary>
        void GiveFacebookReward(Player p, JsonObject reward)
        {
            p.Coins += Num(Global["fb_connect_sc"]);
            p.Energy += Num(Global["fb_connect_energy"]);
            p.Data["stars"] = p.Stars + (int)Num(Global["fb_connect_stars"]);
            reward["state"] = "claimed";
        }

        /// <summary>Meters move with time as the model's settings say: energy refills up to max_spin_number, food and play run down to 0.</summary>
        void Tick(Player p)
        {
            DateTime now = DateTime.UtcNow;
            JsonNode w = Settings["wheel_settings"];
            TickMeter(p, "energy", Num(w?["replenish_time_spin"]), Num(w?["replenish_amount_spin"]), Num(w?["max_spin_number"]), now);
            TickMeter(p, "food", Num(Global["deplenish_food"]?["time"]), -Num(Global["deplenish_food"]?["value"]), 0, now);
            TickMeter(p, "play", Num(Global["deplenish_fun"]?["time"]), -Num(Global["deplenish_fun"]?["value"]), 0, now);
        }

        static void TickMeter(Player p, string meter, double period, double delta, double limit, DateTime now)
        {
            JsonNode m = p.Data["meters"]?[meter];
            if (m == null || period <= 0) return;
            DateTime next;
            if (!p.NextTick.TryGetValue(meter, out next)) next = now.AddSeconds(period);
            for (; next <= now; next = next.AddSeconds(period))
            {
                double v = Num(m["value"]);
                if (delta > 0 && v < limit) m["value"] = Math.Min(limit, v + delta);
                if (delta < 0 && v > limit) m["value"] = Math.Max(limit, v + delta);
            }
            p.NextTick[meter] = next;
            m["nextUpdate"] = Math.Max(1, (int)Math.Ceiling((next - now).TotalSeconds));
        }

        // ---- model lookups ----

        static readonly string[] Parts = { "head", "body", "legs", "thingy", "island", "skin" };
        static readonly string[] Rarities = { "pretty", "beautiful", "gorgeous" };

        JsonObject Settings => Model["settings"].AsObject();
        JsonObject Global => Model["settings"]["global_settings"].AsObject();
        IEnumerable<JsonObject> Animals => Model["content"]["animals"].AsArray().OfType<JsonObject>();
        IEnumerable<JsonObject> Items => Model["content"]["global_upgrades"].AsArray().OfType<JsonObject>();
        IEnumerable<JsonObject> Contests => Model["beautycontest"]["contest_content"].AsArray().OfType<JsonObject>();
        IEnumerable<JsonObject> Packages => Settings["packages"].AsArray().OfType<JsonObject>();
        IEnumerable<JsonObject> FakePets => (Model["fakepets"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        // A fake pet's id, from -2 down: -1 is the game's "no friend picked" (PlayerPartySelector.SendForParty).
        static int FakeId(int index) => -(index + 2);
        static int ItemId(JsonObject item) => (int)Num(item["unique_id"]);

        JsonObject Animal(string id) =>
            Animals.FirstOrDefault(x => string.Equals((string)x["animal_id"], id, StringComparison.OrdinalIgnoreCase)) ?? throw new RpcError(GameRule, "unknown pet " + id);

        /// <summary>The entry of a per-level list (animal_order) for a level: exact, else the highest below, else the first.</summary>
        static JsonObject ByOrder(JsonNode list, int level)
        {
            var all = (list as JsonArray ?? new JsonArray()).OfType<JsonObject>().OrderBy(x => Num(x["animal_order"])).ToList();
            return all.LastOrDefault(x => Num(x["animal_order"]) <= level) ?? all.FirstOrDefault();
        }

        int UpgradePrice(Player p, string part, int level)
        {
            JsonObject order = ByOrder(Model["prices"]?["pet_order"], p.Level);
            JsonObject row = (order?["pet_level"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().FirstOrDefault(x => (int)Num(x["item_level"]) == level);
            return (int)Num(row?[part]);
        }

        T Pick<T>(IList<T> list, Func<T, double> weight)
        {
            if (list.Count == 0) return default(T);
            double total = list.Sum(weight), r = Rng.NextDouble() * total;
            foreach (T x in list)
                if ((r -= weight(x)) < 0) return x;
            return list[list.Count - 1];
        }

        /// <summary>A shared item (not a skin) by the model's probabilities.</summary>
        JsonObject RollItem(Func<JsonObject, bool> filter) =>
            Pick(Items.Where(x => (string)x["type"] != "skin" && filter(x)).ToList(), x => Math.Max(0.0001, Num(x["probability"])));

        JsonObject OwnedItem(Player p, int id)
        {
            if (p.SharedItems[id.ToString()] == null) throw new RpcError(GameRule, "item not owned");
            return Items.FirstOrDefault(x => ItemId(x) == id) ?? throw new RpcError(GameRule, "unknown item");
        }

        static int ItemLevel(Player p, int id) => (int)Num(p.Data["sharedItemsLevels"]?[id.ToString()]);

        JsonObject LevelInfo(JsonObject item, int level) =>
            Model["itemlevel"]?["rarityLevels"]?[(string)item["rarity"] ?? "pretty"]?["levelArray"]?[level.ToString()] as JsonObject;

        static JsonObject OwnedClothes(Player p, string pet) => p.Clothes(pet) ?? throw new RpcError(GameRule, "pet not owned: " + pet);

        void GivePet(Player p, string pet)
        {
            int skin = (int)Num(Animal(pet)["basic_skin_id"]);
            if (p.Clothes(pet) == null)
                p.Data["clothes"][pet] = new JsonObject { ["head"] = 0, ["body"] = 0, ["legs"] = 0, ["thingy"] = 0, ["island"] = 0, ["skin"] = skin };
            if (skin != 0 && p.SharedItems[skin.ToString()] == null) p.SharedItems[skin.ToString()] = 1;
            p.Data["pet"] = pet;
        }

        static void Pay(Player p, int price)
        {
            if (price < 0) price = 0;
            if (p.Coins < price) throw new RpcError(GameRule, "not enough coins");
            p.Coins -= price;
        }

        // ---- gifts and packages ----

        JsonObject GiftLevel(string giftId, int level)
        {
            var levels = (Model["gifts"]?["gift_type"]?[giftId]?["levels"] as JsonArray ?? throw new RpcError(GameRule, "unknown gift " + giftId))
                         .OfType<JsonObject>().OrderBy(x => Num(x["lvl"])).ToList();
            return levels.LastOrDefault(x => Num(x["lvl"]) <= level) ?? levels.First();
        }

        int Roll(JsonNode range) => range == null ? 0 : Rng.Next((int)Num(range["min"]), (int)Num(range["max"]) + 1);

        /// <summary>A PlayerData.Gift: coins and energy in the model's ranges, cards with the minimal amounts of each rarity.</summary>
        JsonObject RollGift(Player p, string giftId)
        {
            JsonObject g = GiftLevel(giftId, p.Level);
            var cards = new JsonObject();
            JsonNode si = g["shared_items"];
            int count = (int)Num(si?["items_count"]), given = 0;
            void Give(JsonObject item)
            {
                if (item == null) return;
                string k = ItemId(item).ToString();
                cards[k] = (int)Num(cards[k]) + 1;
                given++;
            }
            foreach (var kv in si?["minimal_amounts"] as JsonObject ?? new JsonObject())
                for (int i = 0; i < (int)Num(kv.Value); i++) Give(RollItem(x => (string)x["rarity"] == kv.Key));
            while (given < count) Give(RollItem(x => true));
            return new JsonObject { ["modelId"] = giftId, ["sc"] = Roll(g["sc"]), ["energy"] = Roll(g["energy"]), ["sharedItems"] = cards };
        }

        static void ApplyGift(Player p, JsonNode gift)
        {
            if (gift == null) return;
            p.Coins += Num(gift["sc"]);
            p.Energy += Num(gift["energy"]);
            foreach (var kv in gift["sharedItems"] as JsonObject ?? new JsonObject())
                p.AddItem(int.Parse(kv.Key), (int)Num(kv.Value));
        }

        static JsonNode GrantGift(Player p, string field)
        {
            if (p.Data[field] == null) throw new RpcError(GameRule, "no gift to open");
            ApplyGift(p, p.Data[field]);
            p.Data[field] = null;
            return p.Snapshot();
        }

        JsonObject FindPackage(string id) =>
            id == null ? null : Packages.FirstOrDefault(x => new[] { "unique_id", "gplay_id", "ios_id", "itunesId" }.Any(f => (string)x[f] == id));

        /// <summary>Credits a package's contents (coins, energy, or the golden gift) and marks its registered payments paid.</summary>
        void Credit(Player p, JsonObject pkg)
        {
            string type = ((string)pkg["type"] ?? "").ToUpperInvariant();
            JsonObject amount = (pkg["amounts"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .FirstOrDefault(x => (string)x["level"] == "all" || (string)x["level"] == p.Level.ToString());
            double q = Num(amount?["quantity"]);
            if (type == "SC") p.Coins += q;
            else if (type == "ENERGY") p.Energy += q;
            else if (type == "GIFT") p.Data["hcGift"] = RollGift(p, (string)pkg["unique_id"]);
            foreach (Player.Payment pay in p.Payments.Where(x => !x.Paid && FindPackage(x.ProductId) == pkg)) pay.Paid = true;
        }

        JsonNode Claim(Player p, string productId)
        {
            JsonObject pkg = FindPackage(productId);
            if (pkg != null) Credit(p, pkg);
            return new JsonObject { ["playerData"] = p.Snapshot(), ["success"] = pkg != null, ["error_msg"] = pkg != null ? "" : "unknown product " + productId };
        }

        static JsonNode Product(JsonObject pkg)
        {
            int index = (int)Num(pkg["index"]);
            decimal usd = index == 1 ? 0.99m : index == 2 ? 4.99m : index == 3 ? 9.99m : index == 4 ? 19.99m : 0m;
            return new JsonObject
            {
                ["id"] = (string)pkg["unique_id"], ["title"] = (string)pkg["title"], ["description"] = (string)pkg["title"],
                ["price"] = usd.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "$", ["currency"] = "USD",
                ["countryCode"] = "US", ["amount"] = usd, ["micros"] = (long)(usd * 1000000)
            };
        }

        // ---- contests ----

        /// <summary>Seconds to the end of the contest's current period: a day, or a week for a "long" contest.</summary>
        static int SecondsLeft(JsonObject contest)
        {
            long period = (string)contest["duration"] == "long" ? 7 * 86400 : 86400;
            return (int)(period - DateTimeOffset.UtcNow.ToUnixTimeSeconds() % period);
        }

        static void JoinContest(Player p, string pet, int contestId, int seconds)
        {
            p.InContest.Add((pet, contestId, DateTime.UtcNow.AddSeconds(seconds)));
            p.Creations.Add(new Player.Creation { Id = p.Id + "." + (p.Creations.Count + 1), Pet = pet, ContestId = contestId, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
        }

        /// <summary>A BeautyContestResponse: three pairs from the other players and the model's fake pets.</summary>
        JsonNode Contest(Player p)
        {
            JsonObject c = Pick(Contests.Where(x => (string)x["duration"] != "tutorial").ToList(), x => 1) ?? Contests.First();
            var pool = Players.Values.Distinct().Where(x => x != p && x.Clothes(x.Pet) != null)
                .Select(x => new JsonObject { ["id"] = x.Id, ["name"] = x.Name, ["stars"] = x.Stars, ["isFriend"] = true,
                                             ["pet"] = new JsonObject { ["pet"] = x.Pet, ["clothes"] = x.Clothes(x.Pet).DeepClone() } })
                .Concat(FakePets.Select((f, i) => new JsonObject { ["id"] = FakeId(i), ["name"] = (string)f["name"], ["stars"] = (int)Num(f["stars"]), ["isFriend"] = false,
                                             ["pet"] = new JsonObject { ["pet"] = (string)f["pet"], ["clothes"] = f["clothes"]?.DeepClone() } }))
                .OrderBy(x => Rng.Next()).ToList();
            var pairs = new JsonArray();
            for (int i = 0; pool.Count > 0 && i < 3; i++)
                pairs.Add(new JsonObject { ["pet1"] = pool[(2 * i) % pool.Count].DeepClone(), ["pet2"] = pool[(2 * i + 1) % pool.Count].DeepClone() });
            return new JsonObject { ["contestId"] = (int)Num(c["id"]), ["modelId"] = (int)Num(c["modelId"]), ["topic"] = (string)c["topic"], ["pairs"] = pairs };
        }

        // ---- friends ----

        /// <summary>Friends: the other players on this server (once, though a connected account logs in by device and by Facebook), then the model's fake pets (negative ids).</summary>
        IEnumerable<JsonObject> Friends(Player me) =>
            Players.Values.Distinct().Where(x => x != me).OrderBy(x => x.Id)
                .Select(x => new JsonObject { ["name"] = x.Name, ["id"] = x.Id, ["stars"] = x.Stars.ToString(), ["facebookId"] = "", ["realFriend"] = true })
                .Concat(FakePets.Select((f, i) => new JsonObject { ["name"] = (string)f["name"], ["id"] = FakeId(i), ["stars"] = ((int)Num(f["stars"])).ToString(), ["facebookId"] = "", ["realFriend"] = false }));

        int PartyReward(Player p)
        {
            JsonNode party = ByOrder(Model["prices"]?["rewards"], p.Level)?["party"];
            return (int)Num(party);
        }

        JsonNode PartyFriends(Player p)
        {
            int reward = PartyReward(p);
            // The players a party can fetch with GetFriend; with none, the game adds its own tutorial friend (PlayerPartySelector.InflateWithFriends).
            var list = Friends(p).Where(f => (bool)f["realFriend"]).ToList();
            foreach (JsonObject f in list) f["cashReward"] = reward;
            return new JsonObject { ["friends"] = new JsonArray(list.ToArray()) };
        }

        /// <summary>A player's data, or a fake pet's (negative id).</summary>
        JsonNode FriendData(int id) => ProfileOwner(id).Snapshot();

        /// <summary>The model's fake pets as players, by id, kept apart from Players (not logged in, not in the players' lists).</summary>
        readonly Dictionary<int, Player> fakePlayers = new Dictionary<int, Player>();

        /// <summary>A profile's owner: a player, or a fake pet (negative id), made once as a new player wearing its name, pet and clothes and kept, likes and all.</summary>
        Player ProfileOwner(int id)
        {
            Player who = Players.Values.FirstOrDefault(x => x.Id == id);
            if (who != null || fakePlayers.TryGetValue(id, out who)) return who;
            JsonObject fake = id < 0 ? FakePets.ElementAtOrDefault(-id - 2) : null;
            if (fake == null) throw new RpcError(GameRule, "unknown player");
            JsonObject d = NewPlayer.DeepClone().AsObject();
            d["id"] = id;
            d["name"] = (string)fake["name"];
            d["stars"] = (int)Num(fake["stars"]);
            d["pet"] = (string)fake["pet"];
            d["clothes"] = new JsonObject { [(string)fake["pet"]] = fake["clothes"]?.DeepClone() };
            return fakePlayers[id] = new Player { Id = id, Data = d };
        }

        Player.Creation FindCreation(string id) =>
            Players.Values.SelectMany(x => x.Creations).FirstOrDefault(c => c.Id == id) ?? throw new RpcError(GameRule, "unknown creation");

        JsonNode Likers(List<(int playerId, DateTime at)> likers) =>
            new JsonArray(likers.Select(l => (Players.Values.FirstOrDefault(x => x.Id == l.playerId), l.at)).Where(l => l.Item1 != null)
                .Select(l => (JsonNode)new JsonObject
                {
                    ["name"] = l.Item1.Name, ["id"] = l.Item1.Id, ["stars"] = l.Item1.Stars.ToString(), ["facebookId"] = "", ["realFriend"] = true,
                    ["timestamp"] = new DateTimeOffset(l.at).ToUnixTimeSeconds().ToString()
                }).ToArray());
    }
}
