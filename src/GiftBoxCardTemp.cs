using UnityEngine;

/// <summary>
/// Just to initialize script.
/// </summary>
public class GiftBoxCardTemp : MonoBehaviour
{
    /// <summary>
    /// Links the Bezier path when the card is created. It requires an object named
    /// "cardStatsContainer" in the scene.
    /// </summary>
    private void Awake()
    {
        this.GetComponent<BezierController>().bezierCurve = GameObject.Find("cardStatsContainer").GetComponent<BezierCurve>();
    }
}
