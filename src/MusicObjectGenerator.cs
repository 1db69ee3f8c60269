/*
 * Keeps one dot pool and one particle pool per lane, each filling from the prefab at that lane's
 * index in musicDots or poppingParticles. Dots are popped when spawned and come back through Push.
 * Particles send themselves back through a PushMe timer. Both kinds of pool hide objects as they
 * are pushed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicObjectGenerator : MonoBehaviour {
    public GameObject[] musicDots;
    public GameObject[] poppingParticles;

    private List<ObjectPool> dotsObjectPools;
    private List<ObjectPool> particlesObjectPools;

    public GameObject poolParent;

    /// <summary>
    /// Both prefab arrays need at least numberOfLanes entries, since the lane index selects the
    /// prefab.
    /// </summary>
    public void Init(int numberOfLanes) {
        dotsObjectPools = new List<ObjectPool>();
        particlesObjectPools = new List<ObjectPool>();
        for (int i = 0; i < numberOfLanes; i++) {
            dotsObjectPools.Add(new ObjectPool());
            int localIndex = i;
            // The lane index is copied so each pool's factory closure builds its own lane's
            // prefab.
            dotsObjectPools[dotsObjectPools.Count - 1].Init(0, () => createObject(localIndex), OnPush, poolParent.transform);
            particlesObjectPools.Add(new ObjectPool());
            particlesObjectPools[particlesObjectPools.Count - 1].Init(0, () => createParticles(localIndex), OnPush, poolParent.transform);
        }
    }

    public GameObject GetObjectForLane(int laneIndex, GameObject lane) {
        // The dot is reactivated and reparented under its lane, so its local position follows that
        // lane.
        var dot = dotsObjectPools[laneIndex].Pop();
        dot.SetActive(true);
        dot.transform.parent = lane.transform;
        dot.transform.localScale = Vector3.one;
        return dot;
    }

    public GameObject GetParticlesForBubble(int laneIndex, Vector3 position) {
        var particles = particlesObjectPools[laneIndex].Pop();
        particles.SetActive(true);
        particles.GetComponent<ParticleSystem>().Clear();
        // A new PushMe is attached on every pop; it returns the particles to this lane's pool
        // after 0.6 s and then removes itself.
        particles.AddComponent<PushMe>().Init(particlesObjectPools[laneIndex], 0.6f);
        particles.transform.position = position;
        // The particles are detached from any parent so they stay at the given world position.
        particles.transform.parent = null;
        return particles;
    }

    public void Push(int laneIndex, GameObject toPush) {
        dotsObjectPools[laneIndex].Push(toPush);
    }

    GameObject createParticles(int laneIndex) {
        var toInstantiate = poppingParticles[laneIndex];
        return GameObject.Instantiate(toInstantiate);
    }

    GameObject createObject(int laneIndex) {
        var toInstantiate = musicDots[laneIndex];
        return GameObject.Instantiate(toInstantiate);
    }

    void OnPush(GameObject obj) {
        obj.SetActive(false);
    }
}
