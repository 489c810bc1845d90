/*
 * Helpers that copy Texture2D and Cubemap pixels into hidden ARGB32 textures, either one chosen
 * mip level or a full copy, so later steps can edit the copies instead of the source. They also
 * gather terrain splat layer data and render a diffuse and a normal basemap on the GPU, run a GPU
 * blur, modulate albedo by lightmap, indirect light and ambient occlusion, and test textures for
 * readability. ExtractTerrainBasemap depends on ExtractTerrainTexturesInfo for per-layer textures
 * and UV transforms, then ping-pongs two temporary render textures through a shader once per layer
 * before reading the result back. GetShaderColor and DecodeLightmap read static lighting settings
 * of MMGenerator. The enums report combine and conversion outcomes, and PerSubMeshData carries
 * per-submesh flags.
 */
using UnityEngine;

using System;

#pragma warning disable 0429
namespace VacuumShaders.MeshMaterializer
{
	//===============================================================================================
	public static partial class MMGenerator
	{
		//Pow2 textures can be resized over 2048 with mipmaps correctly
		private static Texture2D GetTextureByMipmap(Texture2D _srcTexture, int _mipmap)
		{
			// Works on exponents, not pixel counts: a 1024x512 source at mipmap 2 gives 10-2=8 and
			// 9-2=7, so the copy is 256x128, the same size GetPixels(2) returns for that level.
			int wPow2 = Pow2(_srcTexture.width) - _mipmap;
			int hPow2 = Pow2(_srcTexture.height) - _mipmap;

			// Clamping at exponent 0 keeps the copy at least 1 pixel wide when the mipmap index
			// exceeds the exponent.
			if(wPow2 < 0)
			{
				wPow2 = 0;
			}
			if(hPow2 < 0)
			{
				hPow2 = 0;
			}

			Texture2D tex = new Texture2D((int)Mathf.Pow(2,wPow2), (int)Mathf.Pow(2,hPow2), TextureFormat.ARGB32, false);
			tex.name = _srcTexture.name + "_mipmap_" + _mipmap;
			tex.wrapMode = TextureWrapMode.Clamp;
			tex.hideFlags = HideFlags.HideAndDontSave;

			tex.SetPixels(_srcTexture.GetPixels(_mipmap));
			tex.Apply();

			return tex;
		}
		private static Texture2D GetTextureCopy(Texture2D _srcTexture)
		{
			// A full-size copy for a texture that has no mipmaps, so the blur and Cleanup work on the
			// copy and never on the source asset.
			Texture2D tex = new Texture2D(_srcTexture.width, _srcTexture.height, TextureFormat.ARGB32, false);
			tex.name = _srcTexture.name + "_copy";
			// Unlike the mipmap copy, which forces Clamp, this copy keeps the source wrap mode.
			tex.wrapMode = _srcTexture.wrapMode;
			tex.hideFlags = HideFlags.HideAndDontSave;

			tex.SetPixels(_srcTexture.GetPixels());
			tex.Apply();

			return tex;
		}
		private static Cubemap GetTextureByMipmap(Cubemap _srcTexture, int _mipmap)
		{
			// The face size halves per level by right shift and never drops below 1: a 256 face at
			// mipmap 3 gives 32, and a 4 face at mipmap 3 gives 1.
			int faceSize =  Mathf.Max(1, (_srcTexture.width >> _mipmap));

			Cubemap cube = new Cubemap(faceSize, TextureFormat.ARGB32, false);
			cube.name = _srcTexture.name + "_mipmap_" + _mipmap;
			cube.hideFlags = HideFlags.HideAndDontSave;

			cube.SetPixels(_srcTexture.GetPixels( CubemapFace.PositiveX, _mipmap), CubemapFace.PositiveX);
			cube.SetPixels(_srcTexture.GetPixels( CubemapFace.NegativeX, _mipmap), CubemapFace.NegativeX);
			cube.SetPixels(_srcTexture.GetPixels( CubemapFace.PositiveY, _mipmap), CubemapFace.PositiveY);
			cube.SetPixels(_srcTexture.GetPixels( CubemapFace.NegativeY, _mipmap), CubemapFace.NegativeY);
			cube.SetPixels(_srcTexture.GetPixels( CubemapFace.PositiveZ, _mipmap), CubemapFace.PositiveZ);
			cube.SetPixels(_srcTexture.GetPixels( CubemapFace.NegativeZ, _mipmap), CubemapFace.NegativeZ);

			cube.Apply();

			return cube;
		}

