/*
 * Lists the beauty contests a pet can enter in a scrolling window. Init wires the quit button and
 * requests the current topics. When they arrive, it orders them with SortContests, builds a row
 * per topic through InitContest, sizes the content, and fills in the info button and the
 * next-contest time. In the tutorial, an extra row is built first and the other rows' send buttons
 * are disabled. A row's send button checks the requirements, closes this window and passes the id
 * and model id on to onClicked or to the open closet window.
 */
using System;
using Chui;
using UnityEngine;
using System.Collections.Generic;

public class JoinBeautyContestWindow : MonoBehaviour
{
	public GameObject contestPrefab;
	public GameObject content;
	public GameObject scroll;
	public GameObject scrollPanel;
	public PetButton infoButton;
    public PetButton quitButton;
	public PetTextContent nextContestTime;
	
	private List<GameObject> contests;
	private Action onClose;
	
	
	// Use this for initialization
	public void Init(string pet, ClothesModel clothes, Action<JoinBeautyContestResponse> cb, Action<int, int> onClicked = null, Action onClose = null)
	{	
		this.onClose = onClose;
		contests = new List<GameObject>();
        
        quitButton.OnClicked.Add((TouchInfo ti) =>
        {
            CloseMe();
            return true;
        });
		
        var panelScroll = scrollPanel.GetComponent<Chui.Scroll>();
		
		@_.endpoints.GetBeautyContestTopic((topicResponse) =>
		{
            SortContests(topicResponse.topics);
			
			GameObject tutorialSendButton = null;
            // The tutorial row is created before the loop, so it is added to content and contests
            // ahead of every topic row, with id -1, no onClicked and 7200 seconds left.
            if (@_.bcTutorialStep == SendPetTutorial.BcTutorial.ShowBcButton)
            {
                @_.ChangeBcStep(SendPetTutorial.BcTutorial.ChooseContest);
                var model = @_.gameModel.beautycontest.GetTutorialContest();

                tutorialSendButton = InitContest(-1, pet, model, null, 7200);
                GetComponent<TutorialGui>().ShowHandRightPoint(tutorialSendButton.GetComponent<BeautyContestTopic>().sendButton.gameObject);
                quitButton.SetDisabled(true);
            }
			
			foreach(var topic in topicResponse.topics)
			{
				int id = topic.id;
				int modelId = topic.modelId;
				
				var model = @_.gameModel.beautycontest.GetContestByModelId(modelId);
				InitContest(id, pet, model, onClicked, topic.secondsLeft);
			}

            foreach (var contest in contests)
            {
                // This reads the step after the change above. If the step was already
                // ChooseContest on entry, tutorialSendButton stays null and every row's send
                // button is disabled.
                if (@_.bcTutorialStep == SendPetTutorial.BcTutorial.ChooseContest && contest != tutorialSendButton)
                {
                    contest.GetComponent<BeautyContestTopic>().sendButton.SetDisabled(true);
                }
                
                // Child widgets are revalidated before the heights are summed below, so each row's
                // Height reflects its laid-out children.
                var widgets = contest.GetComponentsInChildren<AnchoredWidget>();
                foreach(AnchoredWidget widget in widgets)
                {
                    widget.Revalidate();
				}
            }

            float height = 0;          
            foreach (var contest in contests)
            {
                var contestWidget = contest.GetComponent<AnchoredWidget>();
                float contestHeight = contestWidget.Height;
                height += contestHeight;                
            }

            var contentWidget = content.GetComponent<AnchoredWidget>();
            // The content is never shorter than the scroll viewport: three 200-high rows sum to
            // 600, but an 800-high panel keeps it at 800.
            contentWidget.Height = Mathf.Max(height, panelScroll.GetComponent<AnchoredWidget>().Height);
            contentWidget.Revalidate();

            infoButton.OnClicked.Add((TouchInfo ti) =>
            {
                var popup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.modalPopupText);
                var modalText = popup.GetComponent<ModalPopupText>();
                modalText.Init(@_.lockit.Get("bc.info.header", @_.language), @_.lockit.Get("bc.info.text", @_.language));
                return true;
            });

            nextContestTime.text = @_.lockit.Get("next_contest_time", @_.language, Utilities.SecondsToCuteDate(topicResponse.secondsToNext));
		});

	}

	private GameObject InitContest(int id, string pet, BeautyContestModel.Contest model, Action<int, int> onClicked, int secondsLeft)
	{
		GameObject contestObject = GameObject.Instantiate(contestPrefab);
		contestObject.transform.SetParent(content.transform);
		// SetParent keeps the world scale by default, which changes the local scale; resetting it
		// to one shows the row at prefab size under content.
		contestObject.transform.localScale = Vector3.one;
		contests.Add(contestObject);

		var beautyContestTopic = contestObject.GetComponent<BeautyContestTopic>();
		beautyContestTopic.Init(model, secondsLeft);

		beautyContestTopic.sendButton.OnClicked.Add((TouchInfo ti) =>
		{
			// Both success branches close this window first. With no onClicked, the closet window
			// must already be open for GetOpenedWindow to find it.
			if(model.getRequirements().CanPlayerGoToThisConstest(@_.player))
			{
				if(onClicked == null)
				{
					@_.windowManager.CloseWindow(gameObject);
					
					@_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.closetWindow).GetComponent<Closet>().InitClosetBC(id, model.modelId, pet);
				}
				else
				{
					@_.windowManager.CloseWindow(gameObject);
					onClicked(id, model.modelId);
				}
			}
			else
			{
				var modalPopupWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.modalPopup);
				var modalPopup = modalPopupWindow.GetComponent<ModalPopup>();
				modalPopup.Init(@_.lockit.Get("join_bc_requirements_not_met", @_.language), null);
				} 
				return true;
			});

        return contestObject;
		}
	

	public void SortContests(List<BeautyContestTopicsResponse.Topic> topicList)
	{
        topicList.Sort((alfa, beta) => {
            return alfa.secondsLeft - beta.secondsLeft;
        });

        // After sorting by seconds left, the first easy contest moves to the top and the first
        // long one to just after it: [mid, easy, long] becomes [easy, mid, long], then [easy,
        // long, mid]. Index 0 needs no move, and -1 means there is none.
        int easyIndex = topicList.FindIndex(item => @_.gameModel.beautycontest.GetContestByModelId(item.modelId).duration == "easy");

        if (easyIndex > 0)
        {
            MoveItem(topicList, easyIndex, 0);
        }

        int longIndex = topicList.FindIndex(item => @_.gameModel.beautycontest.GetContestByModelId(item.modelId).duration == "long");

        if (longIndex > 0)
        {
            // easyIndex predates the move, but only its sign matters: any easy contest now holds
            // slot 0, so long goes to slot 1.
            MoveItem(topicList, longIndex, easyIndex >= 0 ? 1 : 0);
        }
	}

    void MoveItem<T>(List<T> list, int oldIndex, int newIndex)
    {
        T item = list[oldIndex];
        list.RemoveAt(oldIndex);
        list.Insert(newIndex, item);
    }

	public void CloseMe()
	{
		if (onClose != null) onClose();
		@_.windowManager.CloseWindow(gameObject);
	}
}
