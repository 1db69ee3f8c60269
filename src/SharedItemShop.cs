/*
 * Plain class holding a private integer unique id and a texture name.
 */
using UnityEngine;

public class SharedItemShop
{
    private int uniqueId;

    private string textureName;
}
