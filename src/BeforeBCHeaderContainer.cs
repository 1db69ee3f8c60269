/*
 * Builds the header of a beauty contest's requirement panel. Init looks up the contest by model
 * id, turns its badge and rarity requirements into a list, shows one prepared widget per entry and
 * moves the widgets into a one-, two- or three-slot layout. The name-to-widget map built there is
 * what BlinkThese, updateReqList and onReqSelected read afterwards, so Init has to run before
 * them. Tapping the title or the arrow opens the contest join window over the closet.
 */
using Chui;
using UnityEngine;
using System.Collections.Generic;
using System;

public class BeforeBCHeaderContainer : MonoBehaviour
{
    public PetTextContent bcTitle;
    public GameObject arrow;
    public GameObject helpButton;
    public GameObject[] requirements = null;
    public GameObject slotI = null;
    public GameObject[] slotII;
    public GameObject[] slotIII;

    /// <summary>
    /// Badges come first, then rarities, in the order fillReqList adds them; entry i here is paired
    /// with requirements[i].
    /// </summary>
    private List<BCRequierment.LogicRequierment> reqList;
    /// <summary>
    /// Keyed by requirement name and filled only in Init; Add throws if two requirements share a
    /// name.
    /// </summary>
    private Dictionary<string, GameObject> nameToRequierment;

    // Use this for initialization
    void Awake()
    {
        bcTitle.gameObject.GetEventHandlers().onClicked.Set((d) =>
        {
            //open bc list
            openBCContestList();
            return true;
        });

        arrow.GetEventHandlers().onClicked.Set((d) =>
        {
            //open bc list
            openBCContestList();
            return true;
        });
    }

    public void Init(int modelId)
    {
        BeautyContestModel.Contest contest = _.gameModel.beautycontest.GetContestByModelId(modelId);
        nameToRequierment = new Dictionary<string, GameObject>();
        bcTitle.text = _.lockit.Get(contest.topic);

        //set requierments
        fillReqList(contest.getRequirements());

        // Every widget is hidden first so widgets left from an earlier call with more requirements
        // do not stay visible.
        Array.ForEach(requirements, (requirement) => { requirement.SetActive(false); });

        int i = 0;
        // requirements needs at least as many entries as reqList; each widget starts at value 0,
        // with its badge flag taken from reqType.
        foreach (var req in reqList)
        {
            nameToRequierment.Add(req.name, requirements[i]);
            requirements[i].SetActive(true);
            requirements[i].GetComponentInChildren<BCRequierment>()
                .setState(GetComponentInParent<Closet>(), req.need, 0, req.name, req.reqType == BCRequierment.LogicRequierment.ReqType.badge);
            i++;
        }

        //fill proper locations on canvas 3 diffrent places for 1 2 3 requierments

        setRequirementsToSlots();
    }

    public void BlinkThese(List<string> toBlink)
    {
        foreach (var req in toBlink)
        {
            // Names that are not in the current contest, or whose widget is hidden, are skipped.
            if (nameToRequierment.ContainsKey(req) && nameToRequierment[req].activeSelf)
                nameToRequierment[req].transform.GetChild(0).GetComponent<Animator>().SetTrigger("blink");
        }
    }

    private void blink(int i)
    {
        if (requirements[i].activeSelf == true)
            requirements[i].transform.GetChild(0)
            .GetComponent<Animator>().SetTrigger("blink");
    }

    private void setRequirementsToSlots()
    {
        // Four or more requirements match no branch and leave the widgets under their current
        // parents.
        if (reqList.Count == 0)
            return;

        if (reqList.Count == 1)
        {
            setParentAndLocalToZero(requirements[0], slotI);
        }
        else if (reqList.Count == 2)
        {
            for (int i = 0; i < reqList.Count; i++)
            {
                setParentAndLocalToZero(requirements[i], slotII[i]);
            }
        }
        else if (reqList.Count == 3)
        {
            for (int i = 0; i < reqList.Count; i++)
            {
                setParentAndLocalToZero(requirements[i], slotIII[i]);
            }
        }

    }

    private void setParentAndLocalToZero(GameObject obj, GameObject parent)
    {
        // Passing false keeps the local transform values instead of the world position, and the
        // anchored widget is then zeroed so it sits on the slot's origin.
        obj.transform.SetParent(parent.transform, false);
        obj.transform.GetComponent<AnchoredWidget>().SetLocalPosition(Vector3.zero);
    }

    public void updateReqList(Dictionary<string, int> currentStats)
    {
        if (requirements == null)
            return;

        //update values
        Array.ForEach(requirements, (req) =>
           {
               var requirement = req.GetComponentInChildren<BCRequierment>(true);
               if (requirement != null)
                   requirement.clearValues();
               else
                   Debug.LogError("bc req");
           });

        foreach (var item in currentStats)
        {
            // Stats whose names are not requirements, or whose widgets are inactive in the
            // hierarchy, are ignored.
            if (nameToRequierment.ContainsKey(item.Key) && nameToRequierment[item.Key].activeInHierarchy)
                nameToRequierment[item.Key].GetComponentInChildren<BCRequierment>(true).setValues(item.Key, item.Value);
        }
    }

    public void onReqSelected(string reqName)
    {
        if (nameToRequierment == null)
            return;

        // Every requirement except the named one is deselected; the matching one is left as it is,
        // not explicitly selected.
        foreach (var item in nameToRequierment)
        {
            if (item.Key.Equals(reqName))
            {

            }
            else
                item.Value.GetComponentInChildren<BCRequierment>().selectedEnabled(false);
        }
    }

    private void fillReqList(BeautyContestModel.Requirements req)
    {
        reqList = new List<BCRequierment.LogicRequierment>();

        if (req == null)
            return;

        if (req.badges != null)
            foreach (var badge in req.badges)
            {
                // The second argument is true for badges and false for rarities.
                reqList.Add(new BCRequierment.LogicRequierment(badge, true));
            }

        if (req.rarities != null)
            foreach (var rare in req.rarities)
            {
                reqList.Add(new BCRequierment.LogicRequierment(rare, false));
            }
    }
    void openBCContestList()
    {

        JoinBeautyContestWindow joinWindow = _.windowManager.OpenWindow(_.WindowsCatalogue.joinBeautyContestWindow).GetComponent<JoinBeautyContestWindow>();
        Closet closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
        // The closet GUI stays hidden while the join window is open; the second and third
        // callbacks turn it back on.
        closet.SetGUI(false);
        joinWindow.Init(closet.getCurrentPetName(), _.player.playerData.getClothesOfPet(closet.getCurrentPetName()), (res) =>
        {
            if (res.joined)
            {
                PetsInBCResponse.Contestant cont = new PetsInBCResponse.Contestant();
                cont.contestId = res.contestId;
                cont.timeLeft = res.secondsLeft;
                cont.pet = closet.getCurrentPetName();
            }
        }, (id, modelId) =>
        {
            // Choosing a contest restores the GUI, then moves the closet to that contest id and
            // model id.
            closet.SetGUI(true);
            closet.GoTo(id, modelId);
        },
        () => { closet.SetGUI(true); });

    }
}
