/*
 * Holds indirect lighting bake settings: a sampling type, a solver choosing solid colour, cubemap
 * or scene skybox, the sky colour and cubemap, plus intensity, contrast, mipmap use and bias, and
 * light strength. Settings come from Reset defaults or from a copy constructor that tolerates
 * null.
 */
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
	[Serializable]
	public class MMData_IndirectLighting : MMData
	{
		public bool isEnabled;

		public SAMPLING_TYPE samplingType;

		public SOLVER solver;
		public Color skyColor;
		public Cubemap cubeMap;

		public float intensity;
		public float contrast;
		public bool useMipMps;
		[Range(0, 1)]
		public float mipmapBias;
		[Range(-1, 1)]
		public float lightStrength;

		public MMData_IndirectLighting()
		{
			Reset();
		}

		/// <summary>
		/// Only mipmapBias and lightStrength are clamped; the cubemap is copied as a reference, and
		/// intensity and contrast pass through unchecked.
		/// </summary>
		public MMData_IndirectLighting(MMData_IndirectLighting _right)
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

				solver = _right.solver;
				skyColor = _right.skyColor;
				cubeMap = _right.cubeMap; 

				intensity = _right.intensity;
				contrast = _right.contrast;
				useMipMps = _right.useMipMps;
				mipmapBias = Mathf.Clamp(_right.mipmapBias, 0 , 10);
				// A lightStrength of 1.5 becomes 1, and one of -3 becomes -1.
				lightStrength = Mathf.Clamp(_right.lightStrength, -1, 1);
			}
		}

		public void Reset()
		{
			isEnabled = false;

			samplingType = SAMPLING_TYPE.Smooth;

			solver = SOLVER.SolidColor;
			skyColor = Color.white;
			cubeMap = null;

			intensity = 1f;
			contrast = 1f;

			useMipMps = false;
			mipmapBias = 0;

			lightStrength = 0;
		}

		public enum SAMPLING_TYPE
		{
			Smooth,
			Flat
		}

		public enum SOLVER
		{
			SolidColor,
			CubeMap,
			SceneSkybox
		}
	}
}
