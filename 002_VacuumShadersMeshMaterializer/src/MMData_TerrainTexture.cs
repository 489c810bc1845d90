/*
 * Holds terrain texture bake settings: a sampling type, an alpha source, mipmap bias and blur.
 * Settings come from Reset defaults or from a copy constructor that falls back to Reset when given
 * null.
 */
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
	[Serializable]
	public class MMData_TerrainTexture : MMData
	{
		public bool isEnabled;

		public SAMPLING_TYPE samplingType;

		public ALPHA alpha;

		public bool useMipmap;
		[Range(0, 1)]
		public float mipmapBias;

		public bool useBlur;
		[Range(1, 64)]
		public int blurAmount;
		[Range(0, 5)]
		public int blurDownSample;

		public MMData_TerrainTexture()
		{
			Reset();
		}

		/// <summary>
		/// Clamps mipmapBias to 0..1, blurAmount to 1..64 and blurDownSample to 0..5, matching the
		/// Range attributes; for example, a blurAmount of 100 becomes 64.
		/// </summary>
		public MMData_TerrainTexture(MMData_TerrainTexture _right)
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

				alpha = _right.alpha;

				useMipmap = _right.useMipmap;
				mipmapBias = Mathf.Clamp( _right.mipmapBias, 0, 1);

				useBlur = _right.useBlur;
				blurAmount = Mathf.Clamp( _right.blurAmount, 1, 64);
				blurDownSample = Mathf.Clamp( _right.blurDownSample, 0, 5);
			}
		}

		public void Reset()
		{
			isEnabled = false;

			samplingType = SAMPLING_TYPE.Smooth;

			alpha = ALPHA.TextureAlpha;

			useMipmap = false;
			mipmapBias = 0f;

			useBlur = false;
			blurAmount = 1;
			blurDownSample = 0;
		}

		public enum SAMPLING_TYPE
		{
			Smooth,
			FlatHard,
			FlatSmooth,
			FlatSmoother
		}

		/// <summary>
		/// Chooses the alpha source: the texture alpha, its inverse, or the constant one or zero.
		/// </summary>
		public enum ALPHA
		{
			TextureAlpha,
			TextureAlphaInvert,
			One,
			Zero
		}
	}
}
