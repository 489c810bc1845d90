/*
 * Spawns one textured plane per atlas entry, one at a time with a pause of newObjectTimeout
 * seconds between them. Each plane is sized to its entry's pixel width and height and gets the
 * shared material.
 */
using UnityEngine;
using System.Collections;

public class PlaneCreateController : MonoBehaviour {
    public UFTAtlasMetadata metadata;
    public Material material;
    public float newObjectTimeout = 1.0f;

    IEnumerator GeneratePlanes()
    {
        int i = 0;
        foreach (var entryMeta in metadata.entries)
        {
            GameObject gm = UFTMeshUtil.createPlane(entryMeta.pixelRect.width, entryMeta.pixelRect.height);
            gm.GetComponent<Renderer>().material = material;
            gm.AddComponent<PlaneController>();
            var textAtlasScript = gm.AddComponent<UFTSelectTextureFromAtlas>();
            textAtlasScript.atlasMetadata = metadata;
            // Post-increment, so the first entry gets index 0, matching its position in entries;
            // the index is set before updateUV runs.
            textAtlasScript.textureIndex = i++;
            textAtlasScript.updateUV();
            yield return new WaitForSeconds(newObjectTimeout);
        }
    }

    // Use this for initialization
    void Start () {
        StartCoroutine(GeneratePlanes());
	}
	
}
