/*
 * Tests the splash screen: the logo drops to y 220 within 2 s, and Garage loads after 3 s either
 * on its own or on a tap. DeletePrefs resets gold and cars to their starting values.
 */
using UnityEngine;
using Xunit;

public class SplashTests : Play
{
	[Fact]
	public void LogoDropsInAndGarageLoadsAfterThreeSeconds()
	{
		Do("wait 2");
		Assert.Equal(220f, Find("Logo").transform.localPosition.y, 1);
		Assert.Equal("Splash", EngineHost.SceneName);
		Do("wait 1.1");
		Assert.Equal("Garage", EngineHost.SceneName);
	}

	[Fact]
	public void TapLoadsGarageOnceAndDeletePrefsResetsProgress()
	{
		PlayerPrefs.SetInt("GoldCount", 500);
		PlayerPrefs.SetInt("carPurchase", 7);
		Manager.LoadPrefs();
		Do("click DeletePrefs");
		Assert.Equal(0, Manager.GoldCount);
		Assert.Equal(1, Manager.carPurchase);
		Do("click Splash", "wait 3.5");
		Assert.Equal("Garage", EngineHost.SceneName);
		Assert.Single(Printed.FindAll(l => l == "[scene] Garage"));
	}
}
