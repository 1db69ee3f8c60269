/*
 * Runs a prize wheel mini-game. Start fills the four soft currency labels from the wheel price for
 * the player's level and wires the spin button, which first hides the mini-game menu if it is
 * showing and only then calls StartSpin from the menu's onHide. StartSpin either runs the Spin
 * coroutine or, when energy is below the spin cost, opens a gift shop popup. Spin takes energy and
 * sends the spin request, keeps the wheel turning until either request callback sets hasResponse,
 * then turns it to the segment for the server's action, plays the ending and reward effects,
 * queues meter animations, applies the returned player data and starts action-specific follow-ups.
 * _isWheeling, read through IsWheeling, stays true from the start of Spin until the spin finishes
 * or the error popup is closed.
 */
using Chui;
using UnityEngine;
using System;
using System.Collections;

public class GameWheel : MonoBehaviour {

    public GameObject wheel;
    public GameObject spin;
    public GameObject animal;
    public GameObject miniGame;
    public GameObject wheelFX;
    /// <summary>
    /// Instance of wheelFX made on the first spin and reused afterwards; enableWheelParticles reads
    /// it, so it must exist before that method runs.
    /// </summary>
    GameObject createdWheelFx;
    /// <summary>
    /// Action names in segment order: the position of the server's action sets the stop angle, each
    /// segment covering 360 / actions.Length degrees, and an action not found here throws after the
    /// free spin.
    /// </summary>
    public string[] actions;
    /// <summary>
    /// Counts Spin runs; PetWheelAnimation acts only when this is a multiple of three.
    /// </summary>
    int spinCounter = 0;

	/// <summary>
	/// Reward bursts for sc1 to sc4 at indexes 0 to 3, so at least four entries are needed.
	/// </summary>
	public ParticleSystem[] particles;
    /// <summary>
    /// Burst started by the last coin reward; Update clears it and notifies the tutorial once it is
    /// no longer alive.
    /// </summary>
    ParticleSystem particle;

	/// <summary>
	/// Fraction of the ending clip to wait before the wheel particles stop and the end sound plays;
	/// the rest is waited out afterwards. A 2 second clip with 0.4 splits into 0.8 and 1.2 seconds.
	/// </summary>
	[Range(0f,1f)]
	public float particleEndClipOffset = 0.4f;

    public PetTextContent small_sc;
    public PetTextContent medium_sc;
    public PetTextContent big_sc;
    public PetTextContent large_sc;

    bool _isWheeling = false;

    public bool IsWheeling {
        get { return _isWheeling; }
    }

    void Start () {
        // The labels are set once here, so level changes after Start do not update them.
        PricesModel.WheelPrice currentWheelPrice = _.gameModel.prices.getWheelPrice(_.player.Level);
        small_sc.text = Utilities.FormatThousands(currentWheelPrice.wheel_sc_small);
        medium_sc.text = Utilities.FormatThousands(currentWheelPrice.wheel_sc_medium);
        big_sc.text = Utilities.FormatThousands(currentWheelPrice.wheel_sc_big);
        large_sc.text = Utilities.FormatThousands(currentWheelPrice.wheel_sc_large);

        spin.GetComponent<PetButton>().OnClicked.Set((TouchInfo ti) => {
            if (miniGame.GetComponent<MiniGameWindow>().menu != null && miniGame.GetComponent<MiniGameWindow>().menu.gameObject.activeSelf && !miniGame.GetComponent<MiniGameWindow>().menu.hidden) {
                // The collider stays off while the menu hides, so no second click can arrive
                // before onHide calls StartSpin.
                spin.GetComponent<AnchoredWidget>().isColliderEnabled = false;
                miniGame.GetComponent<MiniGameWindow>().menu.onHide = StartSpin;
                miniGame.GetComponent<MiniGameWindow>().menu.ShowOrHide();
            } else {
                StartSpin();
            }

            return true;
        });
    }

    void StartSpin() {
        if (_.player.Energy >= _.gameModel.spin_cost) {
            MiniGameTutorial mgt = miniGame.GetComponent<MiniGameTutorial>();
            if (mgt != null) {
                mgt.OnSpinStart();
            }

            _.instance.StartCoroutine(Spin());
        } else {
            // Turns the collider back on because the menu path in Start may have turned it off
            // before calling this.
            spin.GetComponent<AnchoredWidget>().isColliderEnabled = true;
            openPopupIfNoEnergy();
        }
    }

