/*
 * After its camera renders, turns off its own object and passes the camera's target texture to the
 * callback set by Init.
 */
using System;
using UnityEngine;

public class PetRender : MonoBehaviour
{
	private System.Action<RenderTexture> callback;

	public void Init(System.Action<RenderTexture> callback)
	{
		this.callback = callback;
	}

	void OnPostRender()
	{
		gameObject.SetActive(false);
		RenderTexture texture = GetComponent<Camera>().targetTexture;

		if (callback != null)
		{
			callback(texture);
		}
	}
}
