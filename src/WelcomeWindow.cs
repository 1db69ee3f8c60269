/*
 * Lets the player choose Facebook login or device login. Each button logs an init step, stores the
 * chosen login action and fires the Animator "Close" trigger. The action runs only when OnExit is
 * called from WelcomeWindowBehaviour, and a successful login closes this window.
 */
using System;
using System.Collections;
using UnityEngine;

public class WelcomeWindow : MonoBehaviour
{
    public PetButton playButton;
    public PetButton fbButton;

    private Action login;

    void Start()
    {
        @_.endpoints.RegisterInitStep("WelcomeWindow");
        @_.windowManager.DisposeThrobberAndEnableInput();

        fbButton.OnClicked.Set(ti =>
        {
            @_.endpoints.RegisterInitStep("FbClick");
            login = () => @_.initializer.LoginToFacebook(() => @_.windowManager.CloseWindow(gameObject));
            this.GetComponent<Animator>().SetTrigger("Close");
            return true;
        });
        playButton.OnClicked.Set(ti =>
        {
            @_.endpoints.RegisterInitStep("PlayClicked");
            login = () => @_.initializer.DeviceLogin(() => @_.windowManager.CloseWindow(gameObject));
            this.GetComponent<Animator>().SetTrigger("Close");
            return true;
        });
    }

    public void OnExit()
    {
        // Requires an earlier button click, since login is assigned only in the click handlers.
        login();
    }

    private IEnumerator ToTheLogin(Action login)
    {
        @_.windowManager.cloudTransition.ShowClouds();
        yield return new WaitForSeconds(0.6f);
        @_.endpoints.RegisterInitStep("CloudsShowed");
        if (login != null) login();
    }
}
