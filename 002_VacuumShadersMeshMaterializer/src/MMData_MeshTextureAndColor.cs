/*
 * Holds serializable settings for baking color into a mesh from a named color, up to two textures
 * and optionally vertex color. It derives from MMData. Each texture carries its own mipmap and
 * blur options, the second texture is combined with the first according to a BLEND_TYPE, and ALPHA
 * chooses where the output alpha comes from. Construction mirrors the displace settings: the
 * parameterless constructor applies the Reset defaults, and the copy constructor resets on null or
 * otherwise copies the fields, trimming the names and clamping the slider values.
 */
using UnityEngine;

namespace VacuumShaders.MeshMaterializer
{
	[System.Serializable] public class MMData_MeshTextureAndColor : MMData
	{
		#region principal data
		public bool isEnabled;
		
		public enum SAMPLING_TYPE{ Smooth = 0, FlatHard = 1, FlatSmooth = 2, FlatSmoother = 3 }
		public SAMPLING_TYPE samplingType;

		public bool includeVertexColor;

		public string colorName;

		public string texture_1_Name;
		public bool texture_1_useMipmap;
		[Range(0f, 1f)]public float texture_1_mipmapBias;
		public bool texture_1_useBlur;
		[Range(1, 64)]public int texture_1_blurAmount;
		[Range(0, 5)]public int texture_1_blurDownSample;

		public string texture_2_Name;
		/// <summary>
		/// Enum members carry explicit integer values, so the number stored for each option stays
		/// the same if members are reordered in the source.
		/// </summary>
		public enum BLEND_TYPE{ Add = 0, Multiply = 1, Decal = 2, Detail = 3, MainTextureAlpha = 4, MainTextureAlphaInvert = 5, SecondTextureAlpha = 6, SecondTextureAlphaInvert = 7, VertexColorAlpha = 8, VertexColorAlphaInvert = 9}
		public BLEND_TYPE texture_2_blendType;
		public bool texture_2_useMipmap;
		[Range(0f, 1f)]public float texture_2_mipmapBias;
		public bool texture_2_useBlur;
		[Range(1, 64)]public int texture_2_blurAmount;
		[Range(0, 5)]public int texture_2_blurDownSample;

		public enum ALPHA
		{ 		MainTextureAlpha = 0, 
				MainTextureAlphaInvert = 1, 
				One = 2, 
				Zero = 3, 
				SeconTextureAlpha = 4, 
				SeconTextureAlphaInvert = 5,
				BlendAdd = 6, 
				BlendMultiply = 7, 
				BlendDecal = 8, 
				VertexAlpha = 9, 
				VertexAlphaInvert = 10
		}
		public ALPHA alpha;

		#endregion
				
		public MMData_MeshTextureAndColor()
		{
			Reset();
		}
		
		public MMData_MeshTextureAndColor(MMData_MeshTextureAndColor _right)
		{
			if(_right == null)
			{
				Reset();
				return;
			}
			
			isEnabled = _right.isEnabled;
			
			includeVertexColor = _right.includeVertexColor;
			
			samplingType = _right.samplingType;

			// Trim removes surrounding whitespace, so a name such as " _Color " is stored as
			// "_Color".
			colorName = _right.colorName.Trim();
			
			texture_1_Name = _right.texture_1_Name.Trim();
			texture_1_useMipmap = _right.texture_1_useMipmap;
			texture_1_mipmapBias = Mathf.Clamp(_right.texture_1_mipmapBias, 0, 1f);
			texture_1_useBlur = _right.texture_1_useBlur;
			// Each texture's slider values are clamped separately to the same bounds as its Range
			// attribute; for example, a mipmap bias of 1.5 becomes 1.
			texture_1_blurAmount = Mathf.Clamp(_right.texture_1_blurAmount, 1, 64);
			texture_1_blurDownSample = Mathf.Clamp(_right.texture_1_blurDownSample, 0, 5);
			
			texture_2_Name = _right.texture_2_Name.Trim();
			texture_2_blendType = _right.texture_2_blendType;
			texture_2_useMipmap = _right.texture_2_useMipmap;
			texture_2_mipmapBias = Mathf.Clamp(_right.texture_2_mipmapBias, 0, 1f);
			texture_2_useBlur = _right.texture_2_useBlur;
			texture_2_blurAmount = Mathf.Clamp(_right.texture_2_blurAmount, 1, 64);
			texture_2_blurDownSample = Mathf.Clamp(_right.texture_2_blurDownSample, 0, 5);
			alpha = _right.alpha;
		}
		
		public void Reset()
		{
			isEnabled = false;

			samplingType = SAMPLING_TYPE.Smooth;
			
			includeVertexColor = false;

			colorName = string.Empty;

			texture_1_Name = string.Empty;
			texture_1_useMipmap = false;
			texture_1_mipmapBias = 0f;
			texture_1_useBlur = false;
			texture_1_blurAmount = 1; 
			texture_1_blurDownSample = 0; 
			
			texture_2_Name = string.Empty;
			// Unlike the other enum settings, the blend type defaults to Multiply rather than its
			// first member.
			texture_2_blendType = BLEND_TYPE.Multiply;
			texture_2_useMipmap = false;
			texture_2_mipmapBias = 0f;
			texture_2_useBlur = false;
			texture_2_blurAmount = 1; 
			texture_2_blurDownSample = 0; 
			
			alpha = ALPHA.MainTextureAlpha;
		}
	}
}
