/*
 * Checks that ScreenFader's image alpha fades in real time while timeScale is 0, and that a later
 * FadeIn or FadeOut call takes over the running fade instead of finishing it first.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ScreenFaderTests
{
	[Fact]
	public void FadesInAndOutOnRealTimeWhilePausedAndANewCallReplacesTheRunningFade()
	{
		Host.Reset();
		ScreenFader fader = null;
		Host.Build(() => fader = new GameObject("Fader").AddComponent<ScreenFader>());
		Image image = fader.GetComponent<Image>();
		Assert.Equal(0f, image.color.a);

		Time.timeScale = 0f;
		fader.FadeIn(1f);
		Host.Run(0.5f);
		Assert.InRange(image.color.a, 0.3f, 0.7f);
		fader.FadeOut(0.5f);
		Host.Run(0.6f);
		Assert.Equal(0f, image.color.a);
		fader.FadeIn(0.5f);
		Host.Run(0.6f);
		Assert.Equal(1f, image.color.a);
	}
}