		//If _terrain is  not set, this method will return null
		public static Texture2D[] ExtractTerrainSplatmaps(Terrain _terrain)
		{
			if(_terrain != null && _terrain.terrainData != null)
			{
				// Each alphamap texture holds the weights of up to four splat layers in its RGBA
				// channels, which is why the basemap loops pick splatmap i/4 and channel i%4.
				return _terrain.terrainData.alphamapTextures;
			}

			return null;
		}

		//Returns basemap, this method may fail if Terrain textures have different settings or wrong type of gloss textures
		public static void ExtractTerrainBasemap(Terrain _terrain, out Texture2D _diffuseMap, out Texture2D _normalMap, int _width, int _height)
		{
			// Sizes below 4 are raised to 4 before any render texture is requested.
			if(_width < 4) _width = 4;
			if(_height < 4) _height = 4;
			
			// Both outputs start null, so every early return below leaves the caller with null
			// maps.
			_diffuseMap = null;
			_normalMap = null;

			//Check RenderTextures support
			if(!SystemInfo.supportsRenderTextures)
			{
				Debug.LogWarning("Target device has no RenderTextures support\n");
				return;
			}

			//Check terrTextures array
			if(_terrain == null || _terrain.terrainData == null || _terrain.terrainData.alphamapTextures == null ||  _terrain.terrainData.alphamapTextures.Length == 0)
			{
				Debug.LogWarning("Can not create basemap, terrain has no splatmaps\n");
				return ;
			}

			//Check for shader
			Shader shader =  Shader.Find("Hidden/VacuumShaders/Terrain To Mesh/Basemap");
			if(shader == null)
			{
				Debug.LogWarning("'Hidden/VacuumShaders/Terrain To Mesh/Basemap' shader not found\n");
				return;
			}
			
			Material mr = new Material(shader);
			Texture2D[] terrainSplatmaps = _terrain.terrainData.alphamapTextures;

			//Info
			Texture2D[] terDiffuse;
			Texture2D[] terNormal;
			Vector2[] uvScale;
			Vector2[] uvOffset;

			// A count of 0 means no layer has either a diffuse or a normal texture, and the
			// material created above is destroyed before returning.
			int textureCount = ExtractTerrainTexturesInfo(_terrain, out terDiffuse, out terNormal, out uvScale, out uvOffset);
			if(textureCount == 0)
			{
				Debug.LogWarning("Terrain has no enough data for Basemap generating\n");
				UnityEngine.Object.DestroyImmediate(mr);
				return;
			}

			//Create blank source texture
			Texture2D tmpTex  = new Texture2D(2,2,TextureFormat.ARGB32, false);
			tmpTex.SetPixels( new Color[]{Color.clear, Color.clear, Color.clear, Color.clear});
			tmpTex.Apply();

			//Preset RenderTextures
			RenderTexture curRenderTexture = RenderTexture.active;
			// The previously active render target is saved here so it can be restored after
			// ReadPixels changes it.
			RenderTexture renderTexture1 = RenderTexture.GetTemporary(_width, _height, 24);	//src
			RenderTexture renderTexture2 = RenderTexture.GetTemporary(_width, _height, 24);	//dst

			//Generate DIFFUSE basemap
			if(terDiffuse != null)
			{
				Graphics.Blit(tmpTex, renderTexture1);						//set blank texture in RenderImage
				
				// One blit per layer: layer i reads splatmap i/4 and channel i%4, passed as a
				// centred value, so layer 5 uses splatmap 1 with channel index 1.5. Pass 0 blends
				// the layer onto the accumulated result in renderTexture1, writes it to
				// renderTexture2 and copies it back, so renderTexture1 always holds the running
				// total.
				for(int i=0; i<textureCount; ++i)
				{
					if( i % 4 == 0)
					{
						mr.SetTexture("_V_T2M_Control", terrainSplatmaps[i/4]);
					}

					mr.SetFloat("_V_T2M_ChannelIndex", 0.5f +(i % 4));
					
					if(terDiffuse[i] == null)
					{
						Debug.LogWarning("Terrain '"+_terrain.name + "' is missing diffuse texture " + i );
						mr.SetTexture("_V_T2M_Splat_D", null);
					}
					else
					{
						mr.SetTexture("_V_T2M_Splat_D", terDiffuse[i]);
						mr.SetVector("_V_T2M_Splat_uvScale", new Vector4(uvScale[i].x, uvScale[i].y, uvOffset[i].x, uvOffset[i].y));
					}

					renderTexture2.DiscardContents();
					Graphics.Blit(renderTexture1, renderTexture2, mr, 0);	//add splat texture
					renderTexture1.DiscardContents();
					Graphics.Blit(renderTexture2, renderTexture1);			//get RenderImage to source image
				}

				// ReadPixels copies from the active render target, so the accumulated image must
				// be made active first; the result texture is created with mipmaps.
				RenderTexture.active = renderTexture1;
				_diffuseMap = new Texture2D(_width, _height, TextureFormat.ARGB32, true);
				_diffuseMap.ReadPixels(new Rect(0,0,_width, _height), 0, 0);
				_diffuseMap.Apply();
			}

			//Generate NORMAL basemap
			if(terNormal != null)
			{
				//reset renderTexture1
				Graphics.Blit(tmpTex, renderTexture1);						//set blank texture in RenderImage
				
				for(int i=0; i<textureCount; ++i)
				{
					if( i % 4 == 0)
					{
						mr.SetTexture("_V_T2M_Control", terrainSplatmaps[i/4]);
					}

					mr.SetFloat("_V_T2M_ChannelIndex", 0.5f + (i % 4));
					
					if(terNormal[i] == null)
					{
						Debug.LogWarning("Terrain '"+_terrain.name + "' is missing normal texture " + i );
						mr.SetTexture("_V_T2M_Splat_N", null);
						// A layer without a normal texture also gets a zero UV scale and offset
						// here.
						mr.SetVector("_V_T2M_Splat_uvScale", Vector4.zero); 
					}
					else
					{
						mr.SetTexture("_V_T2M_Splat_N", terNormal[i]);
						mr.SetVector("_V_T2M_Splat_uvScale", new Vector4(uvScale[i].x, uvScale[i].y, uvOffset[i].x, uvOffset[i].y)); 
					}

					renderTexture2.DiscardContents();
					Graphics.Blit(renderTexture1, renderTexture2, mr, 1);	//add splat texture
					renderTexture1.DiscardContents();
					Graphics.Blit(renderTexture2, renderTexture1);			//get RenderImage to source image
					
				}

				// Pass 2 converts the accumulated normal data and writes it into renderTexture2,
				// which is why the read below uses renderTexture2 rather than renderTexture1.
				Graphics.Blit(renderTexture1, renderTexture2, mr, 2);			//make Source image a normal map
				RenderTexture.active = renderTexture2;
				_normalMap = new Texture2D(_width, _height, TextureFormat.ARGB32, true);
				_normalMap.ReadPixels(new Rect(0,0,_width, _height), 0, 0);
				_normalMap.Apply();
			}

			// The active target is cleared, and the saved one is put back only in play mode.
			RenderTexture.active = null;
			if(Application.isPlaying)
			{
				RenderTexture.active = curRenderTexture;
			}

			//Finally

			UnityEngine.Object.DestroyImmediate(mr);
			UnityEngine.Object.DestroyImmediate(tmpTex);
			RenderTexture.ReleaseTemporary(renderTexture1);
			RenderTexture.ReleaseTemporary(renderTexture2);
		}

