// Does the engine's part for running the game on the stand-ins: the prefab placeholders and the
// Resources assets (tiles, cars, effects, the popup, sounds) that the Unity project would hold.
using UnityEngine;
using static Scenes;

public static class Assets
{
	public const int CarLayer = 8;
	// The lanes (AIDriverController.laneOffset about the waypoints) put the player's start, x = 0, in lane 2.
	const float RoadX = 1.75f;
	public static GameObject[] PlayerCars, AiCars;
	public static GameObject Explosion, Fire, Sparks, PlusScore;

	// Run once at start-up inside EngineHost.Build.
	public static void Load()
	{
		foreach (string s in new[] { "bgm/bgm_robby", "bgm/bgm_play1", "bgm/bgm_play2", "bgm/bgm_play3", "bgm/bgm_play4", "bt_gamestart", "coin", "bomb", "engine" })
			Resources.Register("Sounds/" + s, new AudioClip { name = "Sounds/" + s });

		Mesh road = new Mesh { name = "road" };
		road.vertices = new[] { new Vector3(-8, 0, -200), new Vector3(-8, 0, 200), new Vector3(8, 0, 200), new Vector3(8, 0, -200) };
		road.triangles = new[] { 0, 1, 2, 2, 3, 0 };
		string[] kinds = { "base_line_none", "base_line_halfdown", "base_line_halfup", "base_line_down", "base_line_up", "base_rightcurve_none", "base_leftcurve_none", "right_corner_none", "left_corner_none" };
		string[] maps = { "Snow", "Sea", "City", "Hill" };
		for (int m = 0; m < 4; m++)
		{
			Material mat = new Material { name = maps[m] };
			for (int k = 0; k < (m < 2 ? 7 : 9); k++)
			{
				string name = maps[m].ToLower() + "_" + kinds[k];
				Resources.Register("Prefabs/" + maps[m] + "/" + name, Tile(name, road, mat));
			}
		}

		PlayerCars = new GameObject[6];
		for (int i = 0; i < 6; i++) PlayerCars[i] = Car("PlayerCar" + (i + 1), true);
		AiCars = new GameObject[7];
		for (int i = 0; i < 7; i++) AiCars[i] = Car("AiCar" + (i + 1), false);

		Explosion = Make("carExplosion", null, typeof(SpriteRenderer), typeof(SpriteAni));
		SpriteAni ani = Explosion.GetComponent<SpriteAni>();
		ani.frames = new Sprite[4];
		for (int i = 0; i < 4; i++) ani.frames[i] = new Sprite { name = "explosion" + i };
		Fire = Make("carFire", null);
		foreach (string n in new[] { "Fire", "Small flames", "InnerFlame" }) Make(n, Fire.transform, typeof(ParticleSystem));
		Sparks = Make("carSparks", null, typeof(CFX_AutoDestructShuriken));
		Sparks.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
		Sparks.GetComponent<ParticleSystem>().duration = 0.5f;
		PlusScore = Make("carPlusScore", null);
		Make("Label", PlusScore.transform, typeof(UILabel), typeof(PlusScore));
		foreach (GameObject go in new[] { Explosion, Fire, Sparks, PlusScore }) EngineHost.Prefab(go);

		GameObject popup = Make("YesNoPopUp", null, typeof(UIPopup), typeof(TweenWindow));
		UIPopup p = popup.GetComponent<UIPopup>();
		Transform c = Make("Child", popup.transform).transform;
		Label("Label", c, "");
		p.yesButton = Add<UIEventListener>("Yes", c);
		p.noButton = Add<UIEventListener>("No", c);
		p.closeButton = Add<UIEventListener>("Close", c);
		Resources.Register("Prefabs/YesNoPopUp", popup);
	}

	// A 400 x 400 tile centred on its position: the ground collider on the root (CombineChildren keeps
	// it), a road mesh to merge, and waypoints from the entry edge (z = -200) to the exit edge: ahead for
	// "base" tiles, on the left or right edge for "left" and "right" ones, as TileMagager places the next tile.
	static GameObject Tile(string name, Mesh road, Material mat)
	{
		GameObject t = Make(name, null, typeof(BoxCollider), typeof(CombineChildren));
		BoxCollider ground = t.GetComponent<BoxCollider>();
		ground.center = new Vector3(0, -0.5f, 0);
		ground.size = new Vector3(400, 1, 400);
		GameObject r = Make("Road", t.transform, typeof(MeshFilter), typeof(MeshRenderer));
		r.GetComponent<MeshFilter>().sharedMesh = road;
		r.GetComponent<MeshRenderer>().sharedMaterial = mat;
		Transform w = Make("Waypoints", t.transform).transform;
		string kind = name.Split('_')[1];
		float turn = kind == "left" ? -1 : kind == "right" ? 1 : 0, radius = 200 - turn * RoadX;
		for (int i = 0; i <= 8; i++)
		{
			float a = i * 90f / 8 * Mathf.Deg2Rad;
			Transform p = Make(i.ToString(), w).transform;
			p.localPosition = turn == 0 ? new Vector3(RoadX, 0.3f, -200 + i * 50)
				: new Vector3(turn * (200 - radius * Mathf.Cos(a)), 0.3f, -200 + radius * Mathf.Sin(a));
			p.localRotation = Quaternion.Euler(0, turn * a * Mathf.Rad2Deg, 0);
		}
		return t;
	}

	// A car on CarLayer; its box (0.2 to 1.6 above the ground) clears the ground and meets the player's
	// side line casts 1.2 above the car's origin.
	static GameObject Car(string name, bool player)
	{
		GameObject c = Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(CarControl), typeof(CarSound), player ? typeof(PlayerController) : typeof(AIDriverController));
		c.layer = CarLayer;
		BoxCollider b = c.GetComponent<BoxCollider>();
		b.center = new Vector3(0, 0.8f, 0);
		b.size = new Vector3(2, 1.4f, 4.5f);
		if (player) c.GetComponent<PlayerController>().visibleLayers = 1 << CarLayer;
		else c.GetComponent<AIDriverController>().visibleLayers = 1 << CarLayer;
		FakeCarShadow s = Make("shadow", c.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(FakeCarShadow)).GetComponent<FakeCarShadow>();
		s.carWidth = 2;
		s.carLength = 4.5f;
		s.layerMask = 1;
		GameObject body = Make("body", c.transform, typeof(MeshFilter), typeof(MeshRenderer));
		body.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "paint" }, new Material { name = "glass" } };
		if (!player)
		{
			ChangeTexture ct = body.AddComponent<ChangeTexture>();
			ct.textures = new Texture[] { new Texture2D { name = "red" }, new Texture2D { name = "blue" }, new Texture2D { name = "white" } };
			ct.arrays = new int[0];
		}
		return EngineHost.Prefab(c);
	}
}
