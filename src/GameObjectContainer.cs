/*
 * Keeps an inspector-filled list of objects so they can be shown or hidden together; a null list
 * is left alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectContainer : MonoBehaviour {
    public List<GameObject> gameObjects = new List<GameObject>();

    public void SetObjectsActive(bool active)
    {
        if (gameObjects == null)
        {
            return;
        }
        for (int i = 0; i < gameObjects.Count; i++)
        {
            gameObjects[i].SetActive(active);
        }
    }
}
