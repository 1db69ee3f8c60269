// Stand-in for the game's backend server: one player's state, kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A player on the stand-in server: the PlayerData the game reads, plus what the server keeps beside it.</summary>
    public class Player
    {
        public int Id;
        /// <summary>"device:ID" or "facebook:TOKEN".</summary>
        public string Login;
        public string AuthId;
        /// <summary>The PlayerData object as the game deserializes it (field names as in src/PlayerData.cs).</summary>
        public JsonObject Data;

        public string Language, DeviceModel, Os, Platform, PushId, PushToken;
        public DateTime NextTimedGift, NextCards;
        /// <summary>When each timed meter (energy, food, play) moves next.</summary>
        public Dictionary<string, DateTime> NextTick = new Dictionary<string, DateTime>();
        public DateTime? LastHello;
        /// <summary>Pets sent to beauty contests: pet, contest id, end time.</summary>
        public List<(string pet, int contestId, DateTime ends)> InContest = new List<(string, int, DateTime)>();
        public List<string> Invited = new List<string>();
        public List<(int playerId, DateTime at)> ProfileLikers = new List<(int, DateTime)>();
        public List<Creation> Creations = new List<Creation>();
        /// <summary>Payments registered through RegisterPayment; paid once the package is credited, reported once by PaymentPoke.</summary>
        public List<Payment> Payments = new List<Payment>();
        /// <summary>Rewarded ads the ad network reported watched, not yet credited by PaymentPoke.</summary>
        public int AdViews;
        /// <summary>Whether a spin's reply has asked for the contest tutorial, which it does once.</summary>
        public bool BcTutorialStarted;

        public class Creation
        {
            public string Id, Pet;
            public int ContestId;
            public long Timestamp;
            public List<(int playerId, DateTime at)> Likers = new List<(int, DateTime)>();
            /// <summary>Comments on the photo: who wrote what, when (unix seconds).</summary>
            public List<(int playerId, string text, long at)> Comments = new List<(int, string, long)>();
        }

        public class Payment
        {
            public string TxId, ProductId;
            public bool Paid, Reported;
        }

        public double Meter(string name) => Server.Num(Data["meters"]?[name]?["value"]);
        public void SetMeter(string name, double value) => Data["meters"][name]["value"] = value;
        public double Coins { get => Meter("softCurrency"); set => SetMeter("softCurrency", value); }
        public double Energy { get => Meter("energy"); set => SetMeter("energy", value); }
        public double Food { get => Meter("food"); set => SetMeter("food", value); }
        public double Play { get => Meter("play"); set => SetMeter("play", value); }
        public bool TutorialFinished => Data["tutorialFinished"]?.GetValue<bool>() == true;
        public string Name => (string)Data["name"];
        public string Pet => (string)Data["pet"];
        public int Stars => (int)Server.Num(Data["stars"]);
        /// <summary>Level as the game counts it: owned pets + 1.</summary>
        public int Level => (int)Server.Num(Data["ownedPets"]) + 1;
        public JsonObject SharedItems => Data["sharedItems"].AsObject();
        public int Cards(int itemId) => (int)Server.Num(SharedItems[itemId.ToString()]);

        /// <summary>Adds cards of a shared item and marks it new.</summary>
        public void AddItem(int itemId, int count = 1)
        {
            string key = itemId.ToString(CultureInfo.InvariantCulture);
            SharedItems[key] = Cards(itemId) + count;
            JsonArray fresh = Data["newSharedItems"].AsArray();
            foreach (JsonNode n in fresh)
                if ((string)n == key) return;
            fresh.Add(key);
        }

        public JsonObject Clothes(string pet) => Data["clothes"]?[pet] as JsonObject;

        /// <summary>A copy of the data with the timers brought up to now.</summary>
        public JsonObject Snapshot()
        {
            DateTime now = DateTime.UtcNow;
            JsonObject tg = Data["timedGift"] as JsonObject;
            if (tg != null && tg["hasGift"]?.GetValue<bool>() != true)
                tg["secondsLeft"] = Math.Max(0, (int)Math.Ceiling((NextTimedGift - now).TotalSeconds)); // rounded up: 0 means the gift is due
            Data["secondsToNewCards"] = Math.Max(0, (int)(NextCards - now).TotalSeconds);
            // The daily ad limit counts today's ads (UTC) only: earlier days' are dropped.
            long today = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 * 86400;
            if (Data["watchedCommercials"] is JsonArray ads)
                foreach (JsonNode t in ads.Where(t => Server.Num(t) < today).ToList()) ads.Remove(t);
            return Data.DeepClone().AsObject();
        }
    }
}
