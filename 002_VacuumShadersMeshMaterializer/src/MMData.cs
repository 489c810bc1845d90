/*
 * Declares the abstract base of the settings classes and the surface settings, whose copy
 * constructor copies all three fields from another instance, or applies the Reset defaults when it
 * is given null.
 */
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
	/// <summary>
	/// Has no members; it only serves as the common base type for the settings classes.
	/// </summary>
	public abstract class MMData
	{
		protected MMData()
		{
		}
	}

	[Serializable]
	public class MMData_SurfaceInfo : MMData
	{
		public SURFACE_TYPE surfaceType;
		public bool forceOneSubMaterial;
		public Color defaultColor;

		public MMData_SurfaceInfo()
		{
			Reset();
		}

		public MMData_SurfaceInfo(MMData_SurfaceInfo _right)
		{
			if(ReferenceEquals(_right, null))
			{
				Reset();
				return;
			}
			else
			{
				surfaceType = _right.surfaceType;
				forceOneSubMaterial = _right.forceOneSubMaterial;
				defaultColor = _right.defaultColor;
			}
		}

		public void Reset()
		{
			surfaceType = SURFACE_TYPE.Original;
			forceOneSubMaterial = true;
			defaultColor = Color.white;
		}

		public enum SURFACE_TYPE
		{
			Original,
			Flat
		}
	}
}
