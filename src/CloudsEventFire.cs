/*
 * Holds one-shot callbacks for the end of the cloud show and hide animations; each is cleared
 * after it fires.
 */
using UnityEngine;
using System;

public class CloudsEventFire : MonoBehaviour {
	
	public Action onShow;
	public Action onEnd;

	public void OnShowEnd(){
		if(onShow != null)
			onShow();
		onShow = null;
	}
	public void OnHideEnd(){
		if(onEnd != null)
			onEnd();
		onEnd = null;
	}

	public void SetActionsToFire(Action fireOnStart, Action fireOnStop){
		this.onShow = fireOnStart;
		this.onEnd = fireOnStop;
	}
}
