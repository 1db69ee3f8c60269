/*
 * Drives the shop's category buttons, each an InsideColoringController showing a level from 0 to
 * 5. Button 5 counts the completed categories and becomes the pet-unlock trigger once all five are
 * full. Init stores the closet and balloon and must run before ChangeCategory does anything; it
 * wires the buttons, queues the progress fills and places the selection effect. Unlocking runs a
 * coroutine that hides the closet, calls Closet.UnlockPet and hands a PetUnclockAnimation to
 * Update. That animation slides a copy of the old pet out while the closet slides in, applies the
 * new pet part way and restores the view at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Chui;
public class ShopCategoryChooser : MonoBehaviour
{
    // from 0 to 4 + hat + avatar
    public InsideColoringController[] categoryButtons;

    
    // maximized pet avatar
    public GameObject backgroundSash;
    /// <summary>
    /// Found under backgroundSash on first use, then cached.
    /// </summary>
    private SashKeeper _sashKepper;
    private SashKeeper sashKepper
    {
        get
        {
            if (_sashKepper == null)
            {
                _sashKepper = backgroundSash.GetComponentInChildren<SashKeeper>();
            }
            return _sashKepper;
        }
    }
    public QuadContent avatarImage;

    // minimized pet questiomnark
    public GameObject selectedCategoryFx;
    private GameObject selectedCategoryFxInstance;
    public PetTextContent questionMark;

    private Closet closet;
    private ShopItemBallon ballon;

    /// <summary>
    /// Moves one object from farPosition to zero and another from zero to -farPosition, along an
    /// ease-in-out cubic over duration seconds.
    /// </summary>
    private class PetUnclockAnimation
    {
        private float duration = 2f;
        private GameObject moveToZeroPositionObjects;
        private GameObject moveToFarPositionObject;
        private Vector3 farPosition;
        private float currentTime;
        private System.Action onFinish;
        private System.Action inTheMiddle;
        /// <summary>
        /// Keeps inTheMiddle from running more than once.
        /// </summary>
        private bool middleFired;


        public PetUnclockAnimation(GameObject moveToZeroPositionObjects, GameObject moveToFarPositionObject, float duration, Vector3 farPositon, System.Action onFinish, System.Action inTheMiddle)
        {
            currentTime = 0;
            this.moveToFarPositionObject = moveToFarPositionObject;
            this.moveToZeroPositionObjects = moveToZeroPositionObjects;
            this.duration = duration;
            this.farPosition = farPositon;
            this.onFinish = onFinish;
            this.inTheMiddle = inTheMiddle;
        }

        public bool Do(float deltaTime)
        {
            currentTime += deltaTime;
            bool haveEnded = false;
            if (currentTime >= duration)
            {
                haveEnded = true;
                // Lerp at 1 is the end point, so the final frame snaps both objects into place.
                moveToZeroPositionObjects.GetComponent<Chui.AnchoredWidget>().SetLocalPosition(Vector3.Lerp(farPosition, Vector3.zero, 1));
                moveToFarPositionObject.GetComponent<Chui.AnchoredWidget>().SetLocalPosition(Vector3.Lerp(Vector3.zero, -farPosition, 1));

                if (onFinish != null)
                    onFinish();
            }
            else
            {
                var t = Tween.EaseInOutCubic(currentTime / duration);
                // Fires the middle callback on the first frame whose eased progress reaches 0.3.
                if (!middleFired && inTheMiddle != null && t >= 0.3f)
                {
                    inTheMiddle();
                    middleFired = true;
                }
                moveToZeroPositionObjects.GetComponent<Chui.AnchoredWidget>().SetLocalPosition(Vector3.Lerp(farPosition, Vector3.zero, t));
                moveToFarPositionObject.GetComponent<Chui.AnchoredWidget>().SetLocalPosition(Vector3.Lerp(Vector3.zero, -farPosition, t));

            }

            return haveEnded;
        }
    }

    


	public void Init(Closet closet, ShopItemBallon ballon) 
    {
        this.closet = closet;
        this.ballon = ballon;
        InitButtons();
        InitCategoriesProgress();
        HandleParticles(closet.getCurrentCategory());
	}

    private void InitButtons()
    {
        for (int i = 0; i < categoryButtons.Length; i++)
        {
            // Copied each iteration so every handler keeps its own index. The index is cast to a
            // category, so the button order must match ClosetCategories.
            int j = i;
            Chui.Util.GetEventHandlers(categoryButtons[i].gameObject).onClicked.Set((d) =>
            {
                categoryButtons[j].gameObject.GetComponent<Animator>().SetTrigger("clik");
                ChangeCategory((Closet.ClosetCategories)j);
                return true;
            });
        }
    }

    public void ChangeCategory(Closet.ClosetCategories category)
    {
        // Init runs only when the closet opens as the shop; my pets re-enables its GUI through here too.
        if (closet == null) return;
        ballon.ChangeCategory(category);
        closet.SelectCategory(category);
        HandleParticles(category);
    }

    public void HandleParticles(Closet.ClosetCategories category)
    {
        if (selectedCategoryFxInstance == null)
        {
            // One effect instance is created on first use and only moved after that.
            selectedCategoryFxInstance = Instantiate(selectedCategoryFx);
            selectedCategoryFxInstance.transform.SetParent(transform);
        }
        selectedCategoryFxInstance.transform.position = getItemPosition(category);
    }

    // --- UNLOCKING ------


    IEnumerator shashUnlock(int sashId)
    {
        yield return new WaitForSeconds(1f);
        // Triggers after a one-second delay.
        sashKepper.sashes[sashId].GetComponent<Animator>().SetTrigger("SashUnlock");
    }

    IEnumerator playSashSound(int numberOfItems)
    {
        yield return new WaitForSeconds(1f);
        // One clip plays when all five categories are full, and a different clip otherwise.
        _.audioManager.playAudio((numberOfItems == 5) ? "szarfy_wszystkie_mono" : "one_sash_mono");
    }



    private void ResetSashes()
    {
        // Skips the last button, which shows the completed count rather than a category.
        for (int i = 0; i < categoryButtons.Length - 1; i++)
        {
            categoryButtons[i].CancelAllAndClear();
            sashKepper.sashes[i].GetComponent<Animator>().SetTrigger("SashReset");
        }

    }

    private void SetBackgroundFragments()
    {
        int fullCategories = 0;
        for (int i = 0; i < categoryButtons.Length - 1; i++)
        {
            var fullProgress = getCategoryProgress((Closet.ClosetCategories)i) == 5;
            fullCategories += fullProgress ? 1 : 0;
            if (fullProgress)
            {
                // Sashes light up in completion order, not by category: with categories 0 and 3
                // full, sashes 0 and 1 unlock.
                StartCoroutine(shashUnlock(fullCategories - 1));
            }
        }

        // do the sound
        if (fullCategories != 0)
            StartCoroutine(playSashSound(fullCategories));

        // Animate ignores a count of zero and a count equal to its last target. With three full
        // categories it fills to 0.6 over 2.5 × 3/5 = 1.5 seconds.
        categoryButtons[5].Animate(0, fullCategories, 2.5f);

        if (fullCategories == 5)
        {
            SetMaximaziedPetButton();
        }
        else
        {
            // Until all five categories are full, the last button only switches the balloon to the
            // pet category.
            Chui.Util.GetEventHandlers(categoryButtons[5].gameObject).onClicked.Set((d) =>
            {
                ballon.ChangeCategory(Closet.ClosetCategories.Pet);
                HandleParticles(Closet.ClosetCategories.Pet);
                return true;
            });


        }

        // The question mark shows only when there is no next pet, but the avatar texture is still
        // set from the next pet id.
        questionMark.gameObject.SetActive(string.IsNullOrEmpty(_.gameModel.content.getNextPetID(_.player.Pet)));
        avatarImage.GetComponent<Renderer>().material.SetTexture("_Diffuse", PetsCollection.GetPetAvatar(_.gameModel.content.getNextPetID(_.player.Pet)));
        avatarImage.material = avatarImage.GetComponent<Renderer>().material;
    }

    private void SetMaximaziedPetButton()
    {

        categoryButtons[5].GetComponent<Animator>().SetTrigger("hide");
        Chui.Util.GetEventHandlers(categoryButtons[5].gameObject).onClicked.Set((d) =>
        {


            UnlockNewPet();
            return true;
        });
    }

    public void UnlockNewPet()
    {
        // Does nothing when the current pet is the last one, or while an unlock is under way.
        if (string.IsNullOrEmpty(_.gameModel.content.getNextPetID(_.player.Pet)) || unlockingPet)
            return;
        unlockingPet = true;
        HandleParticles(Closet.ClosetCategories.Pet);
        // The coroutine is started by name, so this string must match the method name.
        StartCoroutine("UnlockNewPetCorutine");
    }

    bool movingElements = false;
    bool unlockingPet = false;
    PetUnclockAnimation simpleAnimation;
    void Update()
    {
        if (movingElements && simpleAnimation != null)
        {
            // Stops stepping once Do reports the end; simpleAnimation stays assigned but is no
            // longer advanced.
            movingElements = !simpleAnimation.Do(Time.deltaTime);
        }
    }

    IEnumerator UnlockNewPetCorutine()
    {
        closet.HideAnimation();
        ballon.HideItems();
        AvatarVisiblityAnimation(false);
        // Waits half a second after starting the hide animations before sending the unlock
        // request.
        yield return new WaitForSeconds(0.5f);

        // Read from the current pet before the unlock request is made.
        var newPetName = _.gameModel.content.getNextPetID(_.player.Pet);
        Closet.UnlockPet(newPetName, (cb) =>
        {

            var petImageInstance = Instantiate(closet.petAndIslandContainer.gameObject);
            petImageInstance.transform.parent = closet.transform.parent;
            petImageInstance.transform.localScale = Vector3.one;

            var from = petImageInstance.GetComponent<Chui.AnchoredWidget>();
            // The clone of the pet container is offset 10 along z from where it was copied.
            from.SetLocalPosition(from.GetLocalPosition().addToZ(10));


            var to = closet.GetComponent<Chui.AnchoredWidget>();
            // The closet jumps 3.4 widths to the right, and that spot becomes farPosition. The
            // closet then slides back to zero while the clone slides the same distance left: with
            // a width of 100 from x 0, the closet starts at 340 and the clone ends at -340.
            to.SetLocalPosition(to.GetLocalPosition().addToX(to.Width * 3.4f));
            closet.ballonWithUnlock.gameObject.SetActive(false);

            simpleAnimation = new PetUnclockAnimation(to.gameObject, from.gameObject, 2f, to.GetLocalPosition(), () =>
            {
                // At the end the clone is destroyed, unlockingPet is cleared so another unlock can
                // start, and the closet, balloon and avatar come back.
                Destroy(petImageInstance.gameObject);
                unlockingPet = false;
                closet.FireTheCurtainEvent();
                AvatarVisiblityAnimation(true);
                closet.ShowAnimation();
                ballon.ShowItems();
                ResetSashes();

            }, () =>
            {
                // At 30% eased progress the player data, pet, balloon texts and closet switch to
                // the new pet, and the category resets to Heads.
                _.UpdatePlayerData(cb, true);
                OnUnlock(newPetName);
                closet.SetPet(newPetName, false);
                ballon.DeactiveTexts();
                closet.PreapareForUnlock(newPetName);
                ChangeCategory(Closet.ClosetCategories.Heads);
            }
                );
            movingElements = true;
        });
    }

    public void OnUnlock(string newPetName)
    {
        // ResetSashes runs last here, so it cancels the progress fills that InitCategoriesProgress
        // just queued and sets those masks to empty.
        ballon.Init(closet, newPetName, true);
        InitCategoriesProgress();
        SetBackgroundFragments();
        ResetSashes();

    }

    void AvatarVisiblityAnimation(bool visiblity)
    {
        _.tweener.AddToSimultaneousList(new Tweener.VisivilityTween(this.avatarImage.gameObject, visiblity ? 0 : 1, visiblity ? 1 : 0));
    }

    /// ------ PROGRESS
    private void InitCategoriesProgress()
    {
        for (int i = 0; i < categoryButtons.Length - 1; i++)
        {
            // Animates each category from empty to its current level.
            categoryButtons[i].Animate(0, getCategoryProgress((Closet.ClosetCategories)i), 2.5f);
        }
        SetBackgroundFragments();
    }


    public Vector3 getItemPosition(Closet.ClosetCategories category)
    {
        // Categories past the end of the button list get the fixed point (900, 0, 0).
        if (categoryButtons.Length > (int)category)
            return categoryButtons[(int)category].transform.position;
        else
        {
            return new Vector3(900, 0, 0);
        }
    }

    public void RevalidateCategoryProgress()
    {
        for (int i = 0; i < categoryButtons.Length - 1; i++)
        {
            // Animates from the last queued level, so only the change plays, with a duration that
            // scales with its size.
            categoryButtons[i].AnimateFromLast(getCategoryProgress((Closet.ClosetCategories)i), 2.5f);
        }
        SetBackgroundFragments();
    }

    public int getCategoryProgress(Closet.ClosetCategories category)
    {
        UpgradeShop.PetUpgrades ugradeShopCategory = Closet.categoryToUpgrade(category);
        // Returns the player's level on the upgrade path for this category; 5 counts as full.
        return _.player.GetUpgradePath(ugradeShopCategory);
    }
}
