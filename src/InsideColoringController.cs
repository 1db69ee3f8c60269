/*
 * Animates a mask's top anchor to show a fill level from 0 to 5, where each unit is a fifth of the
 * anchor range. Animate turns two levels into a ColoringAnimation, queues it and spawns a fresh
 * particle effect. Update advances only the head of the queue and drops it once it reports done,
 * so queued fills play one after another. lastAnimateToValue holds the last queued target; it
 * filters repeats and is the start point for AnimateFromLast.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class InsideColoringController : MonoBehaviour
{


    public GameObject mask;
    public GameObject particlesFxUp;
    private GameObject particlesFxUpInstance = null;
    /// <summary>
    /// Holds -1 until the first accepted Animate, and again after CancelAllAndClear.
    /// </summary>
    private int lastAnimateToValue = -1;

    private Queue<ColoringAnimation> animationQueue = new Queue<ColoringAnimation>();


    public void Animate(int valueOld, int valueNew, float duration, System.Action onFinish = null)
    {
        // Rejects a repeat of the last target, a call that does not change the level and any
        // target of zero or below, so none of these spawn particles or queue work.
        if (lastAnimateToValue == valueNew || valueNew == valueOld || valueNew <= 0) return;

        HandleParticles();


        lastAnimateToValue = valueNew;
        // Levels map to anchor fractions: Animate(2, 4, 1.5f) queues 0.4 to 0.8 over 1.5 × 2/5 =
        // 0.6 seconds.
        animationQueue.Enqueue(new ColoringAnimation(valueOld / 5f, valueNew / 5f, calculateDuration(duration, valueOld, valueNew), onFinish));
    }

    public void AnimateFromLast(int valueNew, float duration)
    {
        Animate(lastAnimateToValue, valueNew, duration);
    }

    public void CancelAllAndClear()
    {
        // Replacing the queue means onFinish callbacks of pending animations never run.
        animationQueue = new Queue<ColoringAnimation>();
        lastAnimateToValue = -1;
        mask.GetComponent<Chui.AnchoredWidget>().topAnchor.relative = 0;
    }

    private void HandleParticles()
    {
        if (particlesFxUpInstance != null)
        {
            Destroy(particlesFxUpInstance);

        }
        particlesFxUpInstance = Instantiate(particlesFxUp);
        particlesFxUpInstance.transform.SetParent(transform);
        particlesFxUpInstance.transform.localPosition = Vector3.zero;
        particlesFxUpInstance.AddComponent<DestroyMe>().Init(1f);
    }

    private float calculateDuration(float duration, int valueFrom, int valueTo)
    {
        return duration * (Mathf.Abs(valueTo - valueFrom) / 5f);
    }

    private void Update()
    {

        // The head animation writes the mask anchor every frame, and Do returns true on the frame
        // it reaches its end.
        if (animationQueue.Count > 0 && animationQueue.Peek().Do(Time.deltaTime, mask))
        {
            animationQueue.Dequeue();
        }
    }

    public class ColoringAnimation
    {
        private float minValue;
        private float maxValue;
        private float currentTime;
        private float duration;
        private bool haveEnded;
        private System.Action onFinish;

        public ColoringAnimation(float min, float max, float duration, System.Action onFinish = null)
        {
            currentTime = 0;
            haveEnded = false;
            this.duration = duration;
            minValue = min;
            maxValue = max;
            this.onFinish = onFinish;
        }

        public bool Do(float deltaTime, GameObject mask)
        {

            currentTime += deltaTime;
            if (currentTime >= duration)
            {
                haveEnded = true;
                // Lerp at 1 is maxValue, so the last frame lands exactly on the target however far
                // currentTime overshot.
                mask.GetComponent<Chui.AnchoredWidget>().topAnchor.relative = Mathf.Lerp(minValue, maxValue, 1);
                if (onFinish != null)
                    onFinish();
            }
            else
            {
                var t = Tween.EaseInOutCubic(currentTime / duration);
                mask.GetComponent<Chui.AnchoredWidget>().topAnchor.relative = Mathf.Lerp(minValue, maxValue, t);
            }

            return haveEnded;
        }
    }
}
