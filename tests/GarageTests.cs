/*
 * Exercises the garage: walking the six cars with the arrow buttons, the stat bars, buying a car
 * with gold and upgrading a stat. Bars reads two fill values per stat, MG then FG, for Damage,
 * Power, Speed and Fuel, so index 1 is Damage FG and index 7 is Fuel FG. Shown checks that exactly
 * the given Cars/CarN object exists.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GarageTests : Play
{
	static GameObject UI(string p) { return Find("UI Root/CameraForUI/" + p); }
	static string T(string p) { return Text("UI Root/CameraForUI/" + p); }
	static float[] Bars()
	{
		var r = new List<float>();
		foreach (string s in new[] { "Damage", "Power", "Speed", "Fuel" })
			foreach (string g in new[] { "MG", "FG" }) r.Add(UI("CarStatus/Child/" + s + "/HP/" + g).GetComponent<UISprite>().fillAmount);
		return r.ToArray();
	}
	/// <summary>
	/// Compares pair by pair over want's length with a 0.002 tolerance; any extra values in got are
	/// ignored.
	/// </summary>
	static void Near(float[] want, float[] got) { for (int i = 0; i < want.Length; i++) Assert.Equal(want[i], got[i], .002f); }
	static void Shown(int car) { for (int i = 1; i <= 6; i++) Assert.Equal(i == car, Find("Cars/Car" + i) != null); }

	[Fact]
	public void ArrowsWalkTheSixCarsAndBarsFill()
	{
		Scene("Garage");
		// The wait gives the bars time to reach their values before Bars reads them.
		Do("wait 1.8");
		Shown(1);
		Assert.Null(UI("Left"));
		// car 1, level 0: MG at level 20 and FG now, each over car 6 at level 20
		Near(new[] { .5f, .277f, .525f, .234f, .495f, .331f, .667f, .369f }, Bars());
		for (int c = 2; c <= 6; c++)
		{
			Do("click Right");
			Shown(c);
			Assert.NotNull(UI("Left"));
		}
		Assert.Null(UI("Right"));
		Do("wait 1.8");
		// This is car 6 at level 0. Each MG bar is car 6's level-20 value over itself, so it reads
		// 1, while the FG bars show level 0.
		Near(new[] { 1f, .554f, 1f, .623f, 1f, .745f, 1f, .554f }, Bars());
		for (int c = 5; c >= 1; c--)
		{
			Do("click Left");
			Shown(c);
			Assert.NotNull(UI("Right"));
		}
		Assert.Null(UI("Left"));
		// Re-entering the garage with carType 6 shows the last car directly, with only the Left
		// arrow.
		Manager.carType = 6;
		Scene("Garage");
		Shown(6);
		Assert.Null(UI("Right"));
		Assert.NotNull(UI("Left"));
	}

	[Fact]
	public void BuyWithGoldElseOnePopupWhoseYesOpensInApp()
	{
		Manager.GoldCount = 1500;
		Scene("Garage");
		Do("click Right");
		// 1500 gold is exactly car 2's price, so buying leaves 0.
		Assert.Equal("1,500", T("Lock/price/text"));
		Assert.Null(UI("NextBtn"));
		Do("click BuyBtn", "wait 0.6");
		Assert.Equal(0, PlayerPrefs.GetInt("GoldCount"));
		// carPurchase holds one bit per car, car n at 1 << (n - 1): 1 for car 1 plus 2 for car 2
		// gives 3.
		Assert.Equal(3, PlayerPrefs.GetInt("carPurchase"));
		Assert.Equal(3, Manager.carPurchase);
		Assert.Null(UI("Lock"));
		Assert.NotNull(UI("NextBtn"));
		// Without enough gold the first BuyBtn opens a popup, and the second click adds no further
		// popup.
		Do("click Right", "click BuyBtn", "wait 0.5", "click BuyBtn", "wait 0.5");
		Assert.Single(Object.FindObjectsOfType<UIPopup>());
		Assert.Equal(3, Manager.carPurchase);
		Do("click Yes", "wait 0.1");
		Assert.Null(Find("InAppPopUp"));
		Assert.NotNull(UI("InApp"));
	}

	[Fact]
	public void UpgradeTakesPriceRaisesLevelUpToMax()
	{
		Manager.GoldCount = 100;
		Manager.carType = 6;
		// 32 is car 6's bit alone, so car 6 counts as owned.
		Manager.carPurchase = 32;
		PlayerPrefs.SetInt("Car6Fuel", 19);
		Scene("Garage");
		Do("click UpgradeBtn");
		Assert.Equal("100", T("Upgrade/Child/Damage/up/text"));
		// Fuel is at 19, one under the max of 20 that the later checks reach, so one more level
		// costs 1423.
		Assert.Equal("1423", T("Upgrade/Child/Fuel/up/text"));
		Do("click Damage/up");
		Assert.Equal(0, PlayerPrefs.GetInt("GoldCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("Car6Damage"));
		Assert.Equal("115", T("Upgrade/Child/Damage/up/text"));
		Do("click Fuel/up", "wait 0.5");
		Assert.NotNull(Find("InAppPopUp"));
		Do("click No");
		Manager.GoldCount = 1423;
		Do("click Fuel/up", "wait 1.8");
		Assert.Equal(20, PlayerPrefs.GetInt("Car6Fuel"));
		Assert.Null(UI("Upgrade/Child/Fuel/up"));
		Assert.NotNull(UI("Upgrade/Child/Fuel/Max"));
		Assert.Equal(1f, Bars()[7], .002f);
		Assert.Equal(.570f, Bars()[1], .002f);
	}
}
