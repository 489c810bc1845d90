/*
 * Builds a flat rectangular mesh on a new game object, and fetches a game object's mesh in a way
 * suited to the editor or a player build.
 */
using UnityEngine;

public class UFTMeshUtil : MonoBehaviour {

	public static GameObject createPlane(float width, float height)
	{
		GameObject gameObject = new GameObject();
		
		gameObject.AddComponent(typeof(MeshRenderer));
		
		MeshFilter filter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));

		Mesh objectMesh = new Mesh();

        Vector3 startVertex = Vector3.zero;
		
		Vector3[] vertices = new Vector3[6];
		
		// Two triangles over six vertices with none shared, so the two corners on the diagonal
		// each appear twice with matching UVs.
		int[] triangles = new int[]{0, 1, 2, 3, 5, 4};
		
		Vector2[] uvs = new Vector2[]{
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 0),
			new Vector2(1, 0),
			new Vector2(1, 1),
			new Vector2(0, 1),
		};

        // For width 2 and height 4 the vertices are (-1,-2), (-1,2), (1,-2), (1,-2), (1,2),
        // (-1,2): a rectangle centred on the origin in the XY plane.
        startVertex.x -= width / 2;
        startVertex.y -= height / 2;
        vertices[0] = startVertex;
        startVertex.y += height;
        vertices[1] = startVertex;
        startVertex.x += width;
        startVertex.y -= height;
        vertices[2] = startVertex;
        vertices[3] = startVertex;
        startVertex.y += height;
        vertices[4] = startVertex;
        startVertex.x -= width;
        vertices[5] = startVertex;

        objectMesh.vertices = vertices;
		
		objectMesh.uv = uvs;
		
		objectMesh.triangles = triangles;
		
		objectMesh.RecalculateBounds();
		objectMesh.RecalculateNormals();
		
		filter.sharedMesh = objectMesh;
		
		return gameObject;
	}

    public static Mesh getObjectMesh(GameObject gameObject)
    {
        MeshFilter filter = gameObject.GetComponent<MeshFilter>();

        Mesh mesh;
        // In a player, filter.mesh gives a per-object copy that can be edited without changing the
        // shared asset; in the editor the shared mesh is returned directly.
        if (Application.isEditor)
        {
            mesh = filter.sharedMesh;
        }
        else
        {
            mesh = filter.mesh;
        }

        return mesh;
    }

}
