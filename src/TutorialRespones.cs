/*
 * Produces scripted server responses for each step of a tutorial, so the client gets fixed results
 * instead of live ones. GetTutorialResponse maps a step to a response object. For spin and shop
 * steps it first calls ApplyChangesToPlayerData on _.player.playerData, which routes an action
 * string to one of the Apply* methods. It then reports the amount through GetSCRewardByCode or a
 * Get*Reward method, so the applied and reported amounts come from the same source. The beauty
 * contest step builds its contestants from the parallel static lists at the top.
 */
using System.Collections.Generic;

public class TutorialRespones
{
    /// <summary>
    /// petNames, petListContest, starsBCContest and clothesForBc are parallel lists read at the
    /// same index by GetPetForBc, so they must keep the same length and order; for example, index 1
    /// yields "Jimmy", "bunny", 156 and the second ClothesModel.
    /// </summary>
    private static List<string> petNames = new List<string> { "Sophie", "Jimmy", "Kate", "Bruce", "Nick", "Ann" };
    public static List<string> petListContest = new List<string> { "cat", "bunny", "dog", "cat", "bunny", "dog" };
    private static List<int> starsBCContest = new List<int> { 46, 156, 85, 67, 177, 78 };

    /// <summary>
    /// Each entry here belongs to the contestant at the same position in petNames, so reordering
    /// one list without the others mismatches outfits and pets.
    /// </summary>
    public static List<ClothesModel> clothesForBc = new List<ClothesModel>
    {
        new ClothesModel(105, 37,38,51,0,0), new ClothesModel(60, 61, 62, 63, 0, 0), new ClothesModel(64, 65, 66, 67, 0, 0), new ClothesModel(24, 25, 26, 27, 0, 0), new ClothesModel(84, 85, 86, 87, 0, 0), new ClothesModel(100, 101, 102, 103, 0, 0)
    };

