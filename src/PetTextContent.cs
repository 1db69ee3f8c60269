/*
 * Extends Chui.TextContent to draw text with a vertical top-to-bottom colour gradient, replacing
 * each glyph's font material with a copy that carries an outline colour or a swapped shader.
 * PrepareSubmeshes groups glyphs by source material, keeps one OutlineMaterialChanges per material
 * in changesToMaterials, and gives each submesh that entry's cached copy. BuildGeometry depends on
 * PrepareSubmeshes having run first, since it writes into the index arrays and vertex buffers that
 * method allocates. ChangeMaterialColor and the shader methods only update the entries, and new
 * copies appear at the next SetMaterial call. SetAll, run from Start, takes colours from
 * colorPrefab or from the inspector fields.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using Chui;

public class PetTextContent : Chui.TextContent {
	/// <summary>
	/// Compared case-insensitively against source shader names by ChangeMaterialShaderToMask, which
	/// swaps matching entries to the mask shader name.
	/// </summary>
	public const string standartTextShader = "Custom/Colored Outline";
	public const string standartIconShader = "Custom/Icon";
	public const string standartMaskShaderName = "Custom/Colored OutlineMask";

	public OutlineColorsContainer colorPrefab;
	public Color topColor;
	public Color bottomColor;
	public Color shadowColor;
	public Color outlineColor;
	public int size;

	public Vector3 shadowPosition;
	public bool overrrideFontSize;
	/// <summary>
	/// Resolved with Shader.Find on every get, which returns null if no shader has that name.
	/// </summary>
	public static Shader standartMaskShader {
		get { return Shader.Find (standartMaskShaderName); }
	}

	public int GetRowCount(){
		return rows.Count;
	}

	/// <summary>
	/// Hides the base property but only forwards to it, so SetAll's text = text goes through the
	/// base setter.
	/// </summary>
	public new string text {
		get {
			return base.text;
		}
		set {
			base.text = value;
		}
	}

	/// <summary>
	/// Record for one source font material: the wanted outline colour, an optional replacement
	/// shader name, and a cached Material copy built from them.
	/// </summary>
	public class OutlineMaterialChanges{
		/// <summary>
		/// A setter that gets a differing value also nulls materialCatche, so SetMaterial still
		/// rebuilds even if a later equal-value assignment resets this flag to false.
		/// </summary>
		bool change = false;
		private Color _outlineColor;
		public Color outlineColor{
			get{
				return _outlineColor;
			}
			set{
				// A new colour destroys the old copy and drops it, so the next SetMaterial builds
				// one carrying this colour.
				if (_outlineColor != value){
					change = true;
					_outlineColor = value;
					Destroy(materialCatche);
					materialCatche = null;
				} else{
					change = false;
				}
				
			}
		}

		string _shaderName = string.Empty;
		string _shaderNameCache = string.Empty;
		public string shaderName{
			get{
				return _shaderName;
			}
			set{
				// A name other than the current one counts as a change.
				if (_shaderName != value){
					change = true;
					_shaderName = _shaderNameCache = value;
					materialCatche = null;
				} else{
					change = false;
				}
			}
		}

		/// <summary>
		/// Only the current cached copy is destroyed; a colour change destroys the copy it drops,
		/// copies dropped earlier by a shader change are not destroyed here.
		/// </summary>
		public void Clear(){
			Destroy(materialCatche);
		}

		/// <summary>
		/// With a colour other than the default, the colour setter marks a change. Setting
		/// shaderName to string.Empty then equals the initial value and clears the flag, but
		/// materialCatche is still null, so the first SetMaterial call builds a copy.
		/// </summary>
		public OutlineMaterialChanges(Color outlineColor){
			this.outlineColor = outlineColor;
			shaderName = string.Empty;
			_shaderNameCache = "none";
		}

		Material materialCatche;

		/// <summary>
		/// Returns the cache unless a change is pending or no copy exists. Otherwise it clones mat,
		/// sets _OutlineColor only when mat's shader name contains "Colored Outline", swaps in the
		/// named shader if one is set, then caches and names the copy and clears the flag. mat
		/// itself is only read.
		/// </summary>
		public Material SetMaterial (Material mat){
			if (!change && materialCatche != null){
				return materialCatche;
			}
			var figureMat = new Material (mat);
			if (mat.shader.name.Contains ("Colored Outline")) {
				figureMat.SetColor ("_OutlineColor", outlineColor);
			}
			if (shaderName != string.Empty){
				figureMat.shader = Shader.Find(shaderName);
			}
			materialCatche = figureMat;
			materialCatche.name = "CreatedFontMaterial";
			change = false;
			return figureMat;
		}

	}
	/// <summary>
	/// Keyed by each glyph's source font material. Entries are only ever added, in
	/// PrepareSubmeshes, so colour and shader settings persist across rebuilds.
	/// </summary>
	Dictionary<Material, OutlineMaterialChanges> changesToMaterials  = new Dictionary<Material, OutlineMaterialChanges>();

	/// <summary>
	/// Destroys each entry's current cached copy when Unity destroys this component.
	/// </summary>
	public void OnDestroy(){
		foreach (var change in changesToMaterials){
			change.Value.Clear();
		}
	}

	/// <summary>
	/// Fetched with GetComponent on every access.
	/// </summary>
	MeshRenderer meshRenderer {
		get { return gameObject.GetComponent<MeshRenderer>(); }
	}

	public bool InitializeOnStart = true;
	public void Start() {
		SetAll (false);
	}

	/// <summary>
	/// If there is no colorPrefab, or overridePrefab is true, the inspector outlineColor is pushed
	/// to the entries. Otherwise shadow, outline, top and bottom colours are copied from
	/// colorPrefab, along with its font size and line spacing unless they are -1; font size is also
	/// skipped while overrrideFontSize is set. Both branches then reassign text and call
	/// UpdateChanges(true).
	/// </summary>
	public void SetAll (bool overridePrefab = false) {
		if (InitializeOnStart) {
			if (colorPrefab == null || overridePrefab){
				ChangeMaterialColor(0, "_OutlineColor", outlineColor);
				text = text;
				UpdateChanges(true);
			}
			else {
				// Existing entries get the prefab colour here, and assigning the outlineColor
				// field below makes entries created later by PrepareSubmeshes start with it too.
				ChangeMaterialColor(0, "_OutlineColor", colorPrefab.outlineColor);
				shadowColor = colorPrefab.shadowColor;
				outlineColor = colorPrefab.outlineColor;
				topColor = colorPrefab.topColor;
				bottomColor = colorPrefab.bottomColor;
				if (colorPrefab.sizeOfFont != -1 && !overrrideFontSize)
					fontSize = size = colorPrefab.sizeOfFont;
				if (colorPrefab.lineSpacing != -1)
					lineSpacing = colorPrefab.lineSpacing;
				text = text;
				UpdateChanges(true);
			}
		}
	}

	/// <summary>
	/// With no arguments this only logs every submesh entry as an error. Otherwise it fills the
	/// leading material slots, up to the submesh count, and assigns the array back, since
	/// Renderer.materials returns a copy; three materials with two submeshes replace slots 0 and 1.
	/// </summary>
	public void ChangeMaterialData (params Material[] material) {
		if (material.Length == 0) {
			foreach (var sd in submeshesData) {
				Debug.LogError (sd.Key + " " + sd.Value);
			}
			return;
		}
		Material[] materials = meshRenderer.materials;
		for (int i = 0; i < material.Length && i < submeshesData.Count; i++) {
			materials[i] = material[i];
		}
		meshRenderer.materials = materials;
	}

	/// <summary>
	/// Matches on the source material's shader, ignoring case, so an entry already switched still
	/// matches its original name. The copy is rebuilt at the next SetMaterial call.
	/// </summary>
	public void ChangeMaterialShader(string orginalShader, Shader shader) {
		foreach (var pair in changesToMaterials){
			if (pair.Key.shader.name.ToLower() == orginalShader.ToLower()){
				pair.Value.shaderName = shader.name;
			}
		}
	}

	/// <summary>
	/// Same as ChangeMaterialShader, fixed to the standard text shader and the mask shader name.
	/// </summary>
	public void ChangeMaterialShaderToMask() {
		foreach (var pair in changesToMaterials){
			if (pair.Key.shader.name.ToLower() == standartTextShader.ToLower()){
				pair.Value.shaderName = standartMaskShaderName;
			}
		}
	}

	/// <summary>
	/// Only the name "_OutlineColor" has an effect. It sets the colour on every entry whose source
	/// shader name contains "colored outline" in any letter case.
	/// </summary>
	public void ChangeMaterialColor(int index, string colorName, Color color) {
		if (colorName == "_OutlineColor")
		foreach (var pair in changesToMaterials){			
			if (pair.Key.shader.name.ToLower().Contains("colored outline")){
				pair.Value.outlineColor = color;
			}
		}			
	}

	/// <summary>
	/// Counts visible glyphs per source material. Each new group gets the next index and a copy
	/// from its entry, which is created with the current outlineColor if absent. Buffers are then
	/// sized at 6 indices and 4 vertices per character, one quad of two triangles; for example, 3
	/// glyphs in material A and 2 in B give index arrays of 18 and 12 and numVertices 20. Renderer
	/// materials are set in group index order.
	/// </summary>
	protected override void PrepareSubmeshes() {
		submeshesData.Clear();
		
		for (int r = 0; r < rows.Count; r++) {
			for (int i = 0; i < rows[r].letters.Count; i++) {
				var li = rows[r].letters[i];
				var glyph = li.glyph;
				// Glyph-less letters get no slot or vertices; BuildGeometry skips the same
				// letters, so the counts line up.
				if (glyph == null) continue;
				
				SubmeshData smd = null;
				if (!submeshesData.TryGetValue(glyph.material, out smd)) {
					smd = new SubmeshData();
					smd.index = submeshesData.Count;
					if (!changesToMaterials.ContainsKey(glyph.material)){
						changesToMaterials[glyph.material] = new OutlineMaterialChanges(outlineColor);
					}

					if (changesToMaterials.ContainsKey(glyph.material)){
						smd.material = changesToMaterials[glyph.material].SetMaterial(glyph.material);
					}
					else{
						smd.material = glyph.material;
					}
					submeshesData[glyph.material] = smd;
				}
				smd.numCharacters++;
			}
		}
		var mats = new Material[submeshesData.Count];
			
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		mesh.subMeshCount = submeshesData.Count;
		
		numVertices = 0;
		foreach (var kvp in submeshesData) {
			kvp.Value.indices = new int[kvp.Value.numCharacters*6];
			numVertices += kvp.Value.numCharacters * 4;
					
			mats[kvp.Value.index] = kvp.Value.material;
		}
		
		meshRenderer.materials = mats;
		
		vertices = new Vector3[numVertices];
		uvs = new Vector2[numVertices];
		colors = new Color32[numVertices];
	}
	
 	/// <summary>
 	/// Non-integers are returned unchanged. Integers are formatted as currency with a space as
 	/// group separator and no symbol, then the last three characters are cut, dropping the decimal
 	/// point and two decimals; for a non-negative value, "1234567" becomes "1 234 567.00" and then
 	/// "1 234 567".
 	/// </summary>
 	string formatNumber(string number) {
		int parsed;

		if (!int.TryParse(number, out parsed))
			return number;

		var nfi = new NumberFormatInfo();
		nfi.CurrencyGroupSeparator = " ";
		nfi.CurrencySymbol = string.Empty;

		var result = parsed.ToString("C", nfi);
		return result.Substring(0, result.Length - 3);
	}
	/// <summary>
	/// For each visible glyph, adds triangles (v, v+1, v+2) and (v+2, v+3, v) to its material's
	/// index array. It then writes top-left and top-right vertices, followed by bottom-right and
	/// bottom-left shifted right by fontInfo.skew, all scaled by li.scale from li.x, li.y. Top
	/// vertices take the gradient colour for geom.yMax and bottom vertices the colour for
	/// geom.yMin.
	/// </summary>
	protected override void BuildGeometry() {
		float lineHeight = fontInfo.lineHeight;
		int v = 0;
		
		for (int r = 0; r < rows.Count; r++) {
			for (int i = 0; i < rows[r].letters.Count; i++) {
				var li = rows[r].letters[i];
				
				var glyph = li.glyph;
				if (glyph == null) continue;

				var sd = submeshesData[glyph.material];
				
				// Leaves the whole build, with later glyphs unwritten, when the group's index
				// array has no room for another quad.
				if (sd.currentIndex + 5 > sd.indices.Length)
					return;
				
				sd.indices[sd.currentIndex++] = v + 0;
				sd.indices[sd.currentIndex++] = v + 1;
				sd.indices[sd.currentIndex++] = v + 2;
				sd.indices[sd.currentIndex++] = v + 2;
				sd.indices[sd.currentIndex++] = v + 3;
				sd.indices[sd.currentIndex++] = v + 0;				
				
				uvs[v] = new Vector2(glyph.uv.xMin, glyph.uv.yMin);
				var edgeColor = getColorOfVertex (glyph.geom.yMax, lineHeight);
				colors[v] = edgeColor;
				vertices[v++] = new Vector3(li.x + glyph.geom.xMin*li.scale, li.y + glyph.geom.yMax*li.scale, 0f);
				
				uvs[v] = new Vector2(glyph.uv.xMax, glyph.uv.yMin);
				colors[v] = edgeColor;
				vertices[v++] = new Vector3(li.x + glyph.geom.xMax*li.scale, li.y + glyph.geom.yMax*li.scale, 0f);
				
				uvs[v] = new Vector2(glyph.uv.xMax, glyph.uv.yMax);
				edgeColor =  getColorOfVertex(glyph.geom.yMin, lineHeight);
				colors[v] = edgeColor;
				vertices[v++] = new Vector3(li.x + (glyph.geom.xMax + fontInfo.skew)*li.scale, li.y + glyph.geom.yMin*li.scale, 0f);
				
				uvs[v] = new Vector2 (glyph.uv.xMin, glyph.uv.yMax);
				colors[v] = edgeColor;
				vertices[v++] = new Vector3(li.x + (glyph.geom.xMin + fontInfo.skew)*li.scale, li.y + glyph.geom.yMin*li.scale, 0f);
			}
		}
	}
	/// <summary>
	/// Blends topColor toward bottomColor by |value| / sizeOfLine, and Color.Lerp clamps that to
	/// 0..1. For example, lineHeight 40 and yMin -30 give 0.75, while any |value| of 40 or more
	/// gives bottomColor.
	/// </summary>
	protected Color getColorOfVertex(float value, float sizeOfLine){
		return Color.Lerp (topColor, bottomColor, Mathf.Abs (value) / sizeOfLine);
	}
}
