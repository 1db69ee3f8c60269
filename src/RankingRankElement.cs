/*
 * Shows a player's ranking history in a dynamic scroll laid out along one axis. Init parses each
 * history string into a Data entry, sorts the entries by rank, hands them to slotsManager and
 * shows a blank message when there are none. The arrow buttons page through the slots, and each
 * Data fills an OldRankElement on the slot object it is given.
 */
using Chui;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankingRankElement : ProfileElement
{
    public class Data : DynamicScrollData
    {
        public int rank;
        public int points;
        public string date;

        /// <summary>
        /// Expects at least three ';'-separated fields. The first two go through int.Parse as rank
        /// and points, and the third is kept as date. For example, fields 4 and 250 give rank 4 and
        /// points 250. A non-numeric field makes int.Parse throw.
        /// </summary>
        public Data(string informationsToSplit)
        {
            string[] informationsList = informationsToSplit.Split(';');
            this.rank = int.Parse(informationsList[0]);
            this.points = int.Parse(informationsList[1]);
            this.date = informationsList[2];
        }

        public override void setOnGameObject(GameObject toSet)
        {
            OldRankElement rankElement = toSet.GetComponent<OldRankElement>();
            if (rankElement != null)
            {
                rankElement.Init(points, rank, date);
            }
        }

        /// <summary>
        /// Reports every other data item as equal.
        /// </summary>
        public override bool equals(DynamicScrollData check)
        {
            return true;
        }
    }

    public override void Init(ProfileInformationResponse informations)
    {
        slotsManager.itemManager.setElementPutAxis(false, 200f);

        Data[] rankingList = getAllFromProfileInformation(informations);
        slotsManager.InitializeWithItems(rankingList, 1200f, CheckButtonsVisiblity);
        if (rankingList.Length == 0)
        {
            // An empty rankingHistory leaves the scroll with no items and shows the localized
            // blank text instead.
            blankText.text = @_.lockit.Get("user_profile_ranking_blank", @_.language);
        }
        else
        {
            blankText.text = string.Empty;
        }
        CheckButtonsVisiblity();
        Util.GetEventHandlers(leftArrow).onClicked.Set((delegate(TouchInfo d)
        {
            slotsManager.goToNextPair(DynamicSlots.Dir.RIGHT);
            return true;
        }));

        Util.GetEventHandlers(rightArrow).onClicked.Set((delegate(TouchInfo d)
        {
            slotsManager.goToNextPair(DynamicSlots.Dir.LEFT);
            return true;
        }));
    }

    public Data[] getAllFromProfileInformation(ProfileInformationResponse informations)
    {
        List<string> rankingData = informations.rankingHistory;
        List<Data> rankingList = new List<Data>();
        foreach (string rankElement in rankingData)
        {
            rankingList.Add(new Data(rankElement));
        }
        // The difference gives ascending rank: rank 1 sorts before rank 3, since 1 - 3 is -2.
        rankingList.Sort(delegate(Data bob, Data alice)
        {
            return bob.rank - alice.rank;
        });
        return rankingList.ToArray();
    }
}
