/*
 * Recycles GameObjects: Init prebuilds a number through the create callback, Pop hands out the
 * oldest pooled one or builds a fresh one, and Push runs onPushing before storing it back, under
 * poolParent when one is set. Init must run first, since it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ObjectPool
{
	public Func<GameObject> create;
	public Action<GameObject> onPushing;
	private List<GameObject> pool;
	private Transform poolParent;
	public int createdObjectsCount = 0;

	public void Init (int numberOnStart, Func<GameObject> create, Action<GameObject> onPushing, Transform poolParent)
	{
		this.create = create;
		this.onPushing = onPushing;
		this.poolParent = poolParent;
		pool = new List<GameObject> ();
		for (int i = 0; i < numberOnStart; i++) {
			pool.Add (createObject ());
		}
	}

	public GameObject Pop ()
	{
		if (pool.Count > 0) {
			var first = pool [0];
			pool.RemoveAt (0);
			return first;
		}
		return createObject ();
	}

	public GameObject createObject ()
	{
		createdObjectsCount++;
		var obj = create ();
		// Suffixes a running count, so a third object named Coin becomes Coin.3.
		obj.name = string.Format ("{0}.{1}", obj.name, createdObjectsCount);
		return obj;
	}

	public void Push (GameObject objectToPush)
	{
		onPushing (objectToPush);
		pool.Add (objectToPush);
		if (poolParent != null) {
			objectToPush.transform.parent = poolParent;
		}
	}
}
