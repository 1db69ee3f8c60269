/*
 * Draws gizmos for the transform hierarchy under rootNode in the editor and at runtime. The root
 * gets a green 0.1 cube, and every other node gets a blue line to its parent and a tiny cube.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ViewSkeleton : MonoBehaviour
{
    public Transform rootNode;
    public Transform[] childNodes;

    void OnDrawGizmos()
    {
        if (rootNode != null)
        {
            // Rebuilt on every draw, so childNodes set in the inspector is overwritten.
            // GetComponentsInChildren includes rootNode itself, which the root check below relies
            // on.
            PopulateChildren();
            foreach (Transform cnode in childNodes)
            {
                if (cnode == rootNode)
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawCube(cnode.position, new Vector3(.1f, .1f, .1f));
                }
                else
                {
                    Gizmos.color = Color.blue;
                    
                    Gizmos.DrawLine(cnode.position, cnode.parent.position);
                    Gizmos.DrawCube(cnode.position, new Vector3(.01f, .01f, .01f));
                }
            }
        }
    }

    public void PopulateChildren()
    {
        childNodes = rootNode.GetComponentsInChildren<Transform>();
    }
}
