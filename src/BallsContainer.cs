/*
 * Records an end flag and runs an optional callback; both signal methods set the same flag, which
 * HaveEnded reports.
 */
using UnityEngine;

public class BallsContainer : MonoBehaviour {
public GameObject[] balls;
bool ended;

public System.Action onEndSlide;
public System.Action onSignalEnd;

public void SetEndDelegate(System.Action del)
{
    // Replaces any earlier slide-end callback.
    this.onEndSlide = del;
}

public void SignalEnd()
{
    this.ended = true;

    if(this.onSignalEnd != null){
	onSignalEnd.Invoke();
    }
}

public void SingnalEndSlide()
{
    this.ended = true;

    if(this.onEndSlide != null){
	onEndSlide.Invoke();
    }
}

public bool HaveEnded()
{
    return this.ended;
}

}
