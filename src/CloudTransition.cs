/*
 * Runs screen transitions behind an animated cloud overlay. Caller actions are timed around the
 * moment the clouds cover the screen, and touch input is blocked meanwhile. The cloud and throbber
 * objects are instantiated lazily from prefabs on first use. Cloud state is driven through the
 * Animator's "coveredScreen" bool, and CloudsEventFire reports when each animation ends.
 */
using UnityEngine;
using System.Collections;
using System;
using Chui;

public class CloudTransition : MonoBehaviour {

	private Action beforeAction;
	private Action middleAction;
	private Action afterAction;
	private Action cloudsEndEvent;

	private float beforeWait;
	private float middleWait;
	private float afterWait;

	public GameObject TransitionClouds;
	public GameObject TouchBlocker;
	public GameObject _transitionCloudsInstance;
	public GameObject ThrobberPrefab;
	private GameObject _throbberInstance;

	private GameObject transitionCloudsInstance{
		get{ 
			if(_transitionCloudsInstance == null)
				_transitionCloudsInstance = Instantiate(TransitionClouds);
			return _transitionCloudsInstance;
		}
	}
	
	private GameObject throbberInstance{
		get{ 
			if(_throbberInstance == null)
				_throbberInstance = Instantiate(ThrobberPrefab);
			return _throbberInstance;
		}
	}


	/// <summary>
	/// Stores the actions and waits in fields read by the Transition coroutine, so a second call
	/// before the first finishes replaces the values it has not yet read.
	/// </summary>
	public void MakeCloudTransitions(float beforeWait, float middleWait, float afterWait, Action before, Action middle, Action after){

		beforeAction = before;
		middleAction = middle;
		afterAction = after;

		this.beforeWait = beforeWait;
		this.middleWait = middleWait;
		this.afterWait = afterWait;
		StartCoroutine("Transition");
	}

	/// <summary>
	/// Shows the clouds and hands HideClouds to the action, which decides when to uncover the
	/// screen. Touch input is left as it is.
	/// </summary>
	public void MakeCloudTransitions( Action<Action> action){
		ShowClouds();
		action.Invoke(HideClouds);
	}

	public void MakeSimpleCloudTransitions(Action mainAction){
		
		beforeAction = null;
		middleAction = mainAction;
		afterAction = null;
		
		beforeWait = 0;
		middleWait = 0;
		afterWait = 0.2f;
		StartCoroutine("Transition");
	}

	/// <summary>
	/// Order: block touch, wait beforeWait, run before, wait middleWait, show clouds, wait 0.9 s,
	/// run middle, wait afterWait, hide clouds, run after, unblock touch. With
	/// MakeSimpleCloudTransitions, the main action runs 0.9 s after the call, and the clouds hide
	/// 0.2 s later.
	/// </summary>
	IEnumerator Transition(){
		EnableTouchInput(false);
		yield return new WaitForSeconds(beforeWait);
		if(beforeAction != null)
		   beforeAction();
		yield return new WaitForSeconds(middleWait);
		
		ShowClouds();
		
		yield return new WaitForSeconds(0.9f);
		
		if(middleAction != null)
			middleAction();
		yield return new WaitForSeconds(afterWait);
		HideClouds();
		
		if(afterAction != null)
			afterAction();
		EnableTouchInput(true);
	}

	public void SetCloudsAnimationEndEvents(Action onShow, Action onHide){
		CloudsEventFire cloudsEventFire = transitionCloudsInstance.GetComponent<CloudsEventFire>();
		cloudsEventFire.SetActionsToFire(onShow,onHide);
	}

	public void ShowClouds(){
		transitionCloudsInstance.SetActive(true);
		transitionCloudsInstance.GetComponent<Animator>().SetBool("coveredScreen",true);
		
		_.audioManager.playAudio("Clouds_appear",false,1f);
	}

	public Vector3 getCloudsPosition(){
		return transitionCloudsInstance.transform.position;
	}
	
	public void OnShowCloudsEnd(){
	}

	public void ShowThrobber(){
		throbberInstance.SetActive(true);
	}

	public void DestroyThrobber(){
		if(throbberInstance != null)
			Destroy(throbberInstance);
	}

	public void HideClouds(){
		
		_.audioManager.playAudio("Clouds_disappear",false,1f);
		
		if(transitionCloudsInstance != null)
			transitionCloudsInstance.GetComponent<Animator>().SetBool("coveredScreen",false);

		DestroyThrobber();
	}

	/// <summary>
	/// The blocker is active while input is disabled. When a slave camera exists, the blocker is
	/// placed at that camera's z minus twice its own depth, in front of other widgets.
	/// </summary>
	public void EnableTouchInput(bool value){
		TouchBlocker.SetActive(!value);
		if(GetComponent<Root>().slaveCameras.Count > 0){
			Vector3 camPos = GetComponent<Root>().slaveCameras[0].transform.localPosition;
			TouchBlocker.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(0,0,camPos.z - TouchBlocker.GetComponent<AnchoredWidget>().Depth * 2));
		}
	}


}
