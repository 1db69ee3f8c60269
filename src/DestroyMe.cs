/*
 * Destroys its GameObject after the given seconds, running the optional callback just before.
 */
using UnityEngine;
using System;

public class DestroyMe : MonoBehaviour {

	private Action onFinish;

	public void Init(float time, Action onDestroy = null){
		onFinish = onDestroy;
		Invoke("destroy",time);
	}

	void destroy(){
		if(this.gameObject != null){
			if(onFinish != null) onFinish();
			Destroy(this.gameObject);
		}
	}
}
