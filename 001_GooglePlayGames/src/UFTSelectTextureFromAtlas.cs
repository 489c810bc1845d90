using UnityEngine;

/// <summary>
/// Shows one atlas entry on this object's plane: updateUV spreads entries[textureIndex].uvRect over
/// the mesh, so the plane's left and bottom edges get the rect's xMin and yMin and the opposite edges
/// its xMax and yMax.
/// </summary>
public class UFTSelectTextureFromAtlas : MonoBehaviour {

	public UFTAtlasMetadata atlasMetadata;
	public int textureIndex;

	public void updateUV()
	{
		Rect uvRect = atlasMetadata.entries[textureIndex].uvRect;
		Mesh mesh = UFTMeshUtil.getObjectMesh(gameObject);
		Bounds bounds = mesh.bounds;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = new Vector2[vertices.Length];

		// Worked out from the vertex positions rather than the old UVs, so calling it again with
		// another index does not stack the rects.
		for (int i = 0; i < vertices.Length; i++)
		{
			float u = (vertices[i].x - bounds.min.x) / bounds.size.x;
			float v = (vertices[i].y - bounds.min.y) / bounds.size.y;
			uvs[i] = new Vector2(uvRect.xMin + u * uvRect.width, uvRect.yMin + v * uvRect.height);
		}

		mesh.uv = uvs;
	}
}
