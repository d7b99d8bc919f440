/*
 * Drives the player car into crashes, onto its roof and off the road, then checks the health bar,
 * sparks, fire, explosion and race end that follow. Every test begins with Race, which loads Game
 * and waits out the countdown.
 */
using UnityEngine;
using Xunit;

public class DamageTests : RacePlay
{
	[Fact]
	public void CrashesHurtSparkBurnAndExplode()
	{
		Race();
		Do("touch Throttle", "wait 6");
		var hp = One<HealthBar>();
		var fire = Car.transform.Find("Fire").gameObject;
		// Each pass parks the first AI car 6 m ahead with the same heading, so the throttled car
		// rams it. Nine hits is the cap, and the loop ends early once the explosion deactivates
		// the car.
		for (int i = 0; i < 9 && Car.gameObject.activeSelf; i++)
		{
			var a = Ai()[0];
			a.transform.position = Car.transform.position + Car.transform.forward * 6;
			a.transform.rotation = Car.transform.rotation;
			float before = hp.fillAmount;
			Do("wait 0.4");
			if (!Car.gameObject.activeSelf) break;
			Assert.True(hp.fillAmount < before);
			Assert.NotEmpty(Car.GetComponentsInChildren<CFX_AutoDestructShuriken>());
			Assert.Equal(hp.fillAmount < 0.6f, fire.activeSelf);
		}
		Assert.True(fire.activeSelf && On("Explosion") && !On("HP") && !On("Control"));
		Assert.Contains("[sound] effect Sounds/bomb", Printed);
		Do("wait 2.5");
		Assert.True(On("Result") && M.IsRaceFinished);
	}

	[Fact]
	public void ExplodesAfterTwoSecondsOnRoofWhenSlow()
	{
		Race();
		// A 79° roll does not yet count as being on the roof, so the 2 s count only starts at
		// 180°.
		Car.transform.rotation = Quaternion.Euler(0, 0, 79);
		Do("wait 2.1");
		Assert.False(On("Explosion"));
		Car.transform.rotation = Quaternion.Euler(0, 0, 180);
		Do("wait 1.9");
		Assert.False(On("Explosion"));
		Do("wait 0.2");
		Assert.True(On("Explosion"));
	}

	[Fact]
	public void ExplodesAfterHalfSecondOffRoad()
	{
		Race();
		// past the edge of the 400 m wide tile
		Car.transform.position += Vector3.right * 250;
		Do("wait 0.4");
		Assert.False(On("Explosion"));
		Do("wait 0.2");
		Assert.True(On("Explosion"));
	}
}
