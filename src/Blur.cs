/*
 * Renders a set of cameras into one texture and blurs it on the GPU. The blur is a downsample pass
 * followed by alternating vertical and horizontal Gaussian passes from blurMaterial. MakeBlur
 * drives the chain. blurMaterial must be set before calling it, and blurType decides which of its
 * passes are used.
 */
using UnityEngine;

public class Blur{
	public enum BlurType {
		StandardGauss = 0,
		SgxGauss = 1,
	}

	public int downsample = 1;
	public float blurSize = 3.0f;
	public int blurIterations = 2;
	public BlurType blurType =  BlurType.StandardGauss;
	public Material blurMaterial = null;

	/// <summary>
	/// Returns a new RenderTexture owned by the caller, who must release it; the unblurred source
	/// texture is released here.
	/// </summary>
	public RenderTexture MakeBlur(GameObject[] cameras){
		var source = GetTextureFromCameras(cameras);
		var blurredScreen = BlurScreen(source);
		Object.Destroy(source);
		return blurredScreen;
	}
	RenderTexture GetTextureFromCameras(GameObject[] cameras) {
		RenderTexture source = null;
		// Cameras render in array order into the same texture, so later cameras draw over earlier
		// ones; the size comes from the first camera.
		foreach(GameObject cameraObject in cameras){
			var camera = cameraObject.GetComponent<Camera>();
			if(source == null){
				source = new RenderTexture(camera.pixelWidth, camera.pixelHeight, 16);
			}
			camera.targetTexture = source;
			camera.Render();
			camera.targetTexture = null;
		}
		return source;
	}

	RenderTexture BlurScreen(RenderTexture source){
		// For example, downsample 1 gives widthMod 0.5, so blurSize 3 yields offsets 1.5 and -1.5
		// at half resolution, and a 1920-wide source becomes 960.
		float widthMod = 1.0f / (1.0f * (1<<downsample));
		
		blurMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
		source.filterMode = FilterMode.Bilinear;
		
		var rtW = source.width >> downsample;
		var rtH = source.height >> downsample;
		
		// downsample
		var rt = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
		
		rt.filterMode = FilterMode.Bilinear;
		Graphics.Blit (source, rt, blurMaterial, 0);
		
		// StandardGauss uses passes 1 and 2, and SgxGauss uses passes 3 and 4; pass 0 is the
		// shared downsample.
		var passOffs = blurType == BlurType.StandardGauss ? 0 : 2;
		var filteredScreen = new RenderTexture(rtW,rtH,0, source.format);
		filteredScreen.filterMode = FilterMode.Bilinear;
		
		for(var i = 0; i < blurIterations; i++) {
			float iterationOffs = (i*1.0f);
			// The spread grows by one each iteration; with the values above it is 1.5, then 2.5.
			blurMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));
			
			// vertical blur
			var rt2 = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
			rt2.filterMode = FilterMode.Bilinear;
			Graphics.Blit (rt, rt2, blurMaterial, 1 + passOffs);
			RenderTexture.ReleaseTemporary (rt);
			rt = rt2;
			
			
			// The last horizontal pass writes straight into filteredScreen instead of into another
			// temporary.
			if((i + 1) == blurIterations){
				//final
				Graphics.Blit(rt, filteredScreen ,blurMaterial, 2 + passOffs);
			}else{
				// horizontal blur
				rt2 = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
				rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit (rt, rt2, blurMaterial, 2 + passOffs);
				RenderTexture.ReleaseTemporary (rt);
				rt = rt2;
			}
		}
		
		RenderTexture.ReleaseTemporary (rt);
		return filteredScreen;
	}
}
