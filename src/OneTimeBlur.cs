/*
 * Blurs the camera image once into a kept RenderTexture and passes it to callback. On the first
 * OnRenderImage after start or after Restart, it downsamples the source. It then runs
 * blurIterations rounds of vertical and horizontal passes through pooled temporary textures and
 * writes the last pass into renderTexture. Later frames do nothing until Restart clears
 * isInitialized.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OneTimeBlur : MonoBehaviour
{
	public enum BlurType
	{
		StandardGauss = 0,
		SgxGauss = 1,
	}
	public BlurType blurType;

	public Material blurMaterial;
	private RenderTexture renderTexture;
	public Action<RenderTexture> callback;
	private bool isInitialized = false;

	[Range(0, 2)]
	public int downsample = 1;

	[Range(0.0f, 10.0f)]
	public float blurSize = 3.0f;

	[Range(1, 4)]
	public int blurIterations = 2;

	public void Restart()
	{
		isInitialized = false;
	}

	public void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if(!isInitialized)
		{
			isInitialized = true;

			// Scale factor for the smaller image: downsample 1 gives 0.5 and 2 gives 0.25.
			float widthMod = 1.0f / (1.0f * (1<<downsample));

			blurMaterial.SetVector("_Parameter", new Vector4 (blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
			source.filterMode = FilterMode.Bilinear;

			// Each shift halves the size, so 1920x1080 at downsample 1 becomes 960x540.
			int rtW = source.width >> downsample;
			int rtH = source.height >> downsample;

			// downsample
			RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
			rt.filterMode = FilterMode.Bilinear;
			Graphics.Blit(source, rt, blurMaterial, 0);

			// SgxGauss uses passes 3 and 4 instead of 1 and 2; pass 0 does the downsample.
			var passOffs= blurType == BlurType.StandardGauss ? 0 : 2;

			// Created once and reused after Restart at its first size, so the callback gets the
			// same texture object each time.
			if(renderTexture == null){
				renderTexture = new RenderTexture(rtW, rtH, 0, source.format);
			}
			renderTexture.filterMode = FilterMode.Bilinear;

			for(int i = 0; i < blurIterations; i++) {
				// The offset grows by one per iteration, so each round spreads the blur further.
				float iterationOffs = (i*1.0f);
				blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

				// vertical blur
				RenderTexture rt2= RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
				rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit(rt, rt2, blurMaterial, 1 + passOffs);
				// Each temporary is released once its successor holds the result, so only one is
				// held between rounds, and the loop's last one is freed after it.
				RenderTexture.ReleaseTemporary(rt);
				rt = rt2;

				// horizontal blur
				if(i+1 == blurIterations){
					Graphics.Blit(rt, renderTexture, blurMaterial, 2 + passOffs);

				} else {
					rt2= RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
					rt2.filterMode = FilterMode.Bilinear;
					Graphics.Blit(rt, rt2, blurMaterial, 2 + passOffs);
					RenderTexture.ReleaseTemporary(rt);
					rt = rt2;
				}
			}

			RenderTexture.ReleaseTemporary(rt);

			if(callback != null){
				callback.Invoke(renderTexture);
			}
		}
	}
}
