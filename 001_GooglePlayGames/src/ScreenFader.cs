using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Covers the screen with the full-screen Image on its own GameObject (added if there is none).
/// FadeIn takes it from its current alpha to opaque, FadeOut back to clear. Callers do not wait on
/// it, and a new call replaces a running fade. It runs on real time because it is also called while
/// the game is paused, and it starts clear.
/// </summary>
public class ScreenFader : MonoBehaviour {

	private Image image;

	void Awake () {

		SetAlpha(0f);
	}

	//-----------------------------------------------------------------------

	public void FadeIn (float seconds) {

		StopAllCoroutines();
		StartCoroutine(Fade(1f, seconds));
	}

	public void FadeOut (float seconds) {

		StopAllCoroutines();
		StartCoroutine(Fade(0f, seconds));
	}

	//-----------------------------------------------------------------------

	IEnumerator Fade (float targetAlpha, float seconds) {

		float startAlpha = GetImage().color.a;
		float start = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < start + seconds)
		{
			SetAlpha(Mathf.Lerp(startAlpha, targetAlpha, (Time.realtimeSinceStartup - start) / seconds));
			yield return null;
		}

		SetAlpha(targetAlpha);
	}

	//-----------------------------------------------------------------------

	void SetAlpha (float alpha) {

		Image img = GetImage();
		img.color = new Color(0f, 0f, 0f, alpha);
		// A clear cover is switched off, so it does not catch clicks meant for the UI beneath.
		img.enabled = alpha > 0f;
	}

	Image GetImage () {

		// Found on first use, since a fade can be asked for before this object's Awake has run.
		if (image == null)
		{
			image = GetComponent<Image>();
			if (image == null)
				image = gameObject.AddComponent<Image>();
		}
		return image;
	}
}
