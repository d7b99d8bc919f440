/*
 * Covers the garage menus: the in-app gold shop, the control-type option in the garage and in the
 * paused race, and the Next button leading through the map screen into a race.
 * PhoneApp.PhoneActivity.AnswerPaid decides whether a billing request comes back paid.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	static GameObject UI(string p) { return Find("UI Root/CameraForUI/" + p); }

	[Fact]
	public void GoldPackUnpaidKeepsGoldPaidAddsIt()
	{
		Scene("Garage");
		// Unity saves an unset string field as ""
		One<ShopScene>().loading.NextScene = "";
		// Yes on the not-enough-gold popup closes Upgrade and opens the gold shop, whose packs 2
		// and 3 are bought below.
		Do("click UpgradeBtn", "click Damage/up", "wait 0.5", "click Yes");
		Assert.Null(UI("Upgrade"));
		Do("click 2/Buy");
		Assert.Contains("[phone] BILLING gold_pack_2", Printed);
		Assert.NotNull(UI("Loading"));
		Do("wait 0.1");
		Assert.Null(UI("Loading"));
		Assert.Equal(0, Manager.GoldCount);
		Assert.Equal("Garage", EngineHost.SceneName);
		PhoneApp.PhoneActivity.AnswerPaid = true;
		Do("click 3/Buy", "wait 0.6");
		Assert.Null(UI("Loading"));
		Assert.Equal(40000, PlayerPrefs.GetInt("GoldCount"));
		Assert.Equal("40,000", Text("UI Root/CameraForUI/Gold"));
	}

	[Fact]
	public void ControlTypeIsSavedAndRaceShowsItsControls()
	{
		Scene("Garage");
		Do("click OptionBtn", "click Tilt", "click Close");
		Assert.Equal(1, PlayerPrefs.GetInt("controlType"));
		// Resetting the field and then calling LoadPrefs shows that the saved value 1 is what the
		// race uses: tilt, with no buttons or wheel on screen.
		Manager.controlType = 0;
		Manager.LoadPrefs();
		Scene("Game");
		Assert.Null(UI("Control/Left"));
		Assert.Null(UI("Control/Right"));
		Assert.Null(UI("Control/Wheel"));
		Do("click Pause", "click option", "click Wheel");
		Assert.NotNull(UI("Control/Wheel"));
		Assert.Null(UI("Control/Left"));
		// The Mark child shows which control option is selected.
		Assert.NotNull(UI("Option/Child/Wheel/Mark"));
		Assert.Null(UI("Option/Child/Tilt/Mark"));
		Do("click Buttons", "click Close");
		Assert.NotNull(UI("Control/Left"));
		Assert.NotNull(UI("Control/Right"));
		Assert.Null(UI("Control/Wheel"));
		Assert.NotNull(UI("PausePanel"));
		// Choosing Buttons in the paused race is saved as well, as 0.
		Assert.Equal(0, PlayerPrefs.GetInt("controlType"));
	}

	[Fact]
	public void NextSavesCarAndOnlyOpenMapStarts()
	{
		Manager.carPurchase = 3;
		Manager.mapPurchase = 5;
		Scene("Garage");
		Do("click Right", "click NextBtn", "wait 0.1");
		Assert.Equal(2, PlayerPrefs.GetInt("carType"));
		Assert.Equal("Map", EngineHost.SceneName);
		Assert.NotNull(UI("Map1/Lock"));
		Assert.Null(UI("Map2/Lock"));
		Do("click Map1", "wait 0.1");
		Assert.Equal("Map", EngineHost.SceneName);
		Do("click Map2", "click Map0", "wait 0.1");
		Assert.Equal(2, Manager.mapType);
		Assert.Equal("Game", EngineHost.SceneName);
	}
}
