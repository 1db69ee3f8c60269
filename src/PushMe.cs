/*
 * After the given delay, pushes its GameObject back into the pool and removes this component.
 */
using UnityEngine;

public class PushMe : MonoBehaviour {
    ObjectPool poolToPush;

    public void Init(ObjectPool poolToPush, float time) {
        this.poolToPush = poolToPush;

        Invoke("PushToPool", time);
    }

	void PushToPool () {
        poolToPush.Push(gameObject);
        Destroy(this);
	}
}
