/*
 * Plays a star animation. Init attaches DestroyMe, triggers "StarFly" on the object's own
 * Animator, stores another Animator and a callback, and places and scales the object as fractions
 * of the perspective camera's visible area. ActivateStarParticles fires "Star" on the stored
 * Animator and then the callback, each only when present.
 */
using UnityEngine;
using System;

public class StarAnimation : MonoBehaviour
{
	private Animator starFx;
	private Action onStarParticles;
	public float startX = 0.07f;
	public float startY = -0.187f;
	public float scaleX = 1f;
	public float scaleY = 0.3f;
	public void Init (Animator otherStarAnimator, Action onParticles)
	{
		gameObject.AddComponent<DestroyMe> ().Init (5, null);
		GetComponent<Animator> ().enabled = true;
		GetComponent<Animator> ().SetTrigger ("StarFly");
		starFx = 	otherStarAnimator;
		onStarParticles = onParticles;

		// View height at world z = 0 for a camera looking along z: 2·d·tan(fov/2) with d = -camera
		// z. For example, camera z -10 and fov 60 give h ≈ 11.55, so startY -0.187 puts the star
		// at y ≈ -2.16.
		float h = 2f * - @_.perspectiveCamera.transform.position.z * Mathf.Tan (@_.perspectiveCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float w = h * @_.perspectiveCamera.aspect;
		transform.position = new Vector3(w * startX, h * startY, transform.position.z);
		transform.localScale = new Vector3(w * scaleX, h * scaleY, 1f);

	}

	private void ActivateStarParticles ()
	{
		if (starFx != null)
			starFx.SetTrigger ("Star");

		if (onStarParticles != null)
			onStarParticles ();
	}
}
