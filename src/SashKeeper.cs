/*
 * Holds the sash objects that ShopCategoryChooser animates by index.
 */
using UnityEngine;

public class SashKeeper : MonoBehaviour 
{
    public GameObject[] sashes;

}
