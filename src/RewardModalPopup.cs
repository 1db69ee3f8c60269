using System;
using System.Collections.Generic;
using Chui;
using UnityEngine;

/// <summary>
/// Reward popup: one row per reward (amount and type icon), the claim button and, by mode, a
/// Facebook share or a send button.
/// </summary>
public class RewardModalPopup : MonoBehaviour
{
    public enum ButtonMode
    {
        OneButton,
        TwoButtonsFB,
        TwoButtonsSend
    }

    public PetTextContent body;
    /// <summary>Shows the party score; hidden when no reward is a party score.</summary>
    public PetTextContent scoreLabel;
    public PetButton claimButton;
    public PetButton shareButton;
    public PetButton sendButton;
    /// <summary>Row of the first reward, cloned beside itself for the others: a PetTextContent
    /// amount and a QuadContent icon among its children.</summary>
    public GameObject rewardRow;
    public Texture scIcon;
    public Texture energyIcon;

    private List<GameObject> extraRows = new List<GameObject>();

    /// <summary>
    /// Like ModalPopup, a given claim action replaces the close and must close the popup itself;
    /// without one the claim just closes it. A null body keeps the prefab's text, an empty one
    /// clears it.
    /// </summary>
    public void SetUp(RewardInformation[] rewards, ButtonMode mode, Action onClaim, Action onSecond = null, string modalBodyString = null)
    {
        if (modalBodyString != null)
        {
            body.text = modalBodyString;
        }
        ShowRewards(rewards);

        claimButton.OnClicked.Set((TouchInfo ti) =>
        {
            if (onClaim == null)
            {
                _.windowManager.CloseWindow(this);
            }
            else
            {
                onClaim();
            }
            return true;
        });

        shareButton.gameObject.SetActive(mode == ButtonMode.TwoButtonsFB);
        sendButton.gameObject.SetActive(mode == ButtonMode.TwoButtonsSend);
        if (mode != ButtonMode.OneButton)
        {
            PetButton second = mode == ButtonMode.TwoButtonsFB ? shareButton : sendButton;
            second.OnClicked.Set((TouchInfo ti) =>
            {
                if (onSecond != null)
                {
                    onSecond();
                }
                return true;
            });
        }
    }

    private void ShowRewards(RewardInformation[] rewards)
    {
        foreach (GameObject row in extraRows)
        {
            Destroy(row);
        }
        extraRows.Clear();

        rewardRow.SetActive(rewards.Length > 0);
        scoreLabel.gameObject.SetActive(false);
        for (int i = 0; i < rewards.Length; i++)
        {
            GameObject row = rewardRow;
            if (i > 0)
            {
                row = Instantiate(rewardRow);
                row.transform.SetParent(rewardRow.transform.parent, false);
                extraRows.Add(row);
            }
            SetRow(row, rewards[i]);
        }
        if (rewardRow.transform.parent != null)
        {
            PackLayout layout = rewardRow.transform.parent.GetComponent<PackLayout>();
            if (layout != null)
            {
                layout.Revalidate();
            }
        }
    }

    /// <summary>
    /// A share item shows its own icon and no number; a party score pays coins and shows its score
    /// on the score label.
    /// </summary>
    private void SetRow(GameObject row, RewardInformation reward)
    {
        string amount = _.lockit.Get("number", _.language, reward.amount);
        Texture icon = scIcon;
        switch (reward.type)
        {
            case RewardType.Energy:
                icon = energyIcon;
                break;
            case RewardType.ShareItem:
                amount = string.Empty;
                icon = UpgradesImageContainer.GetShareItemIcon(reward.amount);
                break;
            case RewardType.PartyScore:
                scoreLabel.gameObject.SetActive(true);
                scoreLabel.text = reward.score.ToString();
                break;
        }

        PetTextContent label = row.GetComponentInChildren<PetTextContent>(true);
        if (label != null)
        {
            label.text = amount;
        }
        QuadContent quad = row.GetComponentInChildren<QuadContent>(true);
        Renderer renderer = quad != null ? quad.GetComponent<Renderer>() : null;
        if (renderer != null)
        {
            renderer.material.mainTexture = icon;
            quad.material = renderer.material;
        }
    }
}