		//Extract terrain textures info
		public static int ExtractTerrainTexturesInfo(Terrain _terrain, out Texture2D[] _diffuseTextures, out Texture2D[] _normalTextures, out Vector2[] _uvScale, out Vector2[] _uvOffset)
		{
			// All outputs are nulled first, so the early return for a missing terrain or no splat
			// prototypes yields four nulls and a count of 0.
			_diffuseTextures = null;
			_normalTextures = null;
			_uvScale = null;
			_uvOffset = null;

			if(_terrain == null || _terrain.terrainData == null || _terrain.terrainData.splatPrototypes == null || _terrain.terrainData.splatPrototypes.Length == 0)
			{
				return 0;
			}

			// The arrays are indexed by splat prototype, in the same order as the splatmap
			// channels.
			int textureCount = _terrain.terrainData.splatPrototypes.Length;
			_diffuseTextures = new Texture2D[textureCount];
			_normalTextures = new Texture2D[textureCount];
			_uvScale = new Vector2[textureCount];
			_uvOffset = new Vector2[textureCount];

			for(int i=0; i<textureCount; ++i)
			{
				SplatPrototype splatProto = _terrain.terrainData.splatPrototypes[i];

				// A null prototype keeps null textures with an identity UV transform, scale one
				// and offset zero.
				if(splatProto == null)
				{
					_diffuseTextures[i] = null;
					_normalTextures[i] = null;
					_uvScale[i] = Vector2.one;
					_uvOffset[i] = Vector2.zero;
					continue;
				}

				if(splatProto.texture == null)
				{
					_diffuseTextures[i] = null;
				}
				else
				{
					_diffuseTextures[i] = splatProto.texture;
				}
				
				if(splatProto.normalMap == null)
				{
					_normalTextures[i] = null;
				}
				else
				{
					_normalTextures[i] = splatProto.normalMap;
				}

				// Scale is the number of tile repeats across the terrain, using size.z for the V
				// axis: a terrain 500 wide with a tile size of 20 gives 25. A zero tile size
				// yields 0 instead of dividing by zero.
				float uvSizeX = splatProto.tileSize.x == 0 ? 0 : _terrain.terrainData.size.x / splatProto.tileSize.x;
				float uvSizeY = splatProto.tileSize.y == 0 ? 0 : _terrain.terrainData.size.z / splatProto.tileSize.y;

				// Offset is expressed in tile units: an offset of 5 with a tile size of 10 gives
				// 0.5.
				float uvOffsetX = splatProto.tileSize.x == 0 ? 0 : splatProto.tileOffset.x / splatProto.tileSize.x;
				float uvOffsetY = splatProto.tileSize.y == 0 ? 0 : splatProto.tileOffset.y / splatProto.tileSize.y;

				_uvScale[i] = new Vector2(uvSizeX, uvSizeY);
				_uvOffset[i] = new Vector2(uvOffsetX, uvOffsetY);
			}

			//DiffuseTextures
			bool hasDiffuse = false;
			// If every diffuse entry is null, the whole array becomes null, and the basemap code
			// uses that to skip the diffuse pass entirely; the normal array below follows the same
			// rule.
			for(int i=0; i< _diffuseTextures.Length; ++i)
			{
				if(_diffuseTextures[i] != null)
				{
					hasDiffuse = true;
				}
			}
			if(!hasDiffuse) _diffuseTextures = null;

			//NormalTextures
			bool hasNormal = false;
			for(int i=0; i< _normalTextures.Length; ++i)
			{
				if(_normalTextures[i] != null)
				{
					hasNormal = true;
				}
			}
			if(!hasNormal) _normalTextures = null;
			
			//Fix counts
			if(!hasDiffuse && !hasNormal)
			{
				_uvScale = null;
				_uvOffset = null;
				textureCount = 0;
			}

			return textureCount;
		}

