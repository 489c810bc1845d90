/*
 * Holds serializable settings for displacing mesh vertices by one channel of a named texture,
 * and/or writing that value into vertex color. It derives from MMData. A new instance starts from
 * the Reset defaults. The copy constructor resets when given null; otherwise it copies every
 * field, trims the texture name and clamps the slider values to the ranges their Range attributes
 * show in the inspector.
 */
using UnityEngine;

namespace VacuumShaders.MeshMaterializer
{
	[System.Serializable] public class MMData_MeshDisplace : MMData
	{
		#region principal data
		public bool isEnabled;
		
		public string textureName;
		public enum READ_FROM{ R = 0, G = 1, B = 2, A = 3, Grayscale = 4 }
		public READ_FROM readFrom;
		public float strength;
		public float power;
		public bool useMipmap;
		[Range(0f, 1f)]public float mipmapBias;
		public bool useBlur;
		[Range(1, 64)]public int blurAmount;
		[Range(0, 5)]public int blurDownSample;

		public enum SAVE_TYPE{ DisplaceVertex = 0, SaveToColor = 1, DisplaceVertexAndSaveToColor = 2 }
		public SAVE_TYPE saveType;
		public enum SAVE_CHANNEL{ RGB = 0, Alpha = 1 }
		public SAVE_CHANNEL saveChannel;

		public bool recalculateNormals;
		public bool recalculateTangents;
		#endregion
				
		public MMData_MeshDisplace()
		{
			Reset();
		}
		
		public MMData_MeshDisplace(MMData_MeshDisplace _right)
		{
			if(_right == null)
			{
				Reset();
				return;
			}
			
			isEnabled = _right.isEnabled;
			
			textureName = _right.textureName.Trim();
			readFrom = _right.readFrom;
			strength = _right.strength;
			power = _right.power;
			useMipmap = _right.useMipmap;
			// Range only limits the inspector slider, so values assigned from code are clamped
			// here instead; for example, a blurAmount of 100 becomes 64 and a blurDownSample of -2
			// becomes 0.
			mipmapBias = Mathf.Clamp(_right.mipmapBias, 0, 1f);
			useBlur = _right.useBlur;
			blurAmount = Mathf.Clamp(_right.blurAmount, 1, 64);
			blurDownSample = Mathf.Clamp(_right.blurDownSample, 0, 5);
			
			saveType = _right.saveType;
			saveChannel = _right.saveChannel;
			
			recalculateNormals = _right.recalculateNormals;
			recalculateTangents = _right.recalculateTangents;
		}
		
		public void Reset()
		{
			isEnabled = false;
			
			textureName = string.Empty;
			readFrom = READ_FROM.A;
			strength = 1f;
			power = 1f;
			useMipmap = false;
			mipmapBias = 0f;
			useBlur = false;
			blurAmount = 1;
			blurDownSample = 0;

			
			saveType = SAVE_TYPE.DisplaceVertex;
			saveChannel = SAVE_CHANNEL.RGB;
			
			// Normals and tangents are recalculated by default, while displacement itself stays
			// off until isEnabled is set.
			recalculateNormals = true;
			recalculateTangents = true;
		}
	}
}
