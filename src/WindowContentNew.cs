/*
 * Holds the view for one contest entry. Init stores the topic's model id and contest id, and
 * Activate shows the send button and selected look when true, or the unselected look when false.
 */
using System;
using Chui;
using UnityEngine;
using System.Collections.Generic;

public class WindowContentNew : MonoBehaviour
{
	[Serializable]
	public class Icon
	{
		public string name;
		public Material material;
	}
	
	public GameObject selected;
	public GameObject unselected;
	public PetButton send;
	public PetTextContent title;
	public QuadContent icon;
	public GameObject clickArea;
	public int bcModelId;
	public int bcId;
    public List<Icon> icons;
	
	public List<GameObject> slots;

	public void Init(BeautyContestTopicsResponse.Topic topic)
	{
		bcModelId = topic.modelId;
		bcId = topic.id;
	}
	
	public void Activate(bool value)
	{
		send.gameObject.SetActive(value);
		unselected.SetActive(!value);
		selected.SetActive(value);
	}
	
	void Update ()
	{
	}
}
