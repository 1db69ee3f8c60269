/*
 * Manages the closet's category buttons. Each button is tied to a category enum value by its array
 * index and placed in a left or right pack layout, or parked under a garbage parent when
 * deactivated, with a notification marker beside it. SetCategoriesNotficationsActive picks which
 * markers to show by checking each category for new, unclicked shared items, and the pet category
 * also for an available next pet. It then passes the result to SetCategoryMarkers.
 */
using UnityEngine;
using Chui;
using System.Collections.Generic;
using System.Linq;

public class CategoryButtonsHolder : MonoBehaviour
{
    public GameObject[] categoryButtons;
    public GameObject[] categoryNotfications;
    public PackLayout leftParent, rightParent;
    public GameObject garbageParent;

    /// <summary>
    /// Pairs a button with its side and its notification marker, so ActivateButton can return it to
    /// the right layout.
    /// </summary>
    private struct DirObject
    {
        public bool left;
        public GameObject button;
        public GameObject notificationText;

        public DirObject(bool left,GameObject button,GameObject notificationText)
        {
            this.left = left;
            this.button = button;
            this.notificationText = notificationText;
        }

        public Transform buttonParent()
        {
            return this.button.transform.parent;
        }

        public void setNotfication(bool active)
        {
            this.notificationText.SetActive(active);
        }
    }

    private Dictionary<Closet.ClosetCategories, DirObject> categoryToObject;

    private void Awake()
    {
        categoryToObject = new Dictionary<Closet.ClosetCategories, DirObject>();

        for (int i = 0; i < categoryButtons.Length; i++)
        {
            // Index i is cast to the category enum, so both arrays must follow enum order and the
            // notification array must be at least as long; indices 4 and up get left set and go to
            // leftParent.
            categoryToObject.Add((Closet.ClosetCategories)i, new DirObject(i > 3, categoryButtons[i],categoryNotfications[i]));
        }
    }

    public void SetCategoryMarkers(params Closet.ClosetCategories[] categories)
    {
        for (int i = 0; i < categoryButtons.Length; i++)
        {
            // All markers are turned off first so only the passed categories end up marked; a call
            // with no arguments clears every marker.
            categoryNotfications[i].SetActive(false);
        }

        foreach (var item in categories)
        {
            categoryToObject[item].notificationText.SetActive(true);
        }
    }

    public void DeactivateButton(Closet.ClosetCategories category)
    {
        // The button's parent is moved, not the button itself, and then both layouts are
        // revalidated so they re-pack without it.
        categoryToObject[category].buttonParent().SetParent(garbageParent.transform);
        RevalidateParents();
    }

    private void RevalidateParents()
    {
        leftParent.Revalidate();
        rightParent.Revalidate();
    }

    public void ActivateButton(Closet.ClosetCategories category)
    {
        var entry = categoryToObject[category];
        entry.buttonParent().SetParent(entry.left ? leftParent.transform : rightParent.transform);
        RevalidateParents();
    }

    public void SetCategoriesNotficationsActive()
    {
        List<Closet.ClosetCategories> markedCategories = new List<Closet.ClosetCategories>();
        GameObject closetWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow);
        Closet closet = null;

        if (closetWindow != null)
            closet = closetWindow.GetComponent<Closet>();

        // Every enum value is visited; Pet is marked by new skins, or by a maxed-out current pet
        // that has a next pet id.
        foreach (Closet.ClosetCategories cat in System.Enum.GetValues(Closet.ClosetCategories.Clothes.GetType()))
        {
            if (cat != Closet.ClosetCategories.Pet)
            {
                if (CheckForShareItemOfCategory(closet, cat))
                    markedCategories.Add(cat);
            }
            else
            {
                if (CheckForShareItemOfCategory(closet, Closet.ClosetCategories.Skins) || 
                    (_.player.isCurrentPetMaxedOut() &&
                        !string.IsNullOrEmpty(_.gameModel.content.getNextPetID(_.player.Pet))))
                    markedCategories.Add(cat);
            }
        }
        SetCategoryMarkers(markedCategories.ToArray());
    }

    private bool CheckForShareItemOfCategory(Closet closet, Closet.ClosetCategories category)
    {
        bool shouldShowNotification = false;
        SharedItemsCollection.SharedItem[] clothesItems = SharedItemsCollection.Instance.getAllItemsByCategoryThatPLayerHave(Closet.categoryToUpgrade(category), _.player.playerData);
        foreach (SharedItemsCollection.SharedItem item in clothesItems)
        {
            // With no open closet window, closet is null and this test never passes, so the
            // category gets no marker.
            if (_.player.isItemNew(item.uniqueID) && closet != null && !closet.itemsClicked.Contains(item.uniqueID.ToString()))
            {
                shouldShowNotification = true;
                break;
            }
        }
        return shouldShowNotification;
    }
}
