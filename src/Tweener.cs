using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tween motion/events for animation
/// </summary>
public class Tweener : MonoBehaviour
{

    /// <summary>
    /// Plays tweens each frame: each named queue runs its tweens one after another, while the
    /// simultaneous list runs all its tweens together.
    /// </summary>
    public AnimationCurve statCurve;

    private Dictionary<string, TweenQueue> queues;

    private List<iTween> simultaneousTweenList = new List<iTween>();

    void Awake()
    {
        // The queue keys are fixed here; enqueue with any other key throws.
        queues = new Dictionary<string, TweenQueue>();

        // Initialization of tween queues, one for each individual type
        queues["food"] = new TweenQueue();
        queues["play"] = new TweenQueue();
        queues["energy"] = new TweenQueue();

        queues["energyBar"] = new TweenQueue();
        queues["softCurrency"] = new TweenQueue();
        queues["starIcon"] = new TweenQueue();
        queues["starsNumber"] = new TweenQueue();
    }

    void Update()
    {
        // for each queue in the dictionary, update the queue
        foreach (TweenQueue queue in queues.Values)
        {
            queue.update();
        }
        // Every simultaneous tween is updated before the finished ones are removed, so a tween
        // finishing this frame still gets its final callback.
        foreach (iTween tween in simultaneousTweenList)
        {
            tween.Update();
        }
        simultaneousTweenList.RemoveAll((iTween tween) => { return tween.isFinished(); });
    }

    /// <summary>
    /// enbqueue tween in queue using string key
    /// </summary>
    /// <param name="key">queue to reference in the dictionary</param>
    /// <param name="tween">tween to add to back of queue</param>
    public void enqueue(string key, iTween tween)
    {
        // Unknown keys throw instead of creating a queue, which keeps the set of channels fixed.
        if (queues.ContainsKey(key))
        {
            queues[key].enqueue(tween);
        }
        else
        {
            throw new Exception("No tween queue for key: " + key);
        }
    }

    public void AddToSimultaneousList(iTween tween)
    {
        simultaneousTweenList.Add(tween);
    }

    /// <summary>
    /// ITween interface providing required methods
    /// </summary> 
    public interface iTween
    {

        void Update();
        bool isFinished();
        float getEnd();
    }

    /// <summary>
    /// LabelTween class for text-based tweens
    /// </summary>
    public class LabelTween : iTween
    {

        public float delay;
        public float start, end, time;
        public Action<float> callback;
        public AnimationCurve curve;

        /// <summary>
        /// t counts elapsed time including the delay and is clamped to delay + time, so the last
        /// update always reaches the curve's end.
        /// </summary>
        private float t;

        public bool Finished
        {
            get { return t >= time + delay; }
        }

        public bool isFinished()
        {
            return Finished;
        }

        public float getEnd()
        {
            return end;
        }

        public void Update()
        {
            // For example, delay 0.2 and time 1 give t = 0.7 at half way, so the curve is sampled
            // at 0.5.
            t = Mathf.Min(t + Time.deltaTime, delay + time);

            if (t >= delay)
            {
                // get normalized evaluation of t in relation to the animation curve
                float normalizedValue = (time != 0) ? curve.Evaluate((t - delay) / time) : 1;
                // get normalized value between start and value, then take floor value for processing
                float value = Mathf.Floor(start + normalizedValue * (end - start));

                // The callback fires on every frame once the delay has passed, including frames
                // after the end is reached.
                callback(value);

            }
        }
    }

    /// <summary>
    /// Angle tween. Tween a specific angle for rotational motion.
    /// </summary>
    public class AngleTween : iTween
    {

        public float delay;
        public float start, end, time;
        public Action<float> callback;
        public AnimationCurve curve;

        private float t;

        public bool Finished
        {
            get { return t >= time + delay; }
        }

        public bool isFinished()
        {
            return Finished;
        }

        public float getEnd()
        {
            return end;
        }


        public void Update()
        {

            // Same timing as LabelTween, but the value is not floored, so rotation stays smooth.
            t = Mathf.Min(t + Time.deltaTime, delay + time);

            if (t >= delay)
            {
                // get normalized evaluation of t in relation to the animation curve
                float normalizedValue = (time != 0) ? curve.Evaluate((t - delay) / time) : 1;
                // get normalized value between start and end
                float value = start + normalizedValue * (end - start);

                callback(value);
            }

        }
    }

    /// <summary>
    /// Visibility tween. Used for fading visible/invisible items.
    /// </summary>
    public class VisivilityTween : iTween
    {
        private float startAlpha;
        private float endAlpha;
        private Material material;
        private float currentTime;
        private bool haveEnded; 
        /// <summary>
        /// The renderer's material is read once here; the object must have a Renderer.
        /// </summary>
        public VisivilityTween(GameObject icon, float startAlpha, float endAlpha)
        {
            this.startAlpha = startAlpha;
            this.endAlpha = endAlpha;
            this.material = icon.GetComponent<Renderer>().material;
            currentTime = 0;
        }

        /// <summary>
        /// The fade always lasts 0.5 seconds and is eased with a cubic in-out curve.
        /// </summary>
        public void Update()
        {
            currentTime += Time.deltaTime;
            haveEnded = false;
            if (currentTime >= 0.5f)
            {
                haveEnded = true;
                // Sets the end alpha exactly so the fade never stops just short of it.
                material.color = new Color(material.color.r, material.color.g, material.color.b, endAlpha);
            }
            else
            {

                float eased = Tween.EaseInOutCubic(currentTime / 0.5f);
                material.color = material.color.getWithAlpha(Mathf.Lerp(startAlpha, endAlpha, eased));
            }
            
        }

        public bool isFinished()
        {
            return haveEnded;
        }

        public float getEnd()
        {
            // A fade has no numeric end value, so this always returns 0.
            return 0;
        }
    }

    private class TweenQueue
    {
        //  ---- Internal Fields ---- 
        private Queue<iTween> queue = new Queue<iTween>();

        //  ---- Public Methods ---- 

        public void enqueue(iTween tween)
        {
            queue.Enqueue(tween);
        }

        /// <summary>
        /// Only the front tween advances; the next one starts on the frame after this one finishes,
        /// so queued tweens never overlap.
        /// </summary>
        public void update()
        {
            //if tweens in array, update the tween at the front of the queue
            if (queue.Count > 0)
            {
                iTween tween = queue.Peek();
                tween.Update();


                // if tween finished, remove it from the queue to prepare tween for next step
                if (tween.isFinished())
                {
                    queue.Dequeue();
                }
            }
        }

        // ---- Public Accessors ---- 

        public int Count
        {
            get { return queue.Count; }
        }
    }
}
