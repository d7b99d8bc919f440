// Does the engine's part for running the game on the stand-ins: the four scenes (Splash, Garage, Map,
// Game) built in code as the Unity scenes would hold them, with the names and fields the scripts use.
using System;
using UnityEngine;

/// <summary>
/// Besides the four scene builders, the helpers are internal so that Assets, which imports this
/// class statically, builds its prefabs with the same Make, Add and Label.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// These names are the ones the code loads: Program.Start opens "Splash", and Loading.NextScene
	/// is set to "Game" or "Garage" by MapScene.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Splash", BuildSplash);
		EngineHost.RegisterScene("Garage", BuildGarage);
		EngineHost.RegisterScene("Map", BuildMap);
		EngineHost.RegisterScene("Game", BuildGame);
	}

	internal static GameObject Make(string name, Transform parent, params Type[] comps)
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the child's local transform at identity, so a child of UI Root sits
		// at the root's position and scale, and its local coordinates are screen pixels.
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in comps) go.AddComponent(t);
		return go;
	}
	internal static T Add<T>(string name, Transform parent) where T : Component { return (T)Make(name, parent, typeof(T)).GetComponent(typeof(T)); }
	internal static GameObject Off(GameObject go) { go.SetActive(false); return go; }
	internal static GameObject At(GameObject go, float x, float y) { go.transform.localPosition = new Vector3(x, y, 0); return go; }
	internal static UILabel Label(string name, Transform parent, string text) { UILabel l = Add<UILabel>(name, parent); l.text = text; return l; }
	static GameObject Sprite(string name, Transform parent) { return Make(name, parent, typeof(UISprite)); }
	/// <summary>
	/// The UILabel read here was added along with IncreasingNum through its RequireComponent
	/// attribute.
	/// </summary>
	static IncreasingNum Num(string name, Transform parent) { IncreasingNum n = Add<IncreasingNum>(name, parent); n.GetComponent<UILabel>().text = "0"; return n; }
	// An NGUI button: its click is passed as a message to the handler's object.
	internal static GameObject Button(string name, Transform parent, Component handler, string method)
	{
		GameObject go = Make(name, parent);
		// The lambda keeps the handler and method name; SendMessage also reaches private handlers
		// such as MapScene.btnClick, which tell their buttons apart by the clicked object's name.
		UIEventListener.Get(go).onClick = g => handler.SendMessage(method, g);
		return go;
	}
	/// <summary>
	/// Panels start hidden and are shown later by their screen's code.
	/// </summary>
	static GameObject Panel(string name, Transform parent) { return Off(Make(name, parent, typeof(TweenWindow))); }

	// "UI Root" far above the 3D world, scaled so that one local unit is one screen pixel, and its camera.
	static Transform UI()
	{
		Transform root = Make("UI Root", null).transform;
		// Lifting the UI 5000 units keeps its camera's view clear of the 3D scene built near the
		// origin.
		root.position = new Vector3(0, 5000, 0);
		// With orthographicSize 1, the camera sees one world unit above and below the root, which
		// is 360 local units each way, a 720-pixel-tall view. Throttle at y -230 falls inside it.
		root.localScale = Vector3.one / 360f;
		// Program's touch command looks up this exact path, "UI Root/CameraForUI", and Show strips
		// it from the printed paths.
		Camera cam = Add<Camera>("CameraForUI", root);
		cam.orthographicSize = 1;
		return cam.transform;
	}
	static Camera MainCamera(params Type[] comps)
	{
		GameObject go = Make("Main Camera", null, comps);
		// The tag is what Camera.main looks for, and Camera.main is Program's fallback when no UI
		// camera exists.
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}
	static Loading Loading(Transform ui)
	{
		Loading l = Add<Loading>("Loading", ui);
		Label("Label", l.transform, "Loading...");
		// Loading stays off until a screen sets NextScene and activates it. That activation
		// triggers OnEnable and the scene load, and MapScene also treats the active state as its
		// busy flag.
		Off(l.gameObject);
		return l;
	}
	static GameObject OptionPanel(Transform ui, GameObject returnTo)
	{
		GameObject p = Panel("Option", ui);
		Option o = p.AddComponent<Option>();
		o.returnTo = returnTo;
		o.marks = new GameObject[3];
		Transform c = Make("Child", p.transform).transform;
		// The names match Option.btnClick's cases, and the first three indexes equal control types
		// 0 to 2, so marks[i] is the mark of type i; Close gets no mark.
		string[] names = { "Buttons", "Tilt", "Wheel", "Close" };
		for (int i = 0; i < 4; i++)
		{
			GameObject b = Button(names[i], c, o, "btnClick");
			if (i < 3) o.marks[i] = Label("Mark", b.transform, "on").gameObject;
		}
		return p;
	}

	static void BuildSplash()
	{
		Transform ui = UI();
		// The full-screen object a tap reaches: NGUI sends OnClick to Splash's own object.
		Splash s = Add<Splash>("Splash", ui);
		Label("Label", s.transform, "Tap to start");
		s.logoText = At(Label("Logo", ui, "Logo").gameObject, 0, 500);
		Button("DeletePrefs", ui, s, "DeletePrefs");
		s.loading = Loading(ui);
	}

	// The stat bars of the garage (ShopScene.CharStatus) or of the upgrade panel (with up/Max and a close button).
	static GameObject Stats(GameObject panel, ShopScene shop)
	{
		Transform c = Make("Child", panel.transform).transform;
		foreach (string n in new[] { "Damage", "Power", "Speed", "Fuel" })
		{
			// Each bar is a named child with HP, MG and FG below it, the same layout for both the
			// garage's status and the upgrade panel.
			Transform s = Make(n, c).transform, hp = Make("HP", s).transform;
			Sprite("MG", hp);
			Sprite("FG", hp);
			// A null shop means the read-only CarStatus, which gets no up buttons, MAX labels or
			// Close.
			if (shop == null) continue;
			Label("text", Button("up", s, shop, "upgradeClick").transform, "");
			Off(Label("Max", s, "MAX").gameObject);
		}
		if (shop != null) Button("Close", c, shop, "Close");
		return panel;
	}

	static void BuildGarage()
	{
		MainCamera();
		Transform ui = UI();
		// ShopScene sits on its own root object outside UI Root.
		ShopScene shop = Add<ShopScene>("ShopScene", null);
		Transform cars = Make("Cars", null).transform;
		shop.cars = new GameObject[6];
		for (int i = 0; i < 6; i++) shop.cars[i] = Off(Make("Car" + (i + 1), cars, typeof(MeshFilter), typeof(MeshRenderer)));
		shop.left = Button("Left", ui, shop, "btnClick");
		shop.right = Button("Right", ui, shop, "btnClick");
		shop.nextBtn = Button("NextBtn", ui, shop, "btnClick");
		Button("OptionBtn", ui, shop, "btnClick");
		shop.upgradeBtn = Button("UpgradeBtn", ui, shop, "btnClick");
		// BuyBtn goes to carBuy, unlike the other garage buttons, which share btnClick.
		shop.BuyBtn = Button("BuyBtn", ui, shop, "carBuy");
		shop.lockImage = Make("Lock", ui);
		Label("text", Make("price", shop.lockImage.transform).transform, "0");
		shop.carStatus = Stats(Make("CarStatus", ui), null);
		shop.upgrade = Stats(Panel("Upgrade", ui), shop);
		shop.gold = Num("Gold", ui);
		shop.InApp = Panel("InApp", ui);
		Transform c = Make("Child", shop.InApp.transform).transform;
		// All three buttons are named "Buy". Program's Find matches path endings, so "2/Buy" picks
		// the second, while a plain "Buy" picks the last active one.
		for (int i = 1; i <= 3; i++) Button("Buy", Make(i.ToString(), c).transform, shop, "buy_button_click");
		Button("Close", c, shop, "Close");
		// A null returnTo means closing the options shows nothing else in the garage.
		shop.option = OptionPanel(ui, null);
		shop.loading = Loading(ui);
	}

	static void BuildMap()
	{
		Transform ui = UI();
		MapScene m = Add<MapScene>("MapScene", null);
		string[] names = { "Snow", "Sea", "City", "Hill" };
		m.locks = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// MapScene reads the map index back from the name's fourth character ("Map2" gives 2).
			// Lock i stays shown while bit i of mapPurchase is clear, so with mapPurchase 1 only
			// Map0 has its lock hidden.
			Transform b = Button("Map" + i, ui, m, "btnClick").transform;
			Label("Label", b, names[i]);
			m.locks[i] = Label("Lock", b, "locked").gameObject;
		}
		Button("Back", ui, m, "btnClick");
		m.loading = Loading(ui);
	}

	// A touch control of the Game scene: a sprite with a 2D collider of the given size, seen by the UI camera.
	static GameObject Touch(string name, Transform parent, Camera cam, float x, float y, float size, Type type)
	{
		GameObject go = At(Make(name, parent, typeof(SpriteRenderer), typeof(BoxCollider2D), type), x, y);
		go.GetComponent<BoxCollider2D>().size = new Vector2(size, size);
		// Only TouchButton or TouchWheel is passed as the type, so when the pattern fails the
		// object holds a TouchWheel.
		if (go.GetComponent<TouchButton>() is TouchButton b) b.CameraForUI = cam;
		else go.GetComponent<TouchWheel>().CameraForUI = cam;
		return go;
	}

	static void BuildGame()
	{
		Camera main = MainCamera(typeof(ChaseCamera));
		SplinePathWaypoints spline = Add<SplinePathWaypoints>("SplinePathWaypoints", null);
		CarMain cm = Add<CarMain>("CarMain", null);
		TileMagager tm = Add<TileMagager>("TileMagager", null);
		tm.carMain = cm;
		tm.topCamera = main;
		tm.AiCars = Make("AiCars", null);
		// The tile manager and CarMain get the same spline object.
		tm.splinePathWaypoints = cm.splinePathWaypoints = spline;
		// Program.Start runs Assets.Load before the first scene, so these arrays are filled by the
		// time a race is built.
		tm.PlayerCarPrefabs = Assets.PlayerCars;
		tm.AiCarPrefabs = Assets.AiCars;
		cm.carExplosion = Assets.Explosion;
		cm.carFire = Assets.Fire;
		cm.carSparks = Assets.Sparks;
		cm.carPlusScore = Assets.PlusScore;

		Transform ui = UI();
		Camera uiCam = ui.GetComponent<Camera>();
		Off(Make("HP", ui, typeof(HealthBar)));
		FPS fps = Add<FPS>("FPS", ui);
		// The FPS counter writes to a label on its own object.
		fps.fpsCounter = fps.gameObject.AddComponent<UILabel>();

		UpdateCarInfo info = Add<UpdateCarInfo>("Info", ui);
		Transform it = info.transform, up = Make("upInfo", it).transform, db = Make("DashBoard", it).transform;
		info.carMain = cm;
		Num("score", up);
		info.distance = Label("distance", up, "0m");
		info.mark = At(Make("mark", up), -149, 0);
		info.km = Label("km", db, "0");
		info.gear = Label("gear", db, "N");
		info.rpm_needle = Make("rpm_needle", db);
		info.kmh_needle = Make("kmh_needle", db);
		info.tcs = Off(Label("TCS", db, "TCS").gameObject);
		info.abs = Off(Label("ABS", db, "ABS").gameObject);
		info.esp = Off(Label("ESP", db, "ESP").gameObject);
		info._Gage = Add<UI2DSprite>("fuel", db);
		info.gageIcon = Label("fuelIcon", db, "FUEL").gameObject;
		// A passing notice: DelayDestroy hides it again after two seconds.
		cm.outoffuel = info.outofFuel = Off(Label("outoffuel", it, "OUT OF FUEL").gameObject);
		cm.outoffuel.AddComponent<DelayDestroy>().NoDestoryButHide = true;
		Button("Pause", it, info, "pauseClick");

		Transform lamps = Make("Lamps", ui).transform;
		cm.Red = Off(Sprite("Red", lamps));
		cm.Yellow = Off(Sprite("Yellow", lamps));
		cm.Green = Off(Sprite("Green", lamps));

		Transform control = Make("Control", ui).transform;
		// Positions are in UI pixels: throttle and brake sit at the right edge, left/right buttons
		// and the larger wheel at the left.
		cm._Throttle = Touch("Throttle", control, uiCam, 544, -230, 160, typeof(TouchButton)).GetComponent<TouchButton>();
		cm._Brake = Touch("Brake", control, uiCam, 384, -230, 160, typeof(TouchButton)).GetComponent<TouchButton>();
		cm._Left = Touch("Left", control, uiCam, -544, -230, 160, typeof(TouchButton)).GetComponent<TouchButton>();
		cm._Right = Touch("Right", control, uiCam, -384, -230, 160, typeof(TouchButton)).GetComponent<TouchButton>();
		cm._TouchWheel = Touch("Wheel", control, uiCam, -464, -180, 280, typeof(TouchWheel)).GetComponent<TouchWheel>();

		info._pause = Panel("PausePanel", ui);
		Transform pc = Make("Child", info._pause.transform).transform;
		Label("Label", pc, "Paused");
		// The object names are what PauseCallback receives to tell the four choices apart.
		foreach (string n in new[] { "garage", "restart", "resume", "option" }) Button(n, pc, info, "PauseCallback");
		// Closing these options reactivates the pause panel, through Option's returnTo.
		info._option = OptionPanel(ui, info._pause);

		Result res = Add<Result>("Result", ui);
		Transform rt = res.transform;
		res.gameObject.AddComponent<TweenWindow>();
		res.speed = Label("speed", rt, "");
		res.distance = Label("distance", rt, "");
		res.time = Label("time", rt, "");
		res.score = Label("score", rt, "");
		res.bonus = Label("bonus", rt, "");
		res.high = Off(Label("high", rt, "NEW HIGH SCORE").gameObject);
		res.gold = Num("gold", rt);
		res.totalgold = Num("totalgold", rt);
		res.updateCarInfo = info;
		foreach (string n in new[] { "Garage", "Map", "Play" }) Button(n, rt, res, "resultCallback");
		// CarMain and UpdateCarInfo share the one Result, and it is switched off only after all
		// its fields are set.
		cm.result = info.result = Off(res.gameObject);
		// One Loading screen serves both the result buttons and the pause menu.
		res.loading = info.loading = Loading(ui);
	}
}

// The Game scene's chase camera: follows the player car that TileMagager makes, from behind and above.
public class ChaseCamera : MonoBehaviour
{
	/// <summary>
	/// LateUpdate runs after the car has moved in that frame, so the view shows the car's final
	/// position rather than the previous frame's.
	/// </summary>
	void LateUpdate()
	{
		CarMain m = GameManager.Instance().carMain;
		// Nothing moves until a race has a player car; Instance() creates the manager if none
		// exists yet.
		if (m == null || m.m_Car == null) return;
		Transform car = m.m_Car.transform;
		transform.rotation = car.rotation;
		// The offset turns with the car, so a car at the origin facing +z puts the camera at (0,
		// 3, -7), three units up and seven behind.
		transform.position = car.position + car.rotation * new Vector3(0, 3, -7);
	}
}