    /// <summary>
    /// Steps that only break fall through to the empty ServerResponse at the end; the other steps
    /// return a specific subclass. Each call to a spin or shop step runs ApplyChangesToPlayerData
    /// again, so repeating a step applies its change again.
    /// </summary>
    public static ServerResponse GetTutorialResponse(MiniGameTutorial.TutorialEnum tutorialStep)
    {
        switch (tutorialStep)
        {
            case MiniGameTutorial.TutorialEnum.Start:
                break;
            case MiniGameTutorial.TutorialEnum.TutorialBundleLoaded:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin1:
                SpinResponse spinFirst = new SpinResponse();
                spinFirst.action = "sc3";
                // "sc3" resolves to wheel_sc_big. The same code goes to GetSCRewardByCode below,
                // so scDiffrence equals the amount just added, both read from the wheel price for
                // the player's current level.
                spinFirst.playerData = ApplyChangesToPlayerData(_.player.playerData,"sc3");
                spinFirst.contestants = null;
                spinFirst.startBcTutorial = false;
                spinFirst.scDiffrence = GetSCRewardByCode("sc3");
                return spinFirst;
            case MiniGameTutorial.TutorialEnum.EndSpin1:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin2:
                SpinResponse spinSec = new SpinResponse();
                spinSec.action = "sc4";
                // "sc4" resolves to wheel_sc_large in GetSCRewardByCode.
                spinSec.playerData = ApplyChangesToPlayerData(_.player.playerData, "sc4");
                spinSec.contestants = null;
                spinSec.startBcTutorial = false;
                spinSec.scDiffrence = GetSCRewardByCode("sc4");
                return spinSec;
            case MiniGameTutorial.TutorialEnum.EndSpin2:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin3:
                SpinResponse spinThird = new SpinResponse();
                spinThird.action = "sc2";
                // "sc2" resolves to wheel_sc_medium, which is also used by the fourth, sixth and
                // ninth spins.
                spinThird.playerData = ApplyChangesToPlayerData(_.player.playerData, "sc2");
                spinThird.contestants = null;
                spinThird.startBcTutorial = false;
                spinThird.scDiffrence = GetSCRewardByCode("sc2");
                return spinThird;
            case MiniGameTutorial.TutorialEnum.EndSpin3:
                break;
            case MiniGameTutorial.TutorialEnum.ShowFunBar:
                break;
            case MiniGameTutorial.TutorialEnum.ShowTapPetHelper:
                break;
            case MiniGameTutorial.TutorialEnum.PettingStarted:
                PeThePetReposnse peThePet = new PeThePetReposnse();
                // The petting step returns the current player data as it is and only reports the
                // play amount from the global settings in playDiffrence.
                peThePet.playerData = _.player.playerData;
                peThePet.playDiffrence = GetPlayReward();
                return peThePet;
            case MiniGameTutorial.TutorialEnum.PettingEnded:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin4:
                SpinResponse spinFourth = new SpinResponse();
                spinFourth.action = "sc2";
                spinFourth.playerData = ApplyChangesToPlayerData(_.player.playerData, "sc2");
                spinFourth.contestants = null;
                spinFourth.startBcTutorial = false;
                spinFourth.scDiffrence = GetSCRewardByCode("sc2");
                return spinFourth;
            case MiniGameTutorial.TutorialEnum.EndSpin4:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin5:
                SpinResponse spinFifth = new SpinResponse();
                spinFifth.action = "food";
                spinFifth.playerData = _.player.playerData;
                spinFifth.contestants = null;
                spinFifth.startBcTutorial = false;
                // foodDiffrence carries GetFoodReward, which reads the global play_fun setting.
                spinFifth.foodDiffrence = GetFoodReward();
                return spinFifth;
            case MiniGameTutorial.TutorialEnum.EndSpin5:
                break;
            case MiniGameTutorial.TutorialEnum.ShowFoodHelper:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin6:
                SpinResponse spinSixth = new SpinResponse();
                spinSixth.action = "sc2";
                spinSixth.playerData = ApplyChangesToPlayerData(_.player.playerData, "sc2");
                spinSixth.contestants = null;
                spinSixth.startBcTutorial = false;                
                spinSixth.scDiffrence = GetSCRewardByCode("sc2");
                return spinSixth;
            case MiniGameTutorial.TutorialEnum.EndSpin6:
                break;
            case MiniGameTutorial.TutorialEnum.OpenShopHelper:
                break;
            case MiniGameTutorial.TutorialEnum.ShopOpened:
                SharedItemReponse buyResponse = new SharedItemReponse();
                // "buyItem" subtracts the cost of the level 1 Head upgrade; sharedItemId is
                // returned as an empty list rather than null.
                buyResponse.playerData = ApplyChangesToPlayerData(_.player.playerData,"buyItem");
               buyResponse.sharedItemId = new List<int>();
               return buyResponse;
            case MiniGameTutorial.TutorialEnum.ItemBought:
                break;
            case MiniGameTutorial.TutorialEnum.ShopClosed:
                break;
            case MiniGameTutorial.TutorialEnum.ShowNamePopup:
                break;
            case MiniGameTutorial.TutorialEnum.NameChosen:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin7:
                SpinResponse spinSeventh= new SpinResponse();
                spinSeventh.action = "energy";
                // The energy meter is raised by the fixed value of 5 from GetEnergyReward, and
                // energyDiffrence reports that same 5.
                spinSeventh.playerData = ApplyChangesToPlayerData(_.player.playerData,"energy");
                spinSeventh.contestants = null;
                spinSeventh.startBcTutorial = false;
                spinSeventh.energyDiffrence= GetEnergyReward();
                return spinSeventh;
            case MiniGameTutorial.TutorialEnum.EndSpin7:
                break;
            case MiniGameTutorial.TutorialEnum.PartyHelperPopup:
                break;
            case MiniGameTutorial.TutorialEnum.PartyPopup:
                PartyFriendsResponse party = new PartyFriendsResponse();
                // The party popup gets an empty friends list rather than null.
                party.friends = new List<PartyFriend>();
                return party;
            case MiniGameTutorial.TutorialEnum.PartyStarted:
                break;
            case MiniGameTutorial.TutorialEnum.PartyEnded:
                break;
            case MiniGameTutorial.TutorialEnum.ShowGift:
                break;
            case MiniGameTutorial.TutorialEnum.GiftShopOpened:
                break;
            case MiniGameTutorial.TutorialEnum.GiftOpened:
                break;
            case MiniGameTutorial.TutorialEnum.CloseGiftShop:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin8:
                SpinResponse spinEight = new SpinResponse();
                spinEight.action = "party";
                spinEight.playerData = _.player.playerData;
                spinEight.contestants = null;
                spinEight.startBcTutorial = false;
                return spinEight;
            case MiniGameTutorial.TutorialEnum.EndSpin8:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin9:
                SpinResponse spinninth = new SpinResponse();
                spinninth.action = "sc2";
                spinninth.playerData = ApplyChangesToPlayerData(_.player.playerData, "sc2");                
                spinninth.contestants = null;
                spinninth.startBcTutorial = false;                
                spinninth.scDiffrence = GetSCRewardByCode("sc2");
                return spinninth;
            case MiniGameTutorial.TutorialEnum.EndSpin9:
                break;
            case MiniGameTutorial.TutorialEnum.StartSpin10:
                SpinResponse spinTenth = new SpinResponse();
                spinTenth.action = "bc";
                spinTenth.playerData = _.player.playerData;
                // Only this spin fills contestants; it always receives the three fixed pairs built
                // by GenerateBeautyContestResponse.
                spinTenth.contestants = GenerateBeautyContestResponse();
                spinTenth.startBcTutorial = false;                
                return spinTenth;
            case MiniGameTutorial.TutorialEnum.EndSpin10:
                break;
            case MiniGameTutorial.TutorialEnum.ShowBCHelper:
                break;
            case MiniGameTutorial.TutorialEnum.BCStep1:
                break;
            case MiniGameTutorial.TutorialEnum.BCStep2:
                break;
            case MiniGameTutorial.TutorialEnum.BCStep3:
                break;
            case MiniGameTutorial.TutorialEnum.FinishTutorial:
                break;
            default:
                break;
        }


        // Reached by every step that has no response of its own, including the default case.
        return new ServerResponse();

    }

