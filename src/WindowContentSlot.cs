/*
 * Shows one rating slot: Init picks the heart material and writes the average with one decimal.
 */
using Chui;
using UnityEngine;

public class WindowContentSlot : MonoBehaviour
{
	public QuadContent heart;
	public PetTextContent average;
	public QuadContent coin;
	public PetTextContent sc;
	public QuadContent spin;
	public PetTextContent energy;
    public QuadContent wc;
    public PetTextContent wcAmount;

    public Material heartMat, halfHeartMat;

	public void Init(float average, BeautyContestTopicsResponse.Reward reward)
	{
		// Below 5 gives a half heart, so 4.96 shows a half heart yet reads "5.0" after rounding.
		if(average < 5)
		{
			heart.material = halfHeartMat;
		}
		else
		{
			heart.material = heartMat;
		}

		this.average.text = average.ToString("0.0");
	}
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
