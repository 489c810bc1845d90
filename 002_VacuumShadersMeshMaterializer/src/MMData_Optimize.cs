/*
 * Holds mesh optimisation settings: an enable flag, plus flags named for the UV, normal, tangent,
 * colour and skin data to save.
 */
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
	[Serializable]
	public class MMData_Optimize : MMData
	{
		public bool isEnabled;

		public bool saveUV, saveUV2, saveUV3, saveUV4;
		public bool saveNormal;
		public bool saveTangent;
		public bool saveColor;
		public bool saveSkin;

		public MMData_Optimize()
		{
			Reset();
		}

		public MMData_Optimize(MMData_Optimize _right)
		{
			if(ReferenceEquals(_right, null))
			{
				Reset();
				return;
			}
			else
			{
				isEnabled = _right.isEnabled;
				saveUV = _right.saveUV;
				saveUV2 = _right.saveUV2;
				saveUV3 = _right.saveUV3;
				saveUV4 = _right.saveUV4;
				saveNormal = _right.saveNormal;
				saveTangent = _right.saveTangent;
				saveColor = _right.saveColor;
				saveSkin = _right.saveSkin;
			}
		}

		/// <summary>
		/// The defaults turn optimisation off and every save flag on, and the copy constructor
		/// copies all nine flags unchanged.
		/// </summary>
		public void Reset()
		{
			isEnabled = false;
			saveUV = true;
			saveUV2 = true;
			saveUV3 = true;
			saveUV4 = true;
			saveNormal = true;
			saveTangent = true;
			saveColor = true;
			saveSkin = true;
		}
	}
}
