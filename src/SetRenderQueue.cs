/*
 * On Awake, copies each m_queues entry onto the renderer's material at the same index, stopping at
 * the shorter array.
 */
using UnityEngine;
 
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField] protected int[] m_queues = new int[]{3000};
 
	protected void Awake()
	{
        Material[] mats = GetComponent<Renderer>().materials;
		for( int i = 0; i < mats.Length && i < m_queues.Length; ++i )
		{
			mats[i].renderQueue = m_queues[i];
		}
	}
	
}
