using UnityEngine;

/// <summary>
/// A lone pointing hand (instantiated by the pet tutorials); each pose is a child shown alone.
/// </summary>
public class TutorialHand : MonoBehaviour
{
    public GameObject rightPoint;
    public GameObject topRight;

    public void ShowRightPoint(GameObject target)
    {
        Show(rightPoint, target);
    }

    public void ShowTopRight(GameObject target)
    {
        Show(topRight, target);
    }

    /// <summary>
    /// Moves the hand to the target, one unit in front of it, and shows only the given pose.
    /// </summary>
    private void Show(GameObject pose, GameObject target)
    {
        Vector3 p = target.transform.position;
        transform.position = p.getWithZ(p.z - 1f);
        if (rightPoint != null)
        {
            rightPoint.SetActive(pose == rightPoint);
        }
        if (topRight != null)
        {
            topRight.SetActive(pose == topRight);
        }
        gameObject.SetActive(true);
    }
}
