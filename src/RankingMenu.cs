using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ranking window: the player and the friends, ordered by stars. The backend has no ranking
/// call, so the list is built from the friends list and the player's own data.
/// </summary>
public class RankingMenu : MonoBehaviour
{
    public PetButton closeButton;
    public DynamicScroll masterScroll;

    /// <summary>
    /// openedFrom names the opener ("minigame", "mypets"); playerId marks that player's row, the
    /// local player's when null.
    /// </summary>
    public void Init(string openedFrom, string playerId = null)
    {
        string marked = playerId ?? _.player.id.ToString();
        closeButton.OnClicked.Set(ti =>
        {
            _.windowManager.CloseWindow(gameObject);
            return true;
        });
        _.endpoints.GetFriends((FriendsResponse cb) =>
        {
            masterScroll.Init(BuildRanking(cb.friends, marked), 270);
        });
    }

    private RankingData[] BuildRanking(List<Friend> friends, string marked)
    {
        List<RankingPlayer> players = new List<RankingPlayer>();
        List<bool> realFriends = new List<bool>();
        bool meListed = false;
        if (friends != null)
        {
            foreach (Friend friend in friends)
            {
                meListed |= friend.id == _.player.id;
                players.Add(new RankingPlayer
                {
                    id = friend.id.ToString(),
                    name = friend.name,
                    points = friend.stars,
                    facebookId = friend.facebookId
                });
                realFriends.Add(friend.realFriend);
            }
        }
        if (!meListed)
        {
            PlayerData playerData = _.player.playerData;
            players.Add(new RankingPlayer
            {
                id = playerData.id.ToString(),
                name = playerData.name,
                points = playerData.stars.ToString(),
                facebookId = _.fb.IsLoggedIn ? "me" : null,
                pet = _.player.Pet,
                clothes = _.player.CurrentClothes
            });
            realFriends.Add(false);
        }

        List<RankingData> rows = new List<RankingData>();
        for (int i = 0; i < players.Count; i++)
        {
            rows.Add(new RankingData(players[i], 0, realFriends[i], players[i].id == marked));
        }
        // Most stars first; rows without points (score -1) go last.
        rows.Sort((bob, alice) => alice.score.CompareTo(bob.score));
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].rankingNumber = i + 1;
        }
        return rows.ToArray();
    }
}
