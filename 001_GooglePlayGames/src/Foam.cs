/*
 * Animates foam in an endless loop: the second material brightens, then the object widens while
 * both materials fade.
 */
using UnityEngine;
using System.Collections;

public class Foam : MonoBehaviour
{
	public float scale;
	public float sacelDiff;
	public Material foamColor;
	public Material foamColor2;
	private Transform tr;

	void Start ()
	{
		foamColor.color = new Color (1, 1, 1, 0);
		foamColor2.color = new Color (1, 1, 1, 0.5f);
		tr = GetComponent<Transform> ();
		StartCoroutine (StartFoam ());
	}

	IEnumerator StartFoam ()
	{
		while (true) {
			// Over two seconds, the second material's alpha rises from 0.5 to 0.75.
			for (float t = 0; t < 2; t+= Time.deltaTime) {
				foamColor2.color = new Color (1, 1, 1, 0.5f + t / 8);
				yield return null;
			}

			// Over four seconds, x and z grow to scale, the first alpha falls from 0.8 to 0, and
			// the second from 0.75 to 0.5.
			for (float t = 1; t > 0; t-= Time.deltaTime/4) {
				tr.localScale = new Vector3 (scale - t * sacelDiff, 1, scale - t * sacelDiff);
				foamColor.color = new Color (1, 1, 1, t / 1.25f);
				foamColor2.color = new Color (1, 1, 1, 0.5f - -t / 4);
				yield return null;
			}

			foamColor.color = new Color (1, 1, 1, 0);
			yield return null;
		}
	}
}
