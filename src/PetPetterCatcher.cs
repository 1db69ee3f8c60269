using UnityEngine;
using Chui;

/// <summary>
/// catches touches on pet for FEED EM part
/// </summary>
public class PetPetterCatcher : MonoBehaviour {
    public DragListener dragListener;

    /// <summary>
    /// Times are in seconds. A tap must end within 0.1s of touch start, a stroke counts after 0.3s
    /// of moving, and after 2.8s of continuous touch a new play may be sent.
    /// </summary>
    private float timeLimit = 0.1f, timeLimitOnMove = 0.3f, timeStart, timeReset = 2.8f, timeTouchStart;
    bool playWasSend;
    
    void Start(){
        Util.GetEventHandlers(gameObject).onTouchBegan.Add((TouchInfo ti) =>
        {
            return OnBeganAction(ti);
        });
        Util.GetEventHandlers(gameObject).onTouchMoved.Add((TouchInfo ti) =>
        {
            return OnUpdateAction(ti);
        });
        Util.GetEventHandlers(gameObject).onTouchEnded.Add((TouchInfo ti) =>
        {
            return OnClickAction(ti);
        });
    }

    private bool OnBeganAction(TouchInfo ti)
    {
        timeTouchStart = Time.time;
        // Every new touch may send one play again.
        playWasSend = false;
        return true;
    }

    void AddPlay(string how, float time)
    {
        // Set before the server call, so further moves in the same touch send nothing while the
        // reply is still pending.
        playWasSend = true;
        _.endpoints.PetThePet(delegate(PeThePetReposnse petterResponse)
        {
            GameObject miniGameWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);
            // The queued target is the server's play meter value plus the reported gain; the last
            // argument is the animation time, 2.5s for a swipe and 8s for a tap. A window closed
            // meanwhile has no meter to move, but the player data is still kept.
            if (miniGameWindow != null)
                miniGameWindow.GetComponent<MiniGameWindow>().enqueuePlay(_.player.Play, petterResponse.playerData.meters["play"].value + petterResponse.playDiffrence, 0f, time);
            _.player.playerData = petterResponse.playerData;
        }, how);
    }

    private bool OnUpdateAction(TouchInfo ti)
    {
        // Holding for 2.8s restarts the window, so a long stroke can send one swipe per 2.8s.
        if (Time.time >= timeTouchStart + timeReset)
        {
            timeTouchStart = Time.time;
            playWasSend = false;
        }

        // No play is sent while the pet is already playing its animation.
        if (playWasSend || _.petInstance.GetComponent<PetInfo>().isPetAtPlayingAnimation())
        {
            return true;
        }

        // sends play that user swipe pet; one time
        MiniGameTutorial tutorial = null;
        GameObject miniGameWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);
        if (miniGameWindow != null)
        {
            tutorial = miniGameWindow.GetComponent<MiniGameTutorial>();
        }

        if (Time.time >= timeTouchStart + timeLimitOnMove)
        {
            if (tutorial != null)
            {
                tutorial.OnTapPet("swipe");
            }
            _.petInstance.GetComponent<Animator>().SetTrigger("Guasku");
            AddPlay("swipe", 2.5f);
        }
        return true;
    }

    private bool OnClickAction(TouchInfo ti)
    {
        if (playWasSend || _.petInstance.GetComponent<PetInfo>().isPetAtPlayingAnimation())
        {
            return true;
        }
        // sends play that user pet a pet; one time
        MiniGameTutorial tutorial = null;
        GameObject miniGameWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);
        if (miniGameWindow != null)
        {
            tutorial = miniGameWindow.GetComponent<MiniGameTutorial>();
        }

        // A short touch counts as a tap regardless of distance; otherwise it needs to move more
        // than 7% of the camera's orthographic size to count as a swipe.
        if (Time.time <= timeTouchStart + timeLimit)
        {
            if (tutorial != null)
            {
                tutorial.OnTapPet("play");
            }
            AddPlay("play", 8f);
            _.petInstance.GetComponent<Animator>().SetTrigger("PlayAction");
        }
        else if ((ti.position - ti.startPosition).magnitude > _.perspectiveCamera.orthographicSize*0.07f)
        {
            if (tutorial != null)
            {
                tutorial.OnTapPet("swipe");
            }
            _.petInstance.GetComponent<Animator>().SetTrigger("Guasku");
            AddPlay("swipe", 2.5f);
        } 
        return true;
    }
}
