using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one bubble pool and one particle pool per lane, filled on demand from the lane's prefab;
/// musicDots and poppingParticles need at least as many entries as there are lanes.
/// </summary>
public class MusicObjectGenerator : MonoBehaviour {
    public GameObject[] musicDots;
    public GameObject[] poppingParticles;

    private List<ObjectPool> dotsObjectPools;
    private List<ObjectPool> particlesObjectPools;

    public GameObject poolParent;

    public void Init(int numberOfLanes) {
        dotsObjectPools = new List<ObjectPool>();
        particlesObjectPools = new List<ObjectPool>();
        for (int i = 0; i < numberOfLanes; i++) {
            dotsObjectPools.Add(new ObjectPool());
            int localIndex = i;
            dotsObjectPools[dotsObjectPools.Count - 1].Init(0, () => createObject(localIndex), OnPush, poolParent.transform);
            particlesObjectPools.Add(new ObjectPool());
            particlesObjectPools[particlesObjectPools.Count - 1].Init(0, () => createParticles(localIndex), OnPush, poolParent.transform);
        }
    }

    public GameObject GetObjectForLane(int laneIndex, GameObject lane) {
        var getted = dotsObjectPools[laneIndex].Pop();
        getted.SetActive(true);
        getted.transform.parent = lane.transform;
        getted.transform.localScale = Vector3.one;
        return getted;
    }

    public GameObject GetParticlesForBubble(int laneIndex, Vector3 position) {
        var getted = particlesObjectPools[laneIndex].Pop();
        getted.SetActive(true);
        getted.GetComponent<ParticleSystem>().Clear();
        // A fresh PushMe returns the particles to this lane's pool after 0.6 seconds and then
        // removes itself.
        getted.AddComponent<PushMe>().Init(particlesObjectPools[laneIndex], 0.6f);
        getted.transform.position = position;
        // Detached from its parent so the burst stays where the bubble was popped.
        getted.transform.parent = null;
        return getted;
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
