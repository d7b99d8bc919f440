/*
 * Checks the visual and UI dressing of the game. It covers the car's shadow mesh and its fade with
 * height, the combined snow tile meshes, and AI car textures taken from each ChangeTexture's list.
 * It also covers the FPS label, sparks, notices and explosion sprites that remove themselves, the
 * upgrade panel's scale-in, and the purchase popup's three buttons. Each test loads its scene
 * directly through Scene and moves time forward with wait lines.
 */
using UnityEngine;
using Xunit;

public class EffectTests : Play
{
	const string UI = "UI Root/CameraForUI/";

	[Fact]
	public void ShadowTilesTexturesAndFpsDressTheRace()
	{
		Scene("Game");
		Do("wait 0.5");
		Transform car = Manager.carMain.m_Car.transform;
		Mesh m = car.Find("shadow").GetComponent<MeshFilter>().sharedMesh;
		// corner (-1, 0.5, 2.25) * 1.1 cast 0.65 down to the road, then pushed 2 outward
		Assert.True((m.vertices[0] - new Vector3(-1.896f, 0.298f, 4.266f)).magnitude < 0.01f, m.vertices[0].ToString());
		Assert.Equal(4, m.colors.Length);
		// Alpha 0.92 is the shadow at road height; once the car is lifted 30 m, the last assertion
		// expects the alpha to have faded to 0.
		Assert.All(m.colors, c => Assert.Equal(0.92f, c.a, 2));
		foreach (Transform t in Find("TileMagager").transform)
			if (t.gameObject.activeSelf)
			{
				Assert.Null(t.Find("Road"));
				Transform c = t.Find("Combined mesh");
				Assert.Equal("Snow", c.GetComponent<MeshRenderer>().sharedMaterial.name);
				// The combined mesh has exactly four vertices spanning z from -200 to 200, so each
				// active tile is one merged quad with no separate Road child.
				Assert.Equal(new[] { -200f, 200f, 200f, -200f }, System.Array.ConvertAll(c.GetComponent<MeshFilter>().sharedMesh.vertices, v => v.z));
			}
		ChangeTexture[] cts = Find("AiCars").GetComponentsInChildren<ChangeTexture>();
		Assert.NotEmpty(cts);
		foreach (ChangeTexture ct in cts)
		{
			Material[] ms = ct.GetComponent<MeshRenderer>().sharedMaterials;
			Assert.Contains(ms[0].mainTexture, ct.textures);
			Assert.Null(ms[1].mainTexture);
		}
		// Turning the object off and on makes ChangeTexture pick again, now over material slots 0
		// and 1, which must then share one texture.
		cts[0].arrays = new[] { 0, 1 };
		cts[0].gameObject.SetActive(false);
		cts[0].gameObject.SetActive(true);
		Material[] two = cts[0].GetComponent<MeshRenderer>().sharedMaterials;
		Assert.NotNull(two[1].mainTexture);
		Assert.Same(two[0].mainTexture, two[1].mainTexture);
		Assert.Equal("50.00", Text(UI + "FPS"));
		Assert.Equal(Color.green, Find(UI + "FPS").GetComponent<UILabel>().color);
		car.position += Vector3.up * 30;
		Do("wait 0.1");
		Assert.All(m.colors, c => Assert.Equal(0f, c.a));
	}

	[Fact]
	public void SparksNoticesAndExplosionsGoAway()
	{
		Scene("Game");
		Do("wait 0.1");
		GameObject spark = Manager.carMain.m_Car.transform.Find("carSparks(Clone)").gameObject, note = Manager.carMain.outoffuel;
		spark.SetActive(true);
		note.SetActive(true);
		GameObject gone = (GameObject)Object.Instantiate(Assets.Sparks), timed = new GameObject("timed");
		gone.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = false;
		timed.AddComponent<DelayDestroy>();
		GameObject ex = (GameObject)Object.Instantiate(Assets.Explosion), loop = (GameObject)Object.Instantiate(Assets.Explosion);
		loop.GetComponent<SpriteAni>().loop = true;
		// At 0.3 s the one-shot explosion shows sprite explosion2. By 0.5 s it is destroyed, while
		// the looping copy has wrapped back to explosion0.
		Do("wait 0.3");
		Assert.Equal("explosion2", ex.GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(spark.activeSelf);
		Do("wait 0.2");
		Assert.False(ex);
		Assert.Equal("explosion0", loop.GetComponent<SpriteRenderer>().sprite.name);
		Do("wait 0.6");
		// The car's own sparks are only deactivated, so the object survives; the copy with
		// OnlyDeactivate turned off is destroyed.
		Assert.False(spark.activeSelf);
		Assert.True(spark);
		Assert.False(gone);
		// The out-of-fuel notice and the DelayDestroy object last past 1.1 s and are gone by 2.1
		// s: the notice hidden, the other destroyed.
		Assert.True(note.activeSelf && timed);
		Do("wait 1");
		Assert.False(note.activeSelf);
		Assert.True(note);
		Assert.False(timed);
	}

	[Fact]
	public void PanelPopsInAndPopupClosesOnNoCloseAndYes()
	{
		Scene("Garage");
		Do("click UpgradeBtn");
		Transform up = Find(UI + "Upgrade").transform;
		// The panel opens at 0.6 scale and reaches full size within 0.4 s.
		Assert.Equal(0.6f, up.localScale.y, 3);
		Do("wait 0.1");
		Assert.InRange(up.localScale.y, 0.8f, 0.99f);
		Do("wait 0.3");
		Assert.Equal(1f, up.localScale.y, 3);
		Do("click Damage/up", "wait 0.5");
		UIPopup p = One<UIPopup>();
		// With objectdestoy off, No only hides the popup. Close and Yes below destroy it, and Yes
		// also opens InApp.
		p.objectdestoy = false;
		Do("click No", "wait 0.02");
		Assert.True(p && !p.gameObject.activeSelf);
		Do("click Damage/up", "wait 0.5");
		p = One<UIPopup>();
		Assert.NotNull(p);
		Do("click Close", "wait 0.02");
		Assert.False(p);
		Do("click Damage/up", "wait 0.5");
		p = One<UIPopup>();
		Assert.NotNull(p);
		Do("click Yes", "wait 0.02");
		Assert.False(p);
		Assert.NotNull(Find(UI + "InApp"));
	}
}
