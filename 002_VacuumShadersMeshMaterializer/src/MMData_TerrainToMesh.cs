/*
 * Holds terrain-to-mesh settings: an enable flag, chunk counts in each direction and vertex counts
 * per chunk side, and derives chunk, vertex and triangle counts from them. The copy constructor
 * raises chunk counts below 1 to 1 and vertex counts below 2 to 2.
 */
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
	[Serializable]
	public class MMData_TerrainToMesh : MMData
	{
		public bool isEnabled;

		public int chunkCountHorizontal;
		public int chunkCountVertical;

		public int vertexCountHorizontal;
		public int vertexCountVertical;

		public MMData_TerrainToMesh()
		{
			Reset();
		}

		public MMData_TerrainToMesh(MMData_TerrainToMesh _right)
		{
			if(ReferenceEquals(_right, null))
			{
				Reset();
				return;
			}
			else
			{
				isEnabled = _right.isEnabled;

				chunkCountHorizontal = _right.chunkCountHorizontal;
				if(chunkCountHorizontal < 1)
					chunkCountHorizontal = 1;

				chunkCountVertical = _right.chunkCountVertical;
				if(chunkCountVertical < 1)
					chunkCountVertical = 1;

				vertexCountHorizontal = _right.vertexCountHorizontal;
				if(vertexCountHorizontal < 2)
					vertexCountHorizontal = 2;

				vertexCountVertical = _right.vertexCountVertical;
				if(vertexCountVertical < 2)
					vertexCountVertical = 2;
			}
		}

		public void Reset()
		{
			isEnabled = false;

			chunkCountHorizontal = 1;
			chunkCountVertical = 1;

			vertexCountHorizontal = 25;
			vertexCountVertical = 25;
		}

		/// <summary>
		/// Also writes the clamped values back into the fields, so calling it repairs chunk counts
		/// below 1.
		/// </summary>
		public int GetChunkCount()
		{
			if(chunkCountHorizontal < 1)
				chunkCountHorizontal = 1;
			
			if(chunkCountVertical < 1)
				chunkCountVertical = 1;

			return (chunkCountHorizontal * chunkCountVertical);
		}

		/// <summary>
		/// Original counts grid points, while Flat counts six vertices per grid quad, and more than
		/// one chunk adds extra vertices. For a 25 by 25 grid, Original gives 625, or 729 with the
		/// extra vertices; Flat gives 3456, or 4056.
		/// </summary>
		public int GetVertexCountPerChunk(MMData_SurfaceInfo.SURFACE_TYPE _surfaceType)
		{
			int vertexCount = 0;
			
			if(_surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Original)
			{
				vertexCount = vertexCountHorizontal * vertexCountVertical;
			}
			else
			{
				vertexCount = ((vertexCountHorizontal - 1) * (vertexCountVertical - 1)) * 6;
			}
			
			int chunkCount = chunkCountHorizontal * chunkCountVertical;
			
			if(chunkCount > 1)
			{
				if(_surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Original)
				{
					vertexCount += (2 * vertexCountHorizontal + 2 * vertexCountVertical + 4);
				}
				else
				{
					vertexCount += 12 * (vertexCountHorizontal - 1)  + 12 * (vertexCountVertical - 1) + 24;
				}
			}
			
			return vertexCount;
		}

		/// <summary>
		/// Counts two triangles per grid quad, so a 25 by 25 grid gives 24*24*2 = 1152.
		/// </summary>
		public int GetTriangleCountPerChunk()
		{
			return ((vertexCountHorizontal - 1)*(vertexCountVertical - 1))*2;
		}
	}
}
