/*
 * A serializable UnityEvent that passes a Chui.TouchInfo to its listeners.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class TouchEvent : UnityEvent<Chui.TouchInfo>
{
}
