/*
 * Builds the end-of-race screen from the race data in GameManager: distance, elapsed time, average
 * speed, bonus, and a score mixing distance, squared average speed and bonus. It saves a new high
 * score, unlocks the next map after a map-specific distance, and adds 6% of the score as gold,
 * saving it before animating the counters. resultCallback handles the buttons that load the next
 * scene.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Result : MonoBehaviour {
	
	public Loading loading;
	public GameObject high;
	public UILabel speed;
	public UILabel distance;
	public UILabel time;
	public UILabel score;
	public UILabel bonus;
	public IncreasingNum gold;
	public IncreasingNum totalgold;
	public UpdateCarInfo updateCarInfo;
	private int earnedGold;

	void Start () {
		
		distance.text = ((int)GameManager.Instance().carMain.m_Car.movedDistance).ToString("#,##0");
		float playtime = GameManager.Instance().carMain.endTime - GameManager.Instance().carMain.startTime;
		
		// Elapsed seconds become DateTime ticks, 10,000,000 per second, only to format as
		// hours:minutes:seconds; 125.4 seconds shows 00:02:05.
		System.DateTime tempDate = new System.DateTime((long)(playtime * 10000000));
		time.text = tempDate.ToString("HH\\:mm\\:ss");
		bonus.text = GameManager.Instance().carMain.playerController.gameScore.ToString("#,##0");
		totalgold.SetInitNum(GameManager.Instance().GoldCount);
		
		float avgSpeed = GameManager.Instance().carMain.m_Car.movedDistance / playtime;
		// The factor 3.6 converts metres per second to km/h.
		speed.text = (int)( avgSpeed * 3.6f ) + " km/h";
		
		int highScore = PlayerPrefs.GetInt("highScore_" + GameManager.Instance().mapType, 0);
		// Example: 3000 distance in 150 seconds gives avgSpeed 20, so 3000 × 400 × 0.0001 = 120,
		// plus a bonus of 50 × 2 = 100, for a score of 220 and 13 gold.
		int newScore = (int)(GameManager.Instance().carMain.m_Car.movedDistance * avgSpeed * avgSpeed * 0.0001f + GameManager.Instance().carMain.playerController.gameScore * 2.0f);
		score.text = newScore.ToString();
		earnedGold = (int)(newScore * 0.06f);
		
		// Map types outside 0 to 3 keep float.MaxValue, so no distance can unlock anything.
		float distanceMax = float.MaxValue;
		switch(GameManager.Instance().mapType) {
		case 0:
			distanceMax = 3000.0f;
			break;
		case 1:
			distanceMax = 5000.0f;
			break;
		case 2:
			distanceMax = 8000.0f;
			break;
		case 3:
			distanceMax = 10000.0f;
			break;
		}
		
		
		// Bit mapType + 1 of mapPurchase marks the next map; it is set and saved only the first
		// time the distance is passed, e.g. beyond 5000 on map 1 sets bit 2.
		if(GameManager.Instance().carMain.m_Car.movedDistance > distanceMax && ((GameManager.Instance().mapPurchase & (1 << ((GameManager.Instance().mapType + 1) & 31))) == 0))
		{
			GameManager.Instance().ToMobileNative("achieve", GameManager.Instance().mapType.ToString());
			GameManager.Instance().mapPurchase |= (1 << (((GameManager.Instance().mapType + 1) & 31)));
			PlayerPrefs.SetInt("mapPurchase", GameManager.Instance().mapPurchase);
		}
		
		if(newScore > highScore)
		{
			PlayerPrefs.SetInt("highScore_" + GameManager.Instance().mapType, newScore);	
			GameManager.Instance().ToMobileNative("highScore_" + GameManager.Instance().mapType, newScore.ToString());
			
			StartCoroutine(DoStar());
		}
		
		if(earnedGold > 0)
		{
			GameManager.Instance().GoldCount += earnedGold;
			PlayerPrefs.SetInt("GoldCount", GameManager.Instance().GoldCount);
			StartCoroutine(IncreaseGold());
		}
	}
	
	/// <summary>
	/// Counts up the earned gold, then the total, one second apart.
	/// </summary>
	IEnumerator IncreaseGold()
	{
		yield return new WaitForSeconds(1.0f);
		gold.SetNum(earnedGold);
		yield return new WaitForSeconds(1.0f);
		
		// The gold was added and saved in Start; the total only counts up here.
		totalgold.SetNum(GameManager.Instance().GoldCount);
	}
	
	/// <summary>
	/// Half a second after a new high score, pops the badge from scale 50 to 150 with an elastic
	/// ease over 0.5 seconds.
	/// </summary>
	IEnumerator DoStar()
	{
		yield return new WaitForSeconds(0.5f);
		high.SetActive(true);
		high.transform.localScale = new Vector3(50.0f,50.0f,1.0f);
		TweenParms parms = new TweenParms().Prop("localScale", new Vector3(150.0f,150.0f,1.0f)).Ease(EaseType.EaseOutElastic);
		HOTween.To(high.transform, 0.5f, parms);
	}


	/// <summary>
	/// Random.Range(0, 3) yields 0, 1 or 2, so one call in three requests a full-screen ad.
	/// Time.timeScale is reset to 1, and a scene loads only while loading is inactive, so a second
	/// tap does nothing.
	/// </summary>
	void resultCallback(GameObject obj)
	{
		if(Random.Range(0, 3) == 1)
		{
			GameManager.Instance().ToMobileNative("FullAd", string.Empty);
		}
		
		Time.timeScale = 1;
		switch(obj.name) {
		case "Garage":
			if(!loading.gameObject.activeInHierarchy)
			{
				loading.NextScene ="Garage";
				loading.gameObject.SetActive(true);
			}
			break;
			
		case "Map":
			if(!loading.gameObject.activeInHierarchy)
			{
				loading.NextScene ="Map";
				loading.gameObject.SetActive(true);
			}
			break;
			
		case "Play":
			if(!loading.gameObject.activeInHierarchy)
			{
				loading.NextScene ="Game";
				loading.gameObject.SetActive(true);
			}
			break;
		}
	}
}
