/*
 * Runs the first action at once, waits the given seconds, runs the second, then destroys only this
 * component, so its GameObject stays in place.
 */
using UnityEngine;
using System;
using System.Collections;

public class DoAndDie : MonoBehaviour {

	private float timeToWait;
	private Action firstAction;
	private Action secondAction;

	public void Init(float timeToWait, Action firstAction, Action secondAction){
		this.timeToWait = timeToWait;
		this.firstAction = firstAction;
		this.secondAction = secondAction;

		StartCoroutine("DoTheThing");
	}

	private IEnumerator DoTheThing(){
		if(firstAction != null)
			firstAction ();

		yield return new WaitForSeconds(timeToWait);

		if(secondAction != null)
			secondAction();

		Destroy(this);
	}

}
