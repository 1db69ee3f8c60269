/*
 * Shows up to six of the player's shared items, highest pointsCount first, in a slot carousel.
 * Init builds the card data, passes it to slotsManager along with a callback that rechecks arrow
 * visibility, and wires both arrows to page through pairs of slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BestItemsElement : ProfileElement
{
    public override void Init(ProfileInformationResponse informations)
    {
        slotsManager.InitializeWithItems(getAllItemsData(informations.playerData).ToArray(),638,()=>CheckButtonsVisiblity());
        // Visibility is checked once right away, and the callback handles later changes.
        CheckButtonsVisiblity();

        leftArrow.GetEventHandlers().onClicked.Set((Chui.TouchInfo d) => { slotsManager.goToNextPair(DynamicSlots.Dir.RIGHT); return true; });
        rightArrow.GetEventHandlers().onClicked.Set((Chui.TouchInfo d) => { slotsManager.goToNextPair(DynamicSlots.Dir.LEFT); return true; });
    }

    public List<CardElement.Data> getAllItemsData(PlayerData playerData)
    {
        List<CardElement.Data> list = new List<CardElement.Data>();
        foreach(KeyValuePair<string,int> pair in playerData.sharedItems)
        {
            // Keys are item ids stored as strings. A non-numeric key makes int.Parse throw, and
            // negative ids are skipped.
            if(int.Parse(pair.Key)>=0)
                list.Add(new CardElement.Data(int.Parse(pair.Key), playerData));
        }
        // Subtracting bob's points from alice's sorts in descending order, so counts 5, 9, 2 end
        // up as 9, 5, 2 before the cap of six is applied.
        list.Sort((CardElement.Data bob, CardElement.Data alice) => { return alice.pointsCount - bob.pointsCount; } );

        if (list.Count > 6) return list.GetRange(0, 6);
        return list;
    }
    
}
