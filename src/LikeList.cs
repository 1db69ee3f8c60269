/*
 * Shows who liked a creation or a profile in a scrolling list. Init picks the endpoint by
 * isCreation, sets the matching subtitle and clears the counter; each request callback fills the
 * scroll with likers sorted by paws and sets the counter to the number returned. Each created list
 * item gets the scroll's drag listener and an empty click action.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Chui;

public class LikeList : MonoBehaviour
{
	public PetButton closeButton;
	public DynamicScroll masterScroll;
	public PetTextContent counter;
	public PetTextContent subtitle;
	/// <summary>
	/// Player id passed to Init; OpenUserProfile opens that player's profile.
	/// </summary>
	private int openedBy;

	public void Init(string whosLikes, bool isCreation, int openedBy)
	{
		masterScroll.manager.afterCreate = InitializeItemActions;
		if (isCreation)
		{
			InitWithCreationLikers(whosLikes);
		}
		else
		{
			InitWitProfileLikers(whosLikes);
		}
		setButtons();

		this.openedBy = openedBy;

		counter.text = string.Empty;
	}


	private void InitWitProfileLikers(string whosLikes)
	{
		_.endpoints.GetProfileLikes(whosLikes, cb =>
		{
			masterScroll.Init(processLikersResponse(cb), 270);
			counter.text = cb.Count.ToString();
		});

		subtitle.text = _.lockit.Get("like_list_profile", _.language);
	}

	private void InitWithCreationLikers(string whosLikes)
	{
		_.endpoints.GetCreationLikes(whosLikes, cb =>
		{
			masterScroll.Init(processLikersResponse(cb), 270);
			counter.text = cb.Count.ToString();
		});

		subtitle.text = _.lockit.Get("like_list_creation", _.language);
	}

	void setButtons()
	{
		closeButton.OnClicked.Set(ti =>
		{
			CloseMe();
			return true;
		});
	}

	void InitializeItemActions(DynamicItem item)
	{
		LikeListElement element = item.GetComponentInChildren<LikeListElement>(true);
		// Shares the scroll's drag listener with the element.
		element.dragListener = masterScroll.dragListener;

		element.SetOnClickAction(() =>
			{
			});
	}

	void CloseMe()
	{
		_.windowManager.CloseWindow(gameObject);
	}

	void OpenUserProfile()
	{
		UserProfile profile = _.windowManager.OpenWindow(_.WindowsCatalogue.userProfile).GetComponent<UserProfile>();
		profile.Init(openedBy, string.Empty, CommentScrollElement.Type.ProfileLike);
	}

	LikeListElement.Data[] processLikersResponse(List<Liker> likers)
	{
		List<LikeListElement.Data> dataList = new List<LikeListElement.Data>();
		foreach (var liker in likers)
		{
			dataList.Add(new LikeListElement.Data(liker));
		}
		// Sorted by paws count
	    dataList.Sort((bob, alice) => alice.pawsCount - bob.pawsCount);
		return dataList.ToArray();
	}
}
