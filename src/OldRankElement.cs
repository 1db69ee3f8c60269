using UnityEngine;

/// <summary>
/// One slot of the profile's ranking history: a past rank, its points and its date as sent.
/// </summary>
public class OldRankElement : MonoBehaviour
{
    public PetTextContent pointsText;
    public PetTextContent rankText;
    public PetTextContent dateText;

    public void Init(int points, int rank, string date)
    {
        pointsText.text = points.ToString();
        rankText.text = rank.ToString();
        dateText.text = date;
    }
}
