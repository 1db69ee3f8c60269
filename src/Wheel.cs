/*
 * Holds a wheel's start clip, its rotation speed and a weighted list of ending animations, and
 * draws an ending with probability proportional to its weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Wheel : MonoBehaviour
{
    [Serializable]
    public class EndAnimation
    {
        public AnimationClip clip;
        public string trigger;
        public float weight;
    }

    public AnimationClip startClip;
    public List<EndAnimation> endings;
    public float rotationSpeed = -720f;

    public EndAnimation drawRandomEnding()
    {
        float sum = 0f;
        foreach (var ending in endings)
        {
            sum += ending.weight;
        }

        // Example with weights 1 and 3: sum is 4, and a position of 2.5 passes the first ending at
        // cumulative 1 and picks the second at 4. If no cumulative exceeds position, the last
        // ending is returned, and an empty list gives null.
        var position = UnityEngine.Random.value * sum;

        float cumulative = 0f;
        foreach (var ending in endings)
        {
            cumulative += ending.weight;

            if (cumulative > position)
            {
                return ending;
            }
        }

        if (endings.Count > 0)
        {
            return endings[endings.Count - 1];
        }

        return null;
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
