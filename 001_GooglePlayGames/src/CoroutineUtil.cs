/*
 * Waits a span of unscaled real time, so it still ends while Time.timeScale is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class CoroutineUtil {
	public static IEnumerator WaitForRealSeconds(float time) {
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + time) {
					yield return null;
			}
	}
}
