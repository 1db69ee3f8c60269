/*
 * Holds the view for one contest entry; Activate toggles the send button and swaps the dark and
 * light backgrounds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class window_content : MonoBehaviour
{
	[Serializable]
	public class Icon
	{
		public string name;
		public Material material;
	}
	
	public Button send;
	public GameObject darkBackground;
	public GameObject lightBackground;
	public Chui.QuadContent icon;
	public PetTextContent title;
	public PetTextContent reward;
	public GameObject clickArea;
	public List<Icon> icons;
	
	void Start ()
	{
	}
	
	public void Init(BeautyContestTopicsResponse.Topic topic)
	{
	}
	
	/// <summary>
	/// True shows the send button and the light background; false hides the send button and shows
	/// the dark background.
	/// </summary>
	public void Activate(bool value)
	{
		send.gameObject.SetActive(value);
		darkBackground.SetActive(!value);
		lightBackground.SetActive(value);
	}
	
	void Update ()
	{
	}
}