    /// <summary>
    /// Builds the same gift on every call: a "timed_gift" constructed with 350 and 0, holding one
    /// card each for ids "92" and "24".
    /// </summary>
    public static PlayerData.Gift GetTutorialGiftContent()
    {
        PlayerData.Gift gift = new PlayerData.Gift("timed_gift", 350, 0);
        gift.AddCardsToGiif("92", 1);
        gift.AddCardsToGiif("24", 1);

        return gift;

    }

    /// <summary>
    /// petIndex must be 0 to 5; any other value makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static BeautyContestResponse.Contestant GetPetForBc(int petIndex)
    {
        return new BeautyContestResponse.Contestant(-2, false, petNames[petIndex], starsBCContest[petIndex], petListContest[petIndex], clothesForBc[petIndex]);
    }

    public static BeautyContestResponse GenerateBeautyContestResponse()
    {
        BeautyContestResponse response = new BeautyContestResponse();
        // contestId, modelId and topic are fixed values, so every call returns an identical
        // contest.
        response.contestId = 6;
        response.modelId = 3;
        response.topic = "party_contest";
        response.pairs = new List<BeautyContestResponse.ContestPair>();
        // index takes the values 0, 2 and 4, which produces the pairs (0,1), (2,3) and (4,5):
        // Sophie against Jimmy, Kate against Bruce, and Nick against Ann. The bound of 6 must
        // match the length of the parallel lists.
        for (int index = 0; index < 6; index = index + 2)
        {
            response.pairs.Add(new BeautyContestResponse.ContestPair(GetPetForBc(index), GetPetForBc(index +1 )));
        }

        return response;
    }

    public static PartyFriend GetPartyFriend()
    {
        // Returns a fixed friend with cashReward set to 50 on each call.
        PartyFriend toReturn = new PartyFriend("Maggie", -2, 50);
        toReturn.cashReward = 50;
        return toReturn;
    }

    public static fakefriend GetPartyAnimal()
    {
        // Returns a fixed dog contestant named "Maggie", using its own ClothesModel that is
        // separate from clothesForBc.
        return new fakefriend("Maggie",50, "dog", new ClothesModel(72, 73, 74, 75, 9, 0));
    }