		//Blur texture
		private static void BlurTexture(Texture2D _srcTexture, int _iterationCount, int _downSample, ref Texture2D _dstTexture)
		{
			if(_srcTexture == null)
			{
				Debug.LogError("Error BlurImageGPU()\n'_srcTexture' == null");
				return;
			}
			
			//Check RenderTextures support
			if(!SystemInfo.supportsRenderTextures)
			{
				// Without render texture support, the destination receives an unblurred full-size
				// copy of the source, reusing the caller's texture when one is passed in.
				if(_dstTexture != null)
				{
					_dstTexture.Resize(_srcTexture.width, _srcTexture.height, TextureFormat.ARGB32,false);
				}
				else
				{
					_dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height, TextureFormat.ARGB32, false); 
				}
				
				_dstTexture.SetPixels(_srcTexture.GetPixels());
				_dstTexture.Apply();
				
				Debug.LogWarning("Target device does not support RenderTextures.\n'"+_srcTexture.name +"' will not be blured.");
				return;
			}
			
			//Check for shader
			Shader shader = Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur");
			if(shader == null)
			{
				if(_dstTexture != null)
				{
					_dstTexture.Resize(_srcTexture.width, _srcTexture.height, TextureFormat.ARGB32,false);
				}
				else
				{
					_dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height, TextureFormat.ARGB32, false); 
				}
				
