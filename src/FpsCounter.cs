using UnityEngine;
using Chui;

public class FpsCounter : MonoBehaviour
{
	public Chui.TextContent label;

	private int frameCount = 0;
	private float dt = 0.0f;

	void Start()
	{
	
	}

	void Update()
	{
		frameCount++;
		dt += Time.deltaTime;
		// Averaging over at least one second gives a steady reading; 90 frames in 1.5 s shows
		// "60.0 fps".
		if ( dt >= 1.0f )
		{
			label.text = (frameCount/dt).ToString("F1")+" fps";
			frameCount = 0;
			dt = 0.0f;
		}
	}
}
