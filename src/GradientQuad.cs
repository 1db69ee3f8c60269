/*
 * Draws a quad centred on the object and sized to the widget, with the bottom corners in the
 * bottom color and the top corners in the top color, blended vertically. Start finds or adds the
 * mesh components and builds the quad; Update rebuilds it whenever the widget reports a change.
 */
using UnityEngine;

[RequireComponent(typeof(Chui.Widget))]
[ExecuteInEditMode]
public class GradientQuad : MonoBehaviour 
{
	public Color32 	top;
	public Color32 	bottom;
	
	public Material material;
	
	private Chui.Widget widget;
	private MeshFilter 	meshFilter;
	private MeshRenderer 	meshRenderer;
	private Mesh 					mesh;
	

	private Color32[] 				colors = new Color32[]{Color.white, Color.white, Color.white, Color.white};
	private Vector3[] 				vertices = new Vector3[]{Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};
	/// <summary>
	/// Two triangles, 0-2-1 and 2-0-3, over the corners in the order bottom-left, bottom-right,
	/// top-right, top-left.
	/// </summary>
	private int[] 						indices= new int[]{0,2,1,2,0,3};

	void Start()
	{
		mesh = new Mesh();
		widget = GetComponent<Chui.Widget>();
		meshFilter = GetComponent<MeshFilter>();
		if ( meshFilter == null ) 
		{
			meshFilter = gameObject.AddComponent<MeshFilter>();
			meshFilter.hideFlags = HideFlags.NotEditable;
		}
		meshRenderer = GetComponent<MeshRenderer>();
		if ( meshRenderer == null ) 
		{
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
			meshRenderer.hideFlags = HideFlags.NotEditable;
		}
		SetUp();
	}

	void SetUp()
	{
		colors[0] = bottom;
		colors[1] = bottom;
		colors[2] = top;
		colors[3] = top;
		float w = widget.Width;
		float h = widget.Height;
		// For example, a 100 by 40 widget spans x from -50 to 50 and y from -20 to 20.
		vertices[0] = new Vector3(-w/2f,-h/2f,0);
		vertices[1] = new Vector3(w/2f,-h/2f,0);
		vertices[2] = new Vector3(w/2f,h/2f,0);
		vertices[3] = new Vector3(-w/2f,h/2f,0);
		mesh.vertices = vertices;
		mesh.colors32 = colors;
		mesh.triangles = indices;
		meshFilter.sharedMesh = mesh;
		meshRenderer.material = material;
	}

	void Update()
	{
		if ( widget.HasChanged ) SetUp();
	}
}
