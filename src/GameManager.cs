using UnityEngine;

/// <summary>
/// Lives across scenes: the saved progress, the player's choices, the music and effect sounds, and
/// the link to the phone app (ads, achievements, high scores, in-app gold).
/// </summary>
public class GameManager : MonoBehaviour {
	private static GameManager instance;
	
	public CarMain carMain;
	
	// 0 left/right buttons, 1 tilt, 2 wheel.
	public int controlType;
	public int carType = 1;
	public int mapType;
	public int GoldCount;
	// A bit per owned car slot and per open map; slot 0 and map 0 are open from the start.
	public int carPurchase = 1;
	public int mapPurchase = 1;
	public bool gamePause;
	
	public AudioSource BgAudio;
	private AudioSource effectAudio;
	
	// In-app gold packs, indexed from 0 by ShopScene.buy_button_click, and the gold each one gives.
	public string[] PID = { "gold_pack_1", "gold_pack_2", "gold_pack_3" };
	private int[] packGold = { 5000, 15000, 40000 };
	
	public static GameManager Instance()
	{
		if(instance == null)
		{
			// The phone app answers to an object with this exact name.
			GameObject go = new GameObject("GameManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GameManager>();
			instance.BgAudio = go.AddComponent<AudioSource>();
			instance.effectAudio = go.AddComponent<AudioSource>();
			instance.LoadPrefs();
		}
		return instance;
	}
	
	public void LoadPrefs()
	{
		controlType = PlayerPrefs.GetInt("controlType", 0);
		carType = PlayerPrefs.GetInt("carType", 1);
		GoldCount = PlayerPrefs.GetInt("GoldCount", 0);
		carPurchase = PlayerPrefs.GetInt("carPurchase", 1);
		mapPurchase = PlayerPrefs.GetInt("mapPurchase", 1);
	}
	
	public void ToMobileNative(string type, string value)
	{
		if(Application.platform != RuntimePlatform.Android)
			return;
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("ToMobileNative", type, value);
	}
	
	/// <summary>
	/// Answers from the phone app, e.g. "BILLING|gold_pack_1" when a pack was paid or
	/// "BILLING|error".
	/// </summary>
	public void FromNative(string message)
	{
		string[] parts = message.Split('|');
		if(parts[0] != "BILLING")
			return;
		
		string result = parts.Length > 1 ? parts[1] : "error";
		int pack = System.Array.IndexOf(PID, result);
		if(pack >= 0)
		{
			GoldCount += packGold[pack];
			PlayerPrefs.SetInt("GoldCount", GoldCount);
			result = "ok";
		}
		
		ShopScene shop = FindObjectOfType<ShopScene>();
		if(shop != null)
			shop.SendMessage("updateGold", result);
	}
	
	public void Bg_sound(string path)
	{
		AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		// The same track already playing goes on, e.g. from the garage to the map screen.
		if(clip != null && BgAudio.clip == clip && BgAudio.isPlaying)
			return;
		BgAudio.clip = clip;
		BgAudio.loop = true;
		BgAudio.Play();
	}
	
	public void Effect_sound(string path)
	{
		Effect_sound(Resources.Load(path, typeof(AudioClip)) as AudioClip);
	}
	
	public void Effect_sound(AudioClip clip)
	{
		if(clip != null)
			effectAudio.PlayOneShot(clip);
	}
	
	public void Car_SoundStop()
	{
		if(carMain == null || carMain.m_Car == null)
			return;
		CarSound sound = carMain.m_Car.GetComponent<CarSound>();
		if(sound != null && sound.engineAudio != null)
			sound.engineAudio.Stop();
	}
}
