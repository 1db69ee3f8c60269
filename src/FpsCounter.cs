/*
 * Shows the average frame rate on the assigned label, refreshed about once per second.
 */
using UnityEngine;
using Chui;

public class FpsCounter : MonoBehaviour
{
	public Chui.TextContent label;

	private int frameCount = 0;
	private float elapsed = 0.0f;

	void Start()
	{
	
	}

	void Update()
	{
		frameCount++;
		elapsed += Time.deltaTime;
		if ( elapsed >= 1.0f )
		{
			// For example, 62 frames over 1.02 s gives 60.8 fps.
			label.text = (frameCount/elapsed).ToString("F1")+" fps";
			frameCount = 0;
			elapsed = 0.0f;
		}
	}
}
