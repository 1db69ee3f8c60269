/*
 * Animates one float shader property on a set of materials from a start value to an end value over
 * a span of seconds, then removes itself. InitAnimation stores the settings and restarts the
 * clock. Each Update frame then writes the interpolated value to every material. Once the span is
 * reached, it writes the end value, destroys this component and calls onFinish.
 */
using System;
using UnityEngine;

public class AnimateClothes : MonoBehaviour
{
    private bool animate;

    private float timeSpan;
    private float currentTime;
    private float endValue,startValue;

    private Material[] toAnimate;
    private string paramName;

    private Action onFinish;

    public void InitAnimation(float timeSpan, float startValue, float endValue, Material[] toAnimate, string paramName,Action onfinish)
    {
        this.timeSpan = timeSpan;
        this.endValue = endValue;
        this.startValue = startValue;

        this.toAnimate = toAnimate;
        this.paramName = paramName;

        this.onFinish = onfinish;

        currentTime = 0;
        animate = true;

    }

    private void Update()
    {
        if(animate)
        {
            // A zero or negative timeSpan takes this branch on the first frame, so the division by
            // timeSpan below is not reached.
            if(currentTime>=timeSpan)
            {
                animate = false;
                for(int i = 0; i < toAnimate.Length; i++)
                {
                    toAnimate[i].SetFloat(paramName, endValue);
                }
                // This removes only the component, not the GameObject, and the removal takes
                // effect after the frame, so onFinish below still runs.
                Destroy(this);
                onFinish();
            }
            else
            {
                for(int i = 0; i < toAnimate.Length; i++)
                {
                    // endValue itself is written once currentTime reaches timeSpan, above.
                    toAnimate[i].SetFloat(paramName, Mathf.Lerp(startValue, endValue, currentTime / timeSpan));
                }

                // Time advances after the write, so the first frame writes startValue. With
                // timeSpan 2 and a deltaTime of 0.5, the fractions written are 0, 0.25, 0.5 and
                // 0.75, and then the end value.
                currentTime += Time.deltaTime;
            }


        }
    }

}