				_dstTexture.SetPixels(_srcTexture.GetPixels());
				_dstTexture.Apply();
				
				Debug.LogWarning("Shader 'Hidden/VacuumShaders/Mesh Materializer/Blur' is missing.\n'"+_srcTexture.name +"' will not be blured.");
				return;
			}
			
			// Iterations are limited to 1..64 and downsampling to 0..5 halvings.
			_iterationCount = Mathf.Clamp(_iterationCount, 1, 64);
			_downSample = Mathf.Clamp(_downSample, 0, 5);
			
			Material mr = new Material(shader);
			RenderTexture renderTexture1, renderTexture2;
			
			// A 1024x512 source with downsample 3 gives 128x64, and any side that ends up below 4
			// is raised to 4.
			int texWidth  = (int)(_srcTexture.width  / Mathf.Pow(2,_downSample));
			int texHeight = (int)(_srcTexture.height / Mathf.Pow(2,_downSample));
			if(texWidth < 4) texWidth = 4;
			if(texHeight < 4) texHeight = 4;
			
			renderTexture1 = RenderTexture.GetTemporary(texWidth, texHeight);
			renderTexture1.wrapMode = TextureWrapMode.Clamp;
			renderTexture2 = RenderTexture.GetTemporary(texWidth, texHeight);
			renderTexture2.wrapMode = TextureWrapMode.Clamp;
			
			//save the caller's render target before the blits change it
			RenderTexture curRenderTexture = RenderTexture.active;

			// This first blit also scales the source down into the smaller render texture.
			Graphics.Blit(_srcTexture, renderTexture1);
			
			// Each iteration runs pass 0 then pass 1 and ping-pongs between the two targets, so
			// the result always ends in renderTexture1.
			for(int i=0; i<_iterationCount; ++i)
			{
				Graphics.Blit(renderTexture1, renderTexture2, mr, 0);
				Graphics.Blit(renderTexture2, renderTexture1, mr, 1);
			}
			
			//save blured image to texture
			RenderTexture.active = renderTexture1;
			if(_dstTexture != null)
			{
				// An existing destination is resized to the downsampled size, so the output is
				// smaller than the source whenever downsampling is above 0.
				_dstTexture.Resize(texWidth, texHeight, TextureFormat.ARGB32, false);
			}
			else
			{
				_dstTexture = new Texture2D(texWidth, texHeight, TextureFormat.ARGB32, false); //Default color format
			}
			
			_dstTexture.ReadPixels(new Rect(0,0, texWidth, texHeight), 0, 0);
			_dstTexture.Apply();
			_dstTexture.wrapMode = TextureWrapMode.Clamp;
			
			RenderTexture.active = null;
			if(Application.isPlaying)
			{
				RenderTexture.active = curRenderTexture;
			}
			