    IEnumerator Spin() {

        float deltaTime = 0f;
        float time = 1;

        // Incremented before PetWheelAnimation(true), so the first spin has count 1 and the pet
        // animates from the third spin on.
        spinCounter++;

        spin.GetComponent<AnchoredWidget>().isColliderEnabled = false;
        miniGame.GetComponent<MiniGameWindow>().takeEnergy();
        miniGame.GetComponent<MiniGameWindow>().EnablePetButton(false);
        miniGame.GetComponent<MiniGameWindow>().OnSpinStart();
        PetWheelAnimation(true);

        _isWheeling = true;
        // Set by whichever callback runs; on failure response stays null, which the check after
        // the free-spin loop relies on.
        bool hasResponse = false;

        // The first spin creates the FX at z -7.95 under the wheel; later spins only switch its
        // emission back on, since each spin ends by switching it off.
        if (createdWheelFx == null) {
            createdWheelFx = GameObject.Instantiate(wheelFX);
            createdWheelFx.transform.parent = transform;
            createdWheelFx.transform.position = transform.position.getWithZ(-7.95f);
        } else {
            enableWheelParticles(true);
        }

        SpinResponse response = null;

        // Both callbacks write locals captured by this coroutine, and either one ends the
        // free-spin loop below.
        _.endpoints.SpinWheel(
            delegate(SpinResponse sr) {
                hasResponse = true;
                response = sr;
            },
            delegate {
                // On failure the wheel plays a random ending and resets to zero degrees. The spin
                // button, the pet button and the spin state come back when the error popup is closed.
                PetWheelAnimation(false);

                Animator animator = wheel.GetComponentInChildren<Animator>();
                Wheel failedWheel = wheel.GetComponentInChildren<Wheel>();
                Wheel.EndAnimation ending = failedWheel.drawRandomEnding();

                _.audioManager.CancelTrackWithIdOrName(-1, "kolo_loop");

                animator.SetTrigger(ending.trigger);

                hasResponse = true;
                enableWheelParticles(false);

                wheel.transform.localEulerAngles = new Vector3(0, 0, 0);

                ModalPopup popup = _.windowManager.OpenWindow(_.WindowsCatalogue.modalPopup).GetComponent<ModalPopup>();
                popup.Init( _.lockit.Get("server_error", _.language), delegate() {
                    _.windowManager.CloseWindow(popup.gameObject);
                    _.EnableTouch();
                    spin.GetComponent<AnchoredWidget>().isColliderEnabled = true;
                    miniGame.GetComponent<MiniGameWindow>().EnablePetButton(true);
                    miniGame.GetComponent<MiniGameWindow>().OnSpinEnd();
                    _isWheeling = false;
                });


            });

        Wheel wheelComponent = wheel.GetComponentInChildren<Wheel>();

        Animator wheelAnimator = wheel.GetComponentInChildren<Animator>();
        wheelAnimator.SetTrigger("Start");

        // The start clip always plays in full, even if the response arrives during it.
        yield return new WaitForSeconds(wheelComponent.startClip.length);

        int loopTrackId = _.audioManager.playAudio("kolo_loop", true);

        while (!hasResponse) {
            // Free spin at rotationSpeed degrees per second, scaled by frame time.
            wheel.transform.Rotate(0, 0, Time.deltaTime * wheelComponent.rotationSpeed);
            yield return null;
        }

        // A failed request leaves no response: its error callback has ended the spin, but the loop
        // sound may have started after it, during the start clip.
        if (response == null) {
            _.audioManager.CancelTrackWithIdOrName(loopTrackId, "kolo_loop");
            yield break;
        }

        int index = Array.IndexOf(actions, response.action);

        if (index >= 0) {

            // For example, 8 actions and index 2 give a stop angle of 90 degrees.
            float angle = (float)index / actions.Length * 360;

            deltaTime = 0f;
            var start = wheel.transform.localEulerAngles.z;
            var end = angle;
            // The wheel only turns in the negative direction, so the target is pulled below the
            // start angle. For example, start 30 and angle 90 become end -270 and distance -300.
            if (end > start)
                end -= 360f;
            var distance = end - start;
            // Distance is zero or negative, so time only comes out positive if rotationSpeed is
            // negative too. In that case the stopping pass keeps the same speed as the free spin.
            time = distance / wheelComponent.rotationSpeed;

            while (deltaTime < time) {
                // deltaTime is clamped to time, so the last frame lands exactly on end; if time is
                // zero or less the loop is skipped and the wheel stays where it is.
                deltaTime = Mathf.Min(time, deltaTime + Time.deltaTime);
                float p = deltaTime / time;
                wheel.transform.localEulerAngles = new Vector3(0, 0, start + p * distance);
                yield return null;
            }

            PetWheelAnimation(false);

            // The ending is chosen at random, independent of the prize, and its clip length sets
            // both waits below.
            Wheel.EndAnimation ending = wheelComponent.drawRandomEnding();
            _.audioManager.CancelTrackWithIdOrName(loopTrackId, "kolo_loop");

            wheelAnimator.SetTrigger(ending.trigger);

			yield return new WaitForSeconds(ending.clip.length * particleEndClipOffset);

            enableWheelParticles(false);
            PlayEndMovingSound(response.action);

			yield return new WaitForSeconds(ending.clip.length * (1 - particleEndClipOffset));

            MiniGameTutorial mgt = miniGame.GetComponent<MiniGameTutorial>();
            if (mgt != null) {
                mgt.OnSpinEnd();
            }

            // Each meter animates only when the start value differs from the server's; energy and
            // soft currency start from the local value minus the reported difference. For example,
            // local energy 10 with energyDiffrence 3 animates from 7 to the server's energy value.
            if (_.player.Play != response.playerData.meters["play"].value)
                miniGame.GetComponent<MiniGameWindow>().enqueuePlay(_.player.Play, response.playerData.meters["play"].value, 0, 1);
            if (_.player.Energy - response.energyDiffrence != response.playerData.meters["energy"].value)
                miniGame.GetComponent<MiniGameWindow>().enqueueEnergy(_.player.Energy - response.energyDiffrence, response.playerData.meters["energy"].value, 0, 1);
            if (_.player.SoftCurrency - response.scDiffrence != response.playerData.SoftCurrency) {
                miniGame.GetComponent<MiniGameWindow>().enqueueSoftCurrency(_.player.SoftCurrency - response.scDiffrence, response.playerData.SoftCurrency, 0, 3, false);
                // Invoke calls updateShopNotifications by name after 3 seconds.
                Invoke("updateShopNotifications", 3);
            }

            if (response.action == "sc1") {
                _.audioManager.playAudio("Reward_Money_Small_anim_mono");
                particle = particles[0];
            }
            else if (response.action == "sc2") {
                _.audioManager.playAudio("Reward_Money_Medium_anim_mono");
                particle = particles[1];
            }
            else if (response.action == "sc3") {
                // sc3 reuses the medium sound of sc2 but has its own burst.
                _.audioManager.playAudio("Reward_Money_Medium_anim_mono");
                particle = particles[2];
            }
            else if (response.action == "sc4") {
                _.audioManager.playAudio("Reward_Money_big_anim_mono");
                particle = particles[3];
            }

            // Update watches this burst and calls OnCoinsEnd once it ends.
            if (particle != null) {
                particle.Play();
            }

            if (response.action == "food") {

                // Read before playerData is replaced below; the target is the server's food meter
                // plus foodDiffrence.
                float currentFood = _.player.Food;
                float nextFood = response.playerData.meters["food"].value + response.foodDiffrence;

                Action callback = delegate() {
                    if (currentFood != nextFood) {
                        miniGame.GetComponent<MiniGameWindow>().enqueueFood(currentFood, nextFood, 1.2f, 1);
                    }
                };

                // With a tutorial present it decides when the food animation is queued; otherwise
                // the pet plays its eating trigger and the animation is queued at once.
                if (mgt != null) {
                    mgt.OnFood(callback);
                } else {
                    animal.GetComponentInChildren<Animator>().SetTrigger("EatAction");
                    callback();
                }
            }

            // Assigned after every comparison with the old values above, so those comparisons see
            // the state before the spin.
            _.player.playerData = response.playerData;

            if (response.action == "sc4") {
                animal.GetComponentInChildren<Animator>().SetTrigger("GoldenShower");
            }

            if (response.action == "bc") {
                _.windowManager.RemoveBlende();
                // The beauty contest opens behind a cloud transition, with a throbber blocking
                // input until the window is opened and given response.contestants.
                _.windowManager.cloudTransition.MakeCloudTransitions(0f, 0f, 0f,
                                                                   delegate() {
                    _.windowManager.CreateThrobberAndBlockInput();
                },
                                                                   null,
                                                                   delegate() {
                    _.windowManager.DisposeThrobberAndEnableInput();
                    var win = _.windowManager.OpenWindow(_.WindowsCatalogue.newBeautyContestWindow).GetComponent<BeautyContestWindow>();
                    _.audioManager.playTrack("pet_beauty_contest_poprawka_music_applause", 1f);
                    win.Init(response.contestants);
                });
            }

            if (response.action == "party") {
                if (mgt != null) {
                    mgt.OnParty();
                } else {
                    PartyStarter starter = new PartyStarter();
                    starter.StartParty();
                }
            }

            if (response.startBcTutorial) {
                miniGame.GetComponent<SendPetTutorial>().StartTutorial();
            }

            // When the new state cannot pay another spin, the pet is put to sleep with its music,
            // and the stored NoEnergyCount is raised by one.
            if (_.player.Energy < _.gameModel.spin_cost) {
                _.audioManager.playAudio("Reward_Energy_anim_mono");
                _.petInstance.GetComponent<Animator>().SetBool("Sleeping", true);
                _.audioManager.playTrack("pet_sleep_music");

                _.cookies.SetInt("NoEnergyCount", _.cookies.GetInt("NoEnergyCount", 0) + 1);
                Debug.Log("NoEnergyCount: " + _.cookies.GetInt("NoEnergyCount", 0) + " isLoggedIn" + _.fb.IsLoggedIn);
            }

            // Reached after every supported action, handing the button, the pet button and the
            // spin state back to the player.
            spin.GetComponent<AnchoredWidget>().isColliderEnabled = true;
            miniGame.GetComponent<MiniGameWindow>().EnablePetButton(true);
            miniGame.GetComponent<MiniGameWindow>().OnSpinEnd();
            _isWheeling = false;
        } else {
            throw new Exception("Unsupported action from server: " + response.action);
        }
    }

