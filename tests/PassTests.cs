/*
 * Tests the near-miss score. When an AI car ends up beside the player car, the player gets a bonus
 * that doubles for each whole metre closer, a floating +N label on that side, a coin sound and
 * some fuel. Put takes a parked car from the inactive pool. WallTests shows that a collider with
 * no rigidbody scores nothing, and DashTests covers the dashboard needles, lamps, distance mark
 * and fuel warning.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PassTests : RacePlay
{
	const string UI = "UI Root/CameraForUI/";

	// A pool car parked beside the player car, dx to its right, moving forward at v m/s.
	internal static void Put(float dx, float v = 0)
	{
		Transform me = Car.transform;
		// First throws if no inactive pool car is left. With ai.enabled false, the driver script
		// gets no updates and leaves the car as placed here.
		AIDriverController ai = Ai(true).First(a => !a.gameObject.activeSelf);
		ai.gameObject.SetActive(true);
		ai.enabled = false;
		ai.transform.position = me.position + new Vector3(dx, 0, 0);
		ai.rigidbody.velocity = me.forward * v;
	}

	/// <summary>
	/// Null once the label has faded and been destroyed, as the check at 0.8 s expects.
	/// </summary>
	static UILabel Plus() { return One<PlusScore>()?.GetComponent<UILabel>(); }

	[Fact]
	public void CloseOvertakeScoresShowsLabelAndRefuels()
	{
		Race();
		PlayerController pc = M.playerController;
		Do("touch Throttle", "wait 1");
		pc.CurrentFuel = 50;
		// 3.5 to the left: its side 2.5 from our middle, 2^(int)(8 - 2.5) = 32
		Put(-3.5f);
		Do("wait 0.02");
		Assert.Equal("+32", Plus().text);
		Assert.True(Plus().transform.position.x < 0);
		// One pass refuelled by about 3 from 50.
		Assert.InRange(pc.CurrentFuel, 53f, 53.2f);
		Assert.Contains("[sound] effect Sounds/coin", Printed);
		float y = Plus().transform.position.y;
		Do("wait 0.5");
		Assert.Equal("32", Text(UI + "Info/upInfo/score"));
		Assert.InRange(Plus().color.a, 0.01f, 0.99f);
		Assert.True(Plus().transform.position.y > y);
		Do("wait 0.3");
		Assert.Null(Plus());
		// 2.2 to the left: 1.2 away, 2^6; the left side scores again once clear
		Put(-2.2f);
		Do("wait 0.02");
		Assert.Equal("+64", Plus().text);
		// One below the tank limit, the next refuel stops at UserMaxFuel rather than going past
		// it.
		pc.CurrentFuel = pc.UserMaxFuel - 1;
		Put(3.5f);
		Do("wait 0.02");
		Assert.Contains(Object.FindObjectsOfType<PlusScore>(), p => p.GetComponent<UILabel>().text == "+32" && p.transform.position.x > 0);
		Assert.InRange(pc.CurrentFuel, pc.UserMaxFuel - 0.2f, pc.UserMaxFuel);
		Do("wait 0.6");
		// 32 + 64 + 32 = 128.
		Assert.Equal("128", Text(UI + "Info/upInfo/score"));
	}

	[Fact]
	public void NoScoreWhenSlowerOrNearlyStopped()
	{
		Race();
		PlayerController pc = M.playerController;
		Do("touch Throttle", "wait 1");
		Put(-3.5f, 20);
		// The car at 20 m/s pulls away while the player brakes, then the car on the right is met
		// at walking pace.
		Do("wait 0.1", "release Throttle", "touch Brake", "wait 1", "release Brake");
		// 1 m/s, 4 km/h: under the 5 km/h the side check needs
		Car.rigidbody.velocity = Car.transform.forward;
		Do("wait 0.04");
		Put(3.5f);
		Do("wait 0.04");
		// Neither the faster car nor the one met at 4 km/h adds to the score.
		Assert.Equal(0, pc.gameScore);
	}
}

public class WallTests : RacePlay
{
	[Fact]
	public void WallAlongsideScoresNothingAndTheOtherSideStillScores()
	{
		Race();
		Do("touch Throttle", "wait 1");
		// a static object with no rigidbody along the left
		GameObject wall = new GameObject("wall");
		wall.AddComponent<BoxCollider>();
		wall.layer = Assets.CarLayer;
		wall.transform.position = Car.transform.position + new Vector3(-3.5f, 0, 0);
		wall.transform.localScale = new Vector3(1, 4, 40);
		PassTests.Put(3.5f);
		Do("wait 0.02");
		// Only the AI car on the right, 3.5 m out, scores its 32; the wall on the left adds
		// nothing, even though it is on the car layer.
		Assert.Equal(32, M.playerController.gameScore);
	}
}

public class DashTests : RacePlay
{
	const string D = "UI Root/CameraForUI/Info/DashBoard/";

	static float Z(string n) { return Find(D + n).transform.eulerAngles.z; }
	/// <summary>
	/// Hides RacePlay.On with a lookup under the dashboard path.
	/// </summary>
	new static bool On(string n) { return Find(D + n) != null; }

	[Fact]
	public void DashboardFollowsTheCar()
	{
		Scene("Game");
		UI2DSprite gauge = Find(D + "fuel").GetComponent<UI2DSprite>();
		Do("wait 2");
		M.playerController.CurrentFuel = 100;
		// idle 800 rpm: 0.016 a frame; the rpm needle at -52.6 - 800 * 0.045
		Do("wait 1");
		// 50 frames of 0.016 take 0.8 from 100, and the gauge shows 99.2 over a tank of 100 as
		// 0.992.
		Assert.Equal(0.992f, gauge.fillAmount, 4);
		// -52.6 - 800 * 0.045 = -88.6, which eulerAngles reports as 271.4.
		Assert.Equal(271.4f, Z("rpm_needle"), 2);
		Assert.Equal("N", Text(D + "gear"));
		Do("touch Throttle", "wait 0.5");
		Assert.Equal(0.9823f, gauge.fillAmount, 4);
		Assert.Equal("1", Text(D + "gear"));
		Assert.Equal("14", Text(D + "km"));
		Assert.Equal(349.5f, Z("kmh_needle"), 2);
		Assert.Equal(163.67f, Z("rpm_needle"), 1);
		Assert.True(On("TCS") && !On("ABS") && !On("ESP"));
		Car.movedDistance = 1500;
		Do("wait 0.02");
		Assert.Equal("1,500m", Text("UI Root/CameraForUI/Info/upInfo/distance"));
		Assert.Equal(0f, Find("UI Root/CameraForUI/Info/upInfo/mark").transform.localPosition.x, 1);
		Car.movedDistance = 4000;
		Do("wait 0.02");
		Assert.Equal(149f, Find("UI Root/CameraForUI/Info/upInfo/mark").transform.localPosition.x);
		Do("wait 1", "release Throttle", "touch Brake", "wait 0.1");
		// TCS lights while accelerating, ABS while braking, ESP while steering under throttle.
		Assert.True(!On("TCS") && On("ABS") && !On("ESP"));
		Do("release Brake", "touch Throttle", "touch Left", "wait 0.4");
		Assert.True(!On("TCS") && !On("ABS") && On("ESP"));
	}

	[Fact]
	public void LowTankBlinksAndEmptyTankEndsRace()
	{
		Race();
		CarMain cm = M;
		GameObject icon = Find(D + "fuelIcon");
		Do("touch Throttle", "wait 1");
		// At 19 fuel the low-fuel icon blinks, switching every 0.5 s.
		cm.playerController.CurrentFuel = 19;
		Do("wait 0.04");
		Assert.False(icon.activeSelf);
		Do("wait 0.5");
		Assert.True(icon.activeSelf);
		Do("wait 0.5");
		Assert.False(icon.activeSelf);
		// A nearly empty tank keeps the icon lit, shows outoffuel and ends the race within 1.6 s.
		cm.playerController.CurrentFuel = 0.01f;
		Do("wait 0.02");
		Assert.True(icon.activeSelf);
		Assert.NotNull(Find("UI Root/CameraForUI/Info/outoffuel"));
		Do("wait 1.6");
		Assert.True(cm.IsRaceFinished);
		Assert.NotNull(Find("UI Root/CameraForUI/Result"));
		Assert.Null(Find("UI Root/CameraForUI/HP"));
	}
}
