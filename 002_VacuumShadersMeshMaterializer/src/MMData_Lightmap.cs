/*
 * Holds lightmap bake settings: sampling type and output channel, gamma and HDR scale, intensity,
 * grayscale, mipmap bias, blur, and the readLightmapUsingUV1 flag. The default constructor applies
 * Reset. The copy constructor copies another instance, or resets when it is given null.
 */
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
	[Serializable]
	public class MMData_Lightmap : MMData
	{
		public bool isEnabled;

		public SAMPLING_TYPE samplingType;
		public SAVE_CHANNEL saveChannel;

		public float gamma;
		public float lightmapHDR;

		[Range(0, 1)]
		public float intensity;
		public bool grayscale;

		public bool useMipmap;
		[Range(0, 1)]
		public float mipmapBias;

		public bool useBlur;
		[Range(1, 64)]
		public int blurAmount;
		[Range(0, 5)]
		public int blurDownSample;

		public bool readLightmapUsingUV1;

		public MMData_Lightmap()
		{
			Reset();
		}

		/// <summary>
		/// Only intensity and mipmapBias (0 to 1), blurAmount (1 to 64) and blurDownSample (0 to 5)
		/// are clamped, while gamma and lightmapHDR are copied as given. So a blurAmount of 0
		/// becomes 1, but a gamma of 0 stays 0.
		/// </summary>
		public MMData_Lightmap(MMData_Lightmap _right)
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

				gamma = _right.gamma;
				lightmapHDR = _right.lightmapHDR;

				intensity = Mathf.Clamp( _right.intensity, 0, 1);
				grayscale = _right.grayscale;

				useMipmap = _right.useMipmap;
				mipmapBias = Mathf.Clamp( _right.mipmapBias, 0, 1);

				useBlur = _right.useBlur;
				blurAmount = Mathf.Clamp( _right.blurAmount, 1, 64);
				blurDownSample = Mathf.Clamp( _right.blurDownSample, 0, 5);

				readLightmapUsingUV1 = _right.readLightmapUsingUV1;
			}
		}

		public void Reset()
		{
			isEnabled = false;

			samplingType = SAMPLING_TYPE.Smooth;
			saveChannel = SAVE_CHANNEL.RGB;

			gamma = 1f;
			lightmapHDR = 5f;
			intensity = 1f;
			grayscale = false;

			useMipmap = false;
			mipmapBias = 0f;

			useBlur = false;
			blurAmount = 1;
			blurDownSample = 0;

			readLightmapUsingUV1 = true;
		}

		public enum SAMPLING_TYPE
		{
			Smooth,
			FlatHard,
			FlatSmooth,
			FlatSmoother
		}

		public enum SAVE_CHANNEL
		{
			RGB,
			Alpha
		}
	}
}
