/*
 * Offers ways to invite friends: a quit button, a Facebook invite and another invite through the
 * Android bridge. Callbacks for closing, success and failure must be set with AddActionOnClose
 * before the buttons are tapped, since the handlers read them then. With a Facebook login the
 * nested Inviter sends an app request and answers with a retry popup on cancel or a result popup
 * on success; without one the Facebook connect popup opens instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InvitePopup : MonoBehaviour {
	public PetButton quitButton;
	public PetButton inviteFacebook;
	public PetButton inviteButton;
	/// <summary>
	/// Run by CloseMe, passed to the Facebook connect popup, and run by the Inviter when its flow
	/// ends.
	/// </summary>
	private Action closeAction;
	private Action onSuccess;
	private Action onFailure;

	// Use this for initialization
	void Start () {
		_.endpoints.SendStat("inviteFriendsPopup");
		quitButton.OnClicked.Set(ti =>
			{
				CloseMe();
			 	return true;
			});
		inviteFacebook.OnClicked.Set(ti =>
			{
				// Closes first in both branches, so a connect popup or invite result is not shown
				// under this one; the connect popup runs the close action when it closes.
				_.windowManager.CloseWindow(gameObject);
				if (_.fb.IsLoggedIn)
                {
					_.endpoints.SendStat("inviteFbClick");
					new Inviter(closeAction, onSuccess, onFailure).OnInvite();
				}
				else
				{
					FbConnectPopup fbPopup = _.windowManager.OpenWindow(_.WindowsCatalogue.fbConnectPopup).GetComponent<FbConnectPopup>();
					fbPopup.Init(closeAction);
				}
				return true;
			});
		inviteButton.OnClicked.Set(ti =>
			{
				_.endpoints.SendStat("inviteOtherClick");
				_.Android.SendInvite();
				return true;
			});
	}

	void CloseMe()
	{
		_.windowManager.CloseWindow(gameObject);
		if (closeAction != null) closeAction();
	}

	/// <summary>
	/// Replaces all three callbacks at once, so any argument left out clears its earlier value to
	/// null.
	/// </summary>
	public void AddActionOnClose(Action onEnd = null, Action onSuccess = null, Action onFailure = null)
	{
		closeAction = onEnd;
		this.onSuccess = onSuccess;
		this.onFailure = onFailure;
	}

	private class RequestResult
	{
		public bool cancelled;
		public string request;
		public List<string> to;
	}

	/// <summary>
	/// Keeps the callbacks passed when it was made, so a later AddActionOnClose does not reach an
	/// Inviter already running.
	/// </summary>
	private class Inviter
	{
		private Action onEnd;
		private Action onFailure;
		private Action onSuccess;

		public Inviter(Action onFinish = null, Action onSuccess = null, Action onFailure = null)
		{
			onEnd = onFinish;
			this.onSuccess = onSuccess;
			this.onFailure = onFailure;
		}

		public void OnInvite()
		{
			_.fb.AppRequest(_.lockit.Get("fb_invitation_send_message", _.language), result =>
				{
					if (result.cancelled)
					{
						TryAgainPopup tryAgainPopup = _.windowManager.OpenWindow(_.WindowsCatalogue.tryAgainPopup).GetComponent<TryAgainPopup>();
						tryAgainPopup.content.text = _.lockit.Get("error_fb_friends_error", _.language);
						tryAgainPopup.tryAgainButton.OnClicked.Set(ti =>
							{
								_.windowManager.CloseWindow(tryAgainPopup.gameObject);
								// Retries on the same Inviter, so its callbacks carry over however
								// many times the request is cancelled and retried.
								OnInvite();
								return true;
							});
						tryAgainPopup.quitButton.OnClicked.Set(ti =>
							{
								_.windowManager.CloseWindow(tryAgainPopup.gameObject);
								// A failure callback, when present, replaces the end callback;
								// onEnd runs after a failure only if no onFailure was given.
								if (onFailure != null)
								{
									onFailure();
								}
								else if (onEnd != null)
								{
									onEnd();
								}
								return true;
							});
					}
					else
					{
						InfoPopup infoPopup = _.windowManager.OpenWindow(_.WindowsCatalogue.infoPopup).GetComponent<InfoPopup>();
						infoPopup.title.text = _.lockit.Get("fb_connect_title_pop_up", _.language);
						infoPopup.content.text = _.lockit.Get("fb_connect_succes_body", _.language, result.count.ToString());
						infoPopup.actionButton.OnClicked.Set(ti =>
							{
								_.windowManager.CloseWindow(infoPopup.gameObject);
								if (onSuccess != null) onSuccess();
								if (onEnd != null) onEnd();
								return true;
							});
						infoPopup.quitButton.OnClicked.Set(ti =>
							{
								_.windowManager.CloseWindow(infoPopup.gameObject);
                                // Closing the success popup counts as success too.
                                if (onSuccess != null) onSuccess();
								if (onEnd != null) onEnd();
								return true;
							});
						// The sent count is reported as soon as the result arrives, before the
						// player closes the result popup.
						_.endpoints.InvitationSent(result.count);
					}
				});
		}
	}
}