			UnityEngine.Object.DestroyImmediate(mr);
			RenderTexture.ReleaseTemporary(renderTexture1);
			RenderTexture.ReleaseTemporary(renderTexture2);
		}

		//Returns Color with modulation
		private static Color GetShaderColor(ref Color _albedo, ref Color _lm, ref Color _ibl, ref Color _ao)
		{
			//DirectLighting is ON
			if(mmLightmap.isEnabled && !mmIndirectLighting.isEnabled)
			{
				// With only direct lighting enabled, the albedo is multiplied by the lightmap
				// colour alone. Both _albedo and _ibl are changed in place through ref.
				_albedo *= _lm;
			}
			
			//GlobalIlluminatio is ON
			if(mmIndirectLighting.isEnabled)
			{
				// Indirect light adds a uniform white term of lightStrength to the IBL sample,
				// plus the lightmap when that is enabled; for example, strength 0.5, IBL 0.2 and
				// lightmap 0.3 give a factor of 1.0 per channel.
				_ibl = Color.white * mmIndirectLighting.lightStrength + _ibl;
				
				if(mmLightmap.isEnabled)
				{
					_ibl +=  _lm;
				}
				
				_albedo *= _ibl;
			}

			if(mmAmbientOcclusion != null && mmAmbientOcclusion.isEnabled)
			{
				// Ambient occlusion is applied last, on top of whichever lighting branch ran.
				_albedo *= _ao;
			}

			return _albedo;
		}

		//Decodes Lightmap with saved data
		private static Color DecodeLightmap(Color _src)
		{
			// RGB is scaled by alpha raised to gamma, times the HDR factor: alpha 0.5 with gamma 1
			// and an HDR factor of 8 multiplies the colour by 4.
			Color decoded = _src * (Mathf.Pow(_src.a, mmLightmap.gamma) * mmLightmap.lightmapHDR);	//[LD] Lightmap Decode

			// Intensity 0 yields plain white, meaning no lighting effect, and intensity 1 keeps
			// the full decoded value.
			decoded = Color.Lerp(Color.white, decoded, mmLightmap.intensity);
			
			//which channel to use
			if(mmLightmap.saveChannel == MMData_Lightmap.SAVE_CHANNEL.Alpha)
			{
				// In alpha save mode, the lighting goes into alpha as grayscale and RGB is white,
				// so multiplying by it leaves colour unchanged.
				decoded = new Color(1,1,1, decoded.grayscale);
			}
			else
			{
				decoded.a = 1;
			}

			//grayscale
			if(mmLightmap.grayscale)
			{
				decoded.r = decoded.g = decoded.b = decoded.grayscale; //preserve alpha
			}

			return decoded;
		}

		//Check if texture can be used for MeshToMap
		private static bool TextureCanBeBaked(Texture2D _texture, Mesh origMesh)
		{
			bool textureUsable = true;
			if(_texture == null)
			{
				textureUsable = false;
			}
			
			if(textureUsable)
			{
				// Baking samples by UV, so the mesh needs exactly one UV per vertex.
				if(origMesh.uv == null || origMesh.uv.Length != origMesh.vertexCount)
				{
					textureUsable = false;
				}
			}
			
			if(textureUsable && !IsTextureReadable(_texture) )
			{
				textureUsable = false;
			}
			
			if(textureUsable)
			{
				try
				{
					_texture.GetPixelBilinear(0,0);			//Fail if unreadable
				}
				catch
				{
					textureUsable = false;
				}
			} 
			
			return textureUsable;
		}

		//Pow 2 function
		private static int Pow2(int _value)
		{
			// Maps powers of two from 2 to 8192 to their exponent; any other value, including 1
			// and non-powers such as 100, returns 1.
			switch(_value)
			{
			case 2:
				return 1;
			case 4:
				return 2;
			case 8:
				return 3;
			case 16:
				return 4;
			case 32:
				return 5;
			case 64:
				return 6;
			case 128:
				return 7;
			case 256:
				return 8;
			case 512:
				return 9;
			case 1024:
				return 10;
			case 2048:
				return 11;
			case 4096:
				return 12;
			case 8192:
				return 13;
			default:
				return 1;
			}
		}

		//Removes characters that can not be used in names
		public static string CorrectName(string _str)
		{
			// Spaces, hyphens, underscores and parentheses are not in this list and survive.
			string[] invalidChars = new string[]{"`", "~", "!", "@", "#", "$", "%", "^", "&", "*", "=", "+", "[", "{", "]", "}", "\\", "|", ";", ":", "'", "\"", ",", "<", ".", ">", "/", "?"};

			foreach(string invalidChar in invalidChars)
			{
				// Every occurrence of each listed character is removed in turn.
				_str = _str.Replace(invalidChar, string.Empty);
			}

			return _str;
		}

		//Check if texture pixels can be read
		public static bool IsTextureReadable(Texture2D _texture)
		{
			bool isReadable = true;
			try
			{
				// Readability is detected by whether a single sample throws; any exception,
				// including one from a null texture, counts as unreadable.
				_texture.GetPixelBilinear(0,0);
			}
			catch
			{
				isReadable = false;
			}

			return isReadable;
		}
		public static bool IsTextureReadable(Cubemap _cubemap)
		{
			bool isReadable = true;
			try
			{
				// Only the PositiveX face is read as the probe.
				_cubemap.GetPixels(CubemapFace.PositiveX);
			}
			catch
			{
				isReadable = false;
			}

			return isReadable;
		}

		//COMBINE
		public enum COMBINE_INFO
		{
			/// <summary>
			/// OK is the last member, so a default COMBINE_INFO value is ParentIsNull.
			/// </summary>
			ParentIsNull,
			NoMeshData,
			SomeMeshesAreNull,
			VertexCountLimitExceeded,
			SkinnedMeshesCannotCombine,
			OK,
		}

		//CONVERT TO MESH
		public enum CONVERTION_INFO
		{
			/// <summary>
			/// Ok is the first member, value 0, so a default CONVERTION_INFO is Ok.
			/// </summary>
			Ok,
			Renderer_Is_Not_Valid,
			Mesh_Is_Null,
			Vertex_Count_Limit_21666_Exceeded,
			Mesh_Is_Not_Readable,
			Mesh_Has_No_UV,
			Material_Is_Null,
			Difference_Between_Submesh_And_Material_Count,
			Material_Has_No_Variable_Color,
			Material_Has_No_Variable_Texture,
			Mesh_Texture_1_Is_Null,
			Mesh_Texture_1_Is_Not_Readable,
			Mesh_Texture_1_Has_No_Mipmaps,
			Mesh_Texture_2_Is_Null,
			Mesh_Texture_2_Is_Not_Readable,
			Mesh_Texture_2_Has_No_Mipmaps,
			Displace_Texture_Is_Null,
			Displace_Texture_Is_Not_Readable,
			Displace_Texture_Has_No_Mipmaps,
			Invalid_Vertex_Color,
			Invalid_Lightmap_Index,
			Lightmap_Texture_Is_Null,
			Lightmap_Is_Not_Readable,
			Lightmap_Has_No_Mipmaps,
			Mesh_uv2_Has_Problems,
			Invalid_Cubemap,
			Cubemap_Is_Not_Readable,
			Mesh_Has_No_Normals,
			Dirt_Texture_Is_Not_Readable,
			Dirt_Texture_Is_Null,
			TerrainToMesh_Is_Not_Active,
			Terrain_Is_Not_Valid,
			Terrain_Has_No_Textures,
			Terrain_Splatmap_Is_Null,
			Terrain_Splatmap_Is_Not_Readable,
			Terrain_Splatmap_Has_No_Mipmaps,
			Terrain_Invalid_Lightmap_Index,
			Terrain_Lightmap_Is_Not_Readable,
			Procedural_Material_Is_Not_Readable,
			Procedural_Material_Has_Unsupported_Format,
			Target_Device_Has_No_Support_Of_RenderTextures,
			Missing_Ambient_Occlusion_Shader,
			Missing_Blur_Shader,
		}

		//For progress bar
		public delegate void ProgressFunction(string _name, float _value);
	}

	//===============================================================================================
	class PerSubMeshData
	{
		/// <summary>
		/// Four per-submesh flags, all starting false.
		/// </summary>
		public bool tintColor = false;
		public bool mainTexture = false;
		public bool secondTexture = false;
		public bool displace = false;
		
		public PerSubMeshData(){}

		public void DisableAll()
		{
			// Returns all four flags to their initial false state.
			tintColor = mainTexture = secondTexture = displace =  false;
		}
	}
}
#pragma warning restore 0429
