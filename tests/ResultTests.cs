/*
 * Checks pausing and the result screen. PauseTests pauses mid-race through the button and by going
 * to the background, then uses the pause menu's option, resume, restart and garage. ResultTests
 * ends races on an empty tank and reads the time, distance, speed, bonus and score, the saved high
 * score and gold, the next map unlocking and the result's buttons. End sets the map, empties the
 * tank 0.1 s after loading and sets the distance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PauseTests : RacePlay
{
	const string UI = "UI Root/CameraForUI/";

	[Fact]
	public void PauseFreezesRaceAndItsMenuWorks()
	{
		Race();
		Do("touch Throttle", "wait 0.5", "click Pause");
		float d = Car.movedDistance;
		Do("wait 1");
		Assert.Equal(d, Car.movedDistance);
		Assert.True(Manager.gamePause);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("[sound] pause Sounds/bgm/bgm_play1", Printed);
		Assert.Contains("[phone] AD show", Printed);
		Do("click option");
		Assert.Null(Find(UI + "PausePanel"));
		Assert.NotNull(Find(UI + "Option"));
		// foreground after resuming brings the background music back.
		Do("click Close", "click resume", "wait 0.1", "foreground");
		Assert.Null(Find(UI + "PausePanel"));
		Assert.False(Manager.gamePause);
		Assert.True(Car.movedDistance > d);
		Assert.True(Manager.BgAudio.isPlaying);
		Do("background");
		Assert.NotNull(Find(UI + "PausePanel"));
		Do("click restart", "wait 0.1");
		// Restart reloads Game, seen as a second [scene] Game line, with timeScale back at 1.
		Assert.Equal(2, Printed.Count(l => l == "[scene] Game"));
		Assert.Equal(1f, Time.timeScale);
		Do("click Pause", "click garage", "wait 0.1");
		Assert.Equal("Garage", EngineHost.SceneName);
		Assert.Equal(1f, Time.timeScale);
	}
}

public class ResultTests : RacePlay
{
	const string R = "UI Root/CameraForUI/Result/";

	// A race on the map that ends on an empty tank right after the start, the car standing at distance d.
	void End(int map, float d)
	{
		Manager.mapType = map;
		Scene("Game");
		Do("wait 0.1");
		M.playerController.CurrentFuel = 0;
		Car.movedDistance = d;
		Do("wait 4.5");
		Assert.NotNull(Find("UI Root/CameraForUI/Result"));
	}

	[Fact]
	public void ResultShowsTheRunSavesHighScoreAndCountsGold()
	{
		Race();
		PlayerController pc = M.playerController;
		Do("touch Throttle", "wait 3");
		pc.CurrentFuel = 0;
		pc.gameScore = 1500;
		Do("wait 1.6");
		// 4.56 s shows as 00:00:04 and 71.96 m as 71, both cut down. 15.78 m/s is 56.8 km/h, shown
		// as 56.
		Assert.Equal("00:00:04", Text(R + "time"));
		Assert.Equal("71", Text(R + "distance"));
		Assert.Equal("56 km/h", Text(R + "speed"));
		Assert.Equal("1,500", Text(R + "bonus"));
		// 71.96 m in 4.56 s, 71.96 * 15.78^2 / 10^4 + 2 * 1500
		Assert.Equal("3001", Text(R + "score"));
		Assert.Equal(3001, PlayerPrefs.GetInt("highScore_0"));
		Assert.Contains("[phone] highScore_0 3001", Printed);
		Assert.DoesNotContain(Printed, l => l.StartsWith("[phone] achieve"));
		Do("wait 0.5");
		Assert.NotNull(Find(R + "high"));
		Do("wait 1");
		// 3001 * 0.06 = 180.06, cut to 180; it is added to the total a second later.
		Assert.Equal("180", Text(R + "gold"));
		Assert.Equal("0", Text(R + "totalgold"));
		Do("wait 1");
		Assert.Equal(180, Manager.GoldCount);
		Assert.Equal(180, PlayerPrefs.GetInt("GoldCount"));
		Assert.Equal("180", Text(R + "totalgold"));
		Do("background");
		Assert.Null(Find("UI Root/CameraForUI/PausePanel"));
	}

	[Fact]
	public void NextMapOpensOncePastItsDistanceAndOnlyABetterScoreCounts()
	{
		End(1, 5000);
		Assert.DoesNotContain(Printed, l => l.StartsWith("[phone] achieve"));
		// At exactly 5000 m nothing unlocks. 5001 m unlocks the next map, and mapPurchase goes
		// from 1 to 5 as map 2's bit 4 is added.
		Assert.Equal(1, Manager.mapPurchase);
		End(1, 5001);
		Assert.Contains("[phone] achieve 1", Printed);
		Assert.Equal(5, Manager.mapPurchase);
		Assert.Equal(5, PlayerPrefs.GetInt("mapPurchase"));
		int high = PlayerPrefs.GetInt("highScore_1");
		Printed.Clear();
		// A third run with the same score is not better, so no high score or achievement is sent
		// and the stored score keeps its value.
		End(1, 5001);
		Assert.DoesNotContain(Printed, l => l.StartsWith("[phone] achieve") || l.StartsWith("[phone] highScore"));
		Assert.Null(Find(R + "high"));
		Assert.Equal(high, PlayerPrefs.GetInt("highScore_1"));
	}

	[Fact]
	public void GoldIsKeptWhenLeavingAtOnce()
	{
		End(0, 1000);
		// Gold is 6% of the score, cut to a whole number, and it is saved even when leaving before
		// the count finishes.
		int gold = (int)(int.Parse(Text(R + "score")) * 0.06f);
		Assert.True(gold > 0);
		Do("click Garage", "wait 0.1");
		Assert.Equal(gold, Manager.GoldCount);
		Assert.Equal(gold, PlayerPrefs.GetInt("GoldCount"));
	}

	/// <summary>
	/// The Play button restarts the race by loading Game.
	/// </summary>
	[Theory]
	[InlineData("Garage", "Garage")]
	[InlineData("Map", "Map")]
	[InlineData("Play", "Game")]
	public void ResultButtonsLoadTheirScene(string button, string scene)
	{
		End(0, 100);
		Printed.Clear();
		Do("click " + button, "wait 0.1");
		Assert.Contains("[scene] " + scene, Printed);
	}
}
