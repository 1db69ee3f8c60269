/*
 * Drives pet mood animations and a swipe reaction. A swipe is a touch that never drifts more than
 * one unit horizontally from its start, ends more than one unit from its start and lasts under
 * half a second; it fires Guasku. Each frame while the pet exists, low play or food shows the sad
 * labels and counts sadTimer down to fire Hungry or Bored, and a separate idle countdown fires
 * ButtflyTrg.
 */
using UnityEngine;
using System.Collections.Generic;
using Chui;

public class PetBehaviour : MonoBehaviour {
	public Chui.TextContent sadLabel;
	public Chui.TextContent sadTime;

	Animator animator = null;

	float sadTimer = 0;

	float swipeThreshold = 1f, minSwipeDist = 1f;

	private bool isSwiping = false;
	private Vector2 swipeStart;           
	float swipeTime;

	float timeLeftForIdle = 999.0f;

	int sadTriggerCount = 0;

	void Start () {
		// The first sad countdown lasts 7 seconds of time spent in the sad state.
		sadTimer = 7;
		Util.GetEventHandlers(gameObject).onTouchBegan.Add((Chui.TouchInfo ti) => {
			isSwiping = true;
			swipeTime = Time.time;
			Debug.Log("Start swipe");
			return true;
		});
		Util.GetEventHandlers(gameObject).onTouchMoved.Add((Chui.TouchInfo ti) => {
			if (Mathf.Abs(ti.startPosition.x - ti.position.x) > swipeThreshold) {
				isSwiping = false;
				Debug.Log("Not a swipe");
			}
			
			return true;
		});
		Util.GetEventHandlers(gameObject).onTouchEnded.Add((Chui.TouchInfo ti) => {
			
			float swipeDist = (ti.position - ti.startPosition).magnitude;
			
			float swipeTimeCount = Time.time - swipeTime;
			
			Debug.Log("End swipe");
			if(isSwiping && swipeDist > minSwipeDist && swipeTimeCount < 0.5f) 
			{
				Debug.Log("Swipe time: " + swipeTimeCount + " dist: " + swipeDist);
				if (_.petInstance != null) {
					_.petInstance.GetComponent<Animator>().SetTrigger("Guasku");
				}
			}	  
			return true;
		});
		timeLeftForIdle = _.gameModel.idle_animation_time;
	} 

	void Update() 
	{ 
		if (_.petInstance != null) {
			if (_.player.Play < _.gameModel.start_animation_bored || _.player.Food < _.gameModel.start_animation_hunger) {
				if(sadTime) {
					sadTime.gameObject.SetActive(true);
					sadLabel.gameObject.SetActive(true);
				}
				
				sadTimer -= Time.deltaTime;
				
				if(sadTimer <= 0) {

					string trigger;

					// The first trigger is Hungry with a 20-second wait and the second is Bored;
					// later ones pick at random among the stats currently low. After the first,
					// each wait is a random min..max in minutes, e.g. 2 gives 120 s.
					if (sadTriggerCount == 0) {
						sadTimer = 20f;
						trigger = "Hungry";
					}else{
						sadTimer = UnityEngine.Random.Range(_.gameModel.settings.global_settings.play_animation.min, _.gameModel.settings.global_settings.play_animation.max) * 60f;
						if(sadTriggerCount == 1) {
							trigger = "Bored";
						}else{
							// The enclosing condition guarantees at least one stat is low, so the
							// list is never empty.
							var list = new List<string>();
							if(_.player.Play < _.gameModel.start_animation_bored) {
								list.Add("Bored");
							}
							if (_.player.Food < _.gameModel.start_animation_hunger) {
								list.Add("Hungry");
							}
						
							trigger = list[UnityEngine.Random.Range(0, list.Count) ];
						}
					}
					sadTriggerCount++;
					_.petInstance.GetComponent<Animator>().SetTrigger(trigger);
				}

			} else {
				// With the timer reset, the first sad trigger comes on the first frame of the next
				// sad spell; sadTriggerCount is not reset.
				sadTimer = 0f;
				
				if(sadTime) {
					sadTime.gameObject.SetActive(false);
					sadLabel.gameObject.SetActive(false);
				}
			}

			timeLeftForIdle -= Time.deltaTime;
			
			// TryToDoIdle fires ButtflyTrg only from the Idle state; otherwise it retries in 10
			// seconds.
			if (timeLeftForIdle <= 0.0f) {
				TryToDoIdle();
			}
			
			if(sadTime != null) {
				sadTime.text = Utilities.mmss(sadTimer);
			}	
		}
	}

	void TryToDoIdle() {
		if (_.petInstance.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
			timeLeftForIdle = _.gameModel.idle_animation_time;
			_.petInstance.GetComponent<Animator>().SetTrigger("ButtflyTrg");
		}else{
			timeLeftForIdle = 10.0f;
		}
	}
}