    /// <summary>
    /// Returns the same object it was given, after changing it. The "sc" test is checked first and
    /// uses Contains, so any action that contains "sc" takes the soft currency path, and an unknown
    /// code such as "sc9" adds 0. The other actions need an exact match; an unrecognised action
    /// returns the data unchanged.
    /// </summary>
    public static PlayerData ApplyChangesToPlayerData(PlayerData toApplyOn, string actionToPreform)
    {
        if(actionToPreform.Contains("sc"))
        {
            ApplyWheelSCReward(toApplyOn, actionToPreform);
        }
        else if (actionToPreform.Equals("food"))
        {
            ApplyWheelFoodReward(toApplyOn);
        }
        else if (actionToPreform.Equals("play"))
        {
            ApplyWheelPlayReward(toApplyOn);
        }
        else if (actionToPreform.Equals("buyItem"))
        {
            ApplyBuyItem(toApplyOn);
        }
        else if (actionToPreform.Equals("energy"))
        {
            ApplyWheelEnergyReward(toApplyOn);
        }
        else if (actionToPreform.Equals("party"))
        {
            ApplyWheelPartyReward(toApplyOn);
        }

        return toApplyOn;

    }
    public static void ApplyBuyItem(PlayerData toApplyOn)
    {
        // The cost comes from UpgradeShopValues.Instance for the Head upgrade at level 1, not from
        // any price table for the item.
        toApplyOn.SoftCurrency -= UpgradeShopValues.Instance.getCostOfItem(UpgradeShop.PetUpgrades.Head,1);
    }
    public static void ApplyWheelPlayReward(PlayerData toApplyOn)
    {
        // Adds the play reward from the global settings to the "play" meter.
        toApplyOn.meters["play"].value += GetPlayReward();
    }
    public static void ApplyWheelPartyReward(PlayerData toApplyOn)
    {
        // Adds a fixed 50 soft currency; this amount is not read from the wheel prices.
        toApplyOn.SoftCurrency += 50;
    }
    public static void ApplyWheelFoodReward(PlayerData toApplyOn)
    {
        // Adds the result of GetFoodReward to the "food" meter.
        toApplyOn.meters["food"].value += GetFoodReward();
    }
    public static void ApplyWheelEnergyReward(PlayerData toApplyOn)
    {
        toApplyOn.meters["energy"].value += GetEnergyReward();
    }
    public static void ApplyWheelSCReward(PlayerData toApplyOn, string scRewardSize) // sc1 sc2 sc3 sc4
    {
        // The amount depends on the player's level at the moment of the call, through
        // GetSCRewardByCode.
        toApplyOn.SoftCurrency += GetSCRewardByCode(scRewardSize);
    }

    public static float GetPlayReward()
    {
        // Reads play_fun from the global settings each time it is called, so changes to the
        // settings take effect on the next call.
        return _.gameModel.settings.global_settings.play_fun;
    }
    public static float GetEnergyReward()
    {
        return 5;
    }

    public static float GetFoodReward()
    {
        return _.gameModel.settings.global_settings.play_fun;
    }

    private static int GetSCRewardByCode(string scSizeCode)
    {
        // The wheel price is looked up for _.player.Level on every call, so the same code can give
        // different amounts as the player levels up.
        PricesModel.WheelPrice wheelPrice = _.gameModel.prices.getWheelPrice(_.player.Level);
        // The codes are compared exactly and are case-sensitive: sc1 maps to small, sc2 to medium,
        // sc3 to big and sc4 to large.
        if(scSizeCode.Equals("sc1"))
        {
            return wheelPrice.wheel_sc_small;
        }
        if (scSizeCode.Equals("sc2"))
        {
            return wheelPrice.wheel_sc_medium;
        }
        if (scSizeCode.Equals("sc3"))
        {
            return wheelPrice.wheel_sc_big;
        }
        if (scSizeCode.Equals("sc4"))
        {
            return wheelPrice.wheel_sc_large;
        }

        // Any other code, including one that passed the Contains("sc") check in
        // ApplyChangesToPlayerData, yields 0.
        return 0;
    }
}