    /// <summary>
    /// Plays the signature sound for sc4, party and food; other actions play nothing here.
    /// </summary>
    private void PlayEndMovingSound(string action) {

        if (action == "sc4")
            _.audioManager.playAudio("Reward_Money_big_signature_mono");

        else if (action == "party")
            _.audioManager.playAudio("Reward_Play_signature_mono");

        else if (action == "food")
            _.audioManager.playAudio("Reward_Food_signature_mono");
    }

    /// <summary>
    /// Opens the gift shop; on quit, a player not logged in to Facebook gets the invite popup, and
    /// one who is logged in gets the friend selector.
    /// </summary>
    void openPopupIfNoEnergy() {
        GiftShop popup = _.windowManager.OpenWindow(_.WindowsCatalogue.giftShop).GetComponent<GiftShop>();
        popup.ShowShop(false);
        popup.openingMethod = "noEnergyWheel";

        popup.SetQuitButtonAction(delegate() {
            if (!_.fb.IsLoggedIn) {
                int counter = UnityEngine.PlayerPrefs.GetInt("facebookPopupShownCounter", 0);
                Debug.Log(string.Format("LOG IN BY FACEBOOK!!!! {0}", counter));
                FbInviteFriendsPopup fbpopup = _.windowManager.OpenWindow(_.WindowsCatalogue.fbInviteFriendsPopup).GetComponent<FbInviteFriendsPopup>();

                System.Action onAutoOpenLoginPopup = null;

                // The counter is checked before it is incremented, so showings 0, 5, 10 and so on
                // pass the callback that opens the other invite options.
                if (counter % 5 == 0) {
                    onAutoOpenLoginPopup = delegate() {
                        _.windowManager.OpenWindow(_.WindowsCatalogue.inviteOtherWaysPopup);
                    };
                }

                fbpopup.Init(onAutoOpenLoginPopup);
                UnityEngine.PlayerPrefs.SetInt("facebookPopupShownCounter", ++counter);
            } else {
                _.windowManager.OpenWindow(_.WindowsCatalogue.multiFriendSelector).GetComponent<MultiFriendSelector>().Init();
            }
        });
    }

