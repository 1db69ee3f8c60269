using UnityEngine;

/// <summary>
/// Keeps a transform's local pose so a window can move the camera and put it back when it closes.
/// </summary>
public class TransformCopy
{
	public Vector3 localPosition;
	public Quaternion localRotation;
	public Vector3 localScale;

	public TransformCopy(Transform source)
	{
		localPosition = source.localPosition;
		localRotation = source.localRotation;
		localScale = source.localScale;
	}

	public void Restore(Transform target)
	{
		target.localPosition = localPosition;
		target.localRotation = localRotation;
		target.localScale = localScale;
	}
}
