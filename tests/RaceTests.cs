/*
 * RacePlay gives race tests shortcuts to the player car, its forward speed and the AI pool. It
 * also provides Race, which sets the control type, loads Game and waits 3 s for the countdown. The
 * tests check the start: map tiles, the chosen car with upgraded stats, and the red, yellow and
 * green lights. They also cover throttle, brake and reverse, the three steering modes, the speed
 * limit, the fuel cut-off, tile recycling, traffic spawning and the 30-car cap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class RacePlay : Play
{
	protected static CarMain M => Manager.carMain;
	protected static CarControl Car => M.m_Car;
	/// <summary>
	/// Signed speed along the car's heading in m/s, negative when reversing.
	/// </summary>
	protected static float Fwd => Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward);
	protected static bool On(string n) => Find(n) != null;
	/// <summary>
	/// With all set to true, inactive pool cars are returned too.
	/// </summary>
	protected static AIDriverController[] Ai(bool all = false) => Find("AiCars").GetComponentsInChildren<AIDriverController>(all);
	protected void Race(int control = 0) { Manager.controlType = control; Scene("Game"); Do("wait 3"); }
}

public class RaceTests : RacePlay
{
	[Fact]
	public void StartsWithMapCarTrafficAndCountdown()
	{
		Manager.mapType = 1;
		Manager.carType = 2;
		PlayerPrefs.SetInt("Car2Speed", 10);
		PlayerPrefs.SetInt("Car2Power", 5);
		Scene("Game");
		Do("touch Throttle", "wait 0.1");
		var tiles = One<TileMagager>().transform.Cast<Transform>().Where(t => t.gameObject.activeSelf);
		Assert.Equal(3, tiles.Count());
		Assert.All(tiles, t => Assert.StartsWith("sea_", t.name));
		Assert.Equal("PlayerCar2(Clone)", Car.name);
		// Each Speed level multiplies the base 200 by 1.01, and each Power level multiplies the
		// base 9 the same way.
		Assert.Equal(200 * Mathf.Pow(1.01f, 10), Car.maxSpeed, 3);
		Assert.Equal(9 * Mathf.Pow(1.01f, 5), Car.motorPerformancePeak, 3);
		Assert.True(On("Red") && !On("Yellow"));
		Do("wait 1");
		Assert.True(On("Yellow") && !On("Green"));
		Do("wait 1");
		// Green shows a second before the race counts as started.
		Assert.True(On("Green") && !M.IsRaceStarted && !On("HP"));
		Assert.Equal(5, Ai().Length);
		Assert.Equal(-72, Car.transform.position.z, 2);
		Do("wait 1");
		Assert.True(M.IsRaceStarted && On("HP") && !On("Red") && !On("Yellow") && !On("Green"));
		Assert.True(Fwd > 0);
	}

	[Fact]
	public void ThrottleBrakeAndReverseOnlyAfterStopAndRelease()
	{
		Race();
		Do("touch Throttle", "wait 2");
		Assert.Equal(1, Car.gearInput);
		Assert.True(Fwd > 5);
		Do("release Throttle", "touch Brake", "wait 3");
		Assert.Equal(0, Fwd, 2);
		// Reverse engages only when the brake is released at a standstill and then pressed again.
		Do("release Brake", "wait 0.1", "touch Brake", "wait 1");
		Assert.Equal(-1, Car.gearInput);
		Assert.True(Fwd < -1);
		Do("release Brake", "touch Throttle", "wait 0.1");
		// In reverse, the throttle acts as the brake.
		Assert.Equal(-1, Car.gearInput);
		Assert.Equal(1, Car.brakeInput);
	}

	/// <summary>
	/// Each row gives the control type (0 buttons, 1 tilt, 2 wheel), the input lines split on '|',
	/// and the steer value expected to one decimal.
	/// </summary>
	[Theory]
	[InlineData(0, "touch Left", -0.5f)]
	[InlineData(0, "touch Right|wait 0.3|release Right|touch Left", -1f)]
	[InlineData(1, "tilt -0.5", -0.3f)]
	[InlineData(2, "touch Wheel 0 100|wait 0.02|touch Wheel -60 80", -0.4f)]
	public void Steers(int type, string input, float steer)
	{
		Race(type);
		Do("touch Throttle", "wait 1");
		Do(input.Split('|'));
		Do("wait 0.5");
		Assert.Equal(steer, Car.steerInput, 1);
		Assert.True(Car.transform.forward.x < -0.02f);
	}

	[Fact]
	public void HoldsSpeedNearMaxAndBrakesAboveMaxPlusTen()
	{
		Race();
		Do("touch Throttle", "wait 9");
		// Nine seconds at full throttle comes close to the 180 km/h max.
		Assert.InRange(M.CarSpeedKm, 176, 180);
		// max 180 km/h: at 185 the motor is cut, above 190 the car brakes
		Car.rigidbody.velocity = Car.transform.forward * 185 / 3.6f;
		Do("wait 0.02");
		Assert.True(Car.motorInput == 0 && Car.brakeInput == 0);
		// steering and the brake still answer at top speed
		Do("touch Left", "touch Brake", "wait 0.02");
		Car.rigidbody.velocity = Car.transform.forward * 185 / 3.6f;
		Do("wait 0.02");
		Assert.True(Car.steerInput < 0 && Car.motorInput == 0 && Car.brakeInput == 1);
		Do("release Left", "release Brake");
		Car.rigidbody.velocity = Car.transform.forward * 195 / 3.6f;
		Do("wait 0.02");
		Assert.True(Car.motorInput == 0 && Car.brakeInput == 1);
	}

	[Fact]
	public void EmptyTankCutsMotor()
	{
		Race();
		Do("touch Throttle", "wait 2");
		M.playerController.CurrentFuel = 0;
		Do("wait 0.5");
		Assert.Equal(0, Car.motorInput);
		Assert.Contains("[sound] stop Sounds/engine", Printed);
	}

	[Fact]
	public void RecyclesOldTileRenumberingWaypointsAndTargets()
	{
		Race();
		var path = One<SplinePathWaypoints>().path;
		var first = path[0];
		Do("touch Throttle");
		// Drives for up to 30 s until path[0] is destroyed, which turns the Unity bool check on
		// first false.
		for (int i = 0; first && i < 150; i++) Do("wait 0.2");
		var tiles = One<TileMagager>().transform;
		// The passed tile is deactivated, not destroyed, and it stays in the tile list.
		Assert.False(tiles.GetChild(0).gameObject.activeSelf);
		Assert.Equal(3, tiles.Cast<Transform>().Count(t => t.gameObject.activeSelf));
		for (int i = 0; i < path.Count; i++) Assert.Equal("Waypoint_" + i, path[i].name);
		Assert.NotEmpty(Ai());
		// each car still aims just ahead of itself, not a tile (375 m) further
		foreach (var a in Ai()) Assert.InRange((path[a.currentWaypoint].position - a.transform.position).z, 0, 60);
	}

	[Fact]
	public void SpawnsTrafficAheadSoonerAndFasterOverTime()
	{
		Race();
		Do("touch Throttle");
		var seen = new HashSet<AIDriverController>(Ai());
		var t = new List<float>();
		var off = new List<float>();
		for (int f = 0; f < 900; f++)
		{
			Do("wait 0.02");
			// Cars returned to the pool leave the set, so a reused car counts as a new spawn.
			seen.RemoveWhere(a => !a.gameObject.activeSelf);
			foreach (var a in Ai().Where(seen.Add))
			{
				t.Add(Time.time);
				off.Add(a.WaypointSpeedoffset);
				// 8 or more waypoints, 25 m apart, ahead
				Assert.True((a.transform.position - Car.transform.position).z > 100);
			}
		}
		Assert.True(t.Count > 4);
		// The gap between the last two spawns is at least 0.2 s shorter than between the first
		// two, and the speed offset has grown by more than 2.
		Assert.True(t[t.Count - 1] - t[t.Count - 2] < t[1] - t[0] - 0.2f);
		Assert.True(off.Last() > off[0] + 2);
	}

	[Fact]
	public void KeepsAtMostThirtyCarsActive()
	{
		Race();
		var path = One<SplinePathWaypoints>().path;
		int i = 20;
		// Activates pool cars on waypoint 20 onward until 30 are active, each placed on the
		// waypoint before the one it targets.
		foreach (var a in Ai(true).Where(a => !a.gameObject.activeSelf).Take(30 - Ai().Length))
		{
			a.transform.position = path[i - 1].position;
			a.currentWaypoint = i++;
			a.gameObject.SetActive(true);
		}
		Assert.Equal(30, Ai().Length);
		Do("touch Throttle", "wait 3.5");
		// No further car spawns while 30 are active.
		Assert.Equal(30, Ai().Length);
	}
}