    void openEnergyShop() {
        GameObject popup = _.windowManager.OpenWindow(_.WindowsCatalogue.giftShop);
        popup.GetComponent<GiftShop>().ShowShop(false);
    }

    /// <summary>
    /// Switches emission on every particle system under the FX instance; particles already emitted
    /// are not cleared by this.
    /// </summary>
    void enableWheelParticles(bool enable) {

        var fxParticles = createdWheelFx.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem fxParticle in fxParticles) {
            fxParticle.enableEmission = enable;
        }
    }

    /// <summary>
    /// Called by name through Invoke from Spin.
    /// </summary>
    void updateShopNotifications() {
        miniGame.GetComponent<MiniGameWindow>().SetShopNotificationValue();
    }

    void PetWheelAnimation(bool enable) {
        // For example, spins 3 and 6 animate the pet, while spins 1, 2 and 4 return here.
        if(spinCounter % 3 != 0)
            return;

        _.petInstance.GetComponent<Animator>().SetBool("WheelSpinning", enable);
        if (enable) {
            _.petInstance.GetComponent<Animator>().SetTrigger("WheelStart");
        }
    }

	void Update() {
		// Clearing the reference makes OnCoinsEnd fire only once for each burst.
		if (particle != null && !particle.IsAlive()) {
			particle = null;
			MiniGameTutorial mgt = miniGame.GetComponent<MiniGameTutorial>();
			if (mgt != null) {
				mgt.OnCoinsEnd();
			}
        }
    }
}
