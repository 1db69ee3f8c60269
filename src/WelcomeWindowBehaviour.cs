/*
 * When the animator enters the state this behaviour is attached to, it finds the open welcome
 * window and calls OnExit, which runs the login chosen before the Close trigger.
 */
using UnityEngine;

public class WelcomeWindowBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        GameObject window = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.welcomeWindow);
        if (window != null)
        {
            WelcomeWindow welcomeWindow = window.GetComponent<WelcomeWindow>();
            if (welcomeWindow != null)
            {
                welcomeWindow.OnExit();
            }
        }
    }
}
