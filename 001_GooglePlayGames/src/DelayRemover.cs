/*
 * Every time the object is enabled, a coroutine waits delay seconds and then deactivates it.
 */
using UnityEngine;
using System.Collections;

public class DelayRemover : MonoBehaviour
{
	private GameObject go;
	public float delay = 0.5f;

	void Awake ()
	{
		go = gameObject;
	}

	void OnEnable ()
	{
		StartCoroutine (DestroyIt ());
	}

	IEnumerator DestroyIt ()
	{
		yield return new WaitForSeconds (delay);
		go.SetActive (false);
	}
}
