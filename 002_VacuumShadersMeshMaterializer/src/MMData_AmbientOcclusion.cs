/*
 * Holds ambient occlusion bake settings: enable flag, sampling type and output channel, solver and
 * ray count, range and smoothing, occlusion distance and layers, shadow colour and optional dirt
 * texture, intensity, power, blur and export. The default constructor applies Reset. The copy
 * constructor copies another instance and forces values into valid ranges, or applies Reset when
 * it is given null.
 */
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
	[Serializable]
	public class MMData_AmbientOcclusion : MMData
	{
		public bool isEnabled;

		public SAMPLING_TYPE samplingType;
		public SAVE_CHANNEL saveChannel;

		public SOLVER solver;
		public int rayCount;

		public float range;
		public bool useSmooth;
		public float smoothRadius;

		public float occlusionDistance;
		public LayerMask layerMask;

		public Color shadowColor;
		public bool useDirtTexture;
		public Texture2D dirtTexture;
		public float dirtTextureUVScale;
		public bool dirtTextureMaskWithAlpha;

		public float intensity;
		[Range(1, 10)]
		public float power;

		public bool useBlur;
		[Range(1, 64)]
		public int blurAmount;
		[Range(0, 5)]
		public int blurDownSample;

		public bool exportResults;

		public MMData_AmbientOcclusion()
		{
			Reset();
		}

		/// <summary>
		/// Unlike a plain field copy, this constructor sanitises values: a source with rayCount 0,
		/// range 0, power 25 and blurDownSample -2 yields 1, 0.0001, 10 and 0.
		/// </summary>
		public MMData_AmbientOcclusion(MMData_AmbientOcclusion _right)
		{
			if(ReferenceEquals(_right, null))
			{
				Reset();
				return;
			}
			else
			{
				isEnabled = _right.isEnabled;
				samplingType = _right.samplingType;
				saveChannel = _right.saveChannel;

				solver = _right.solver;
				rayCount = _right.rayCount;
				if(rayCount < 1)
					rayCount = 1;
				

				range = _right.range;
				// GetMinRange keeps range strictly positive, and values above it pass through
				// unchanged.
				if(range < GetMinRange())
					range = GetMinRange();
				
				useSmooth = _right.useSmooth;
				smoothRadius = _right.smoothRadius;
				if(smoothRadius < 0) smoothRadius = 0;
				
				occlusionDistance = _right.occlusionDistance;
				// occlusionDistance, layerMask, shadowColor and the dirt texture settings are
				// copied without checks, and dirtTexture is shared as a reference rather than
				// duplicated.
				layerMask = _right.layerMask;

				shadowColor = _right.shadowColor;
				useDirtTexture = _right.useDirtTexture;
				dirtTexture = _right.dirtTexture;
				dirtTextureUVScale = _right.dirtTextureUVScale;
				dirtTextureMaskWithAlpha = _right.dirtTextureMaskWithAlpha;

				intensity = _right.intensity;
				if(intensity < 0) intensity = 0;

				power = Mathf.Clamp( _right.power, 1, 10);

				useBlur = _right.useBlur;

				blurAmount = Mathf.Clamp( _right.blurAmount, 1, 64);
				blurDownSample = Mathf.Clamp( _right.blurDownSample, 0, 5);

				exportResults = _right.exportResults;
			}
		}

		public void Reset()
		{
			isEnabled = false;

			samplingType = SAMPLING_TYPE.Smooth;
			saveChannel = SAVE_CHANNEL.RGB;

			solver = SOLVER.Raycast;
			rayCount = 64;

			range = 1f;
			useSmooth = false;
			smoothRadius = 0f;

			occlusionDistance = 10f;
			// -1 sets every bit of the mask, so all layers are included.
			layerMask = -1;


			shadowColor = Color.black;
			useDirtTexture = false;
			dirtTexture = null;
			dirtTextureUVScale = 1f;
			dirtTextureMaskWithAlpha = false;

			intensity = 1f;
			power = 1f;

			useBlur = false;
			blurAmount = 1;
			blurDownSample = 0;

			exportResults = false;
		}

		public static float GetMinRange()
		{
			return 0.0001f;
		}

		public enum SAMPLING_TYPE
		{
			Smooth,
			Flat
		}

		public enum SAVE_CHANNEL
		{
			RGB,
			Alpha
		}

		public enum SOLVER
		{
			Raycast,
			OcclusionRender
		}
	}
}
