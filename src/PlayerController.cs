/*
 * Drives the player car's damage, fuel and near-miss scoring during a race. Start is a coroutine
 * that waits a frame, reads the selected car type and saved upgrade levels to set HP, power, speed
 * and fuel, pushes speed and power into CarControl, and pools fire, spark, explosion and
 * floating-score objects. While the race runs, FixedUpdate rebuilds the side sensor points, then
 * checks for a passing car, a rollover, a fall and an empty tank. Collisions subtract HP from
 * impact speed and show sparks or fire; zero HP, a rollover or a fall ends the run through
 * explosion and a delayed GameOver.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {
	public CarControl carControl;
	public bool showControllerRaycasts;
	public Transform viewPoint;
	private float UserMaxHP = 100f;
	private float userSpeed = 20f;
	[HideInInspector()]
	public int gameScore;


	[SerializeField]
	public HealthBar hpBar;
	[HideInInspector()]
	public float CurrentFuel;
	[HideInInspector()]
	public float UserMaxFuel;
	private float userPower;
	private float impactToOnFire;
	private GameObject Fire;
	private float CurrentHP;  
	
	/// <summary>
	/// Pool of spark effects; showCollisionEffect takes the first inactive one, so at most 30 show
	/// at once and further hits show none until one becomes inactive.
	/// </summary>
	private GameObject[] Sparks = new GameObject[30];
	/// <summary>
	/// Sensor endpoints in world space, rebuilt by upDateSensorPos; checkSide casts from the front
	/// and rear origins to their left and right end points.
	/// </summary>
	private Vector3 FrontSideGO;
	private Vector3 RearSideGO; 
	private Vector3 leftFrontSideEndGO; 
	
	private Vector3 rightFrontSideEndGO; 
	private Vector3 leftRearSideEndGO; 
	private Vector3 rightRearSideEndGO; 
	private GameObject Explosion;
	/// <summary>
	/// Per-side latches so one pass scores once; each clears only when both casts on its side miss.
	/// </summary>
	private bool leftsensored;
	private bool rightsensored;
	
	/// <summary>
	/// Seconds accumulated while no ground is found below, or while the car is rolled over and
	/// slow; each resets to zero as soon as its condition clears.
	/// </summary>
	private float freefallTime;
	private float TurnOVerTime;
	
	/// <summary>
	/// Relative speed a contact must exceed to count as an impact; ProcessContacts compares it
	/// squared.
	/// </summary>
	private float impactMinSpeed = 4.0f;
	private GameObject CameraForUI;
	private Camera uiCamera;
	private IncreasingNum scoreLabel;
	/// <summary>
	/// Side sensor length, and how far ahead of and behind the car's centre its two origins sit.
	/// </summary>
	public float oASideDistance = 8.0f;
	public float oASideFromMid = 1.5f; 
	
	public LayerMask visibleLayers = -1;
	/// <summary>
	/// Pool of four floating "+score" labels used by raiseScore.
	/// </summary>
	private GameObject[] ScoreList = new GameObject[4];
	private AudioClip coinClip;
	private AudioClip bombClip;

	IEnumerator Start () {
		CameraForUI = GameObject.Find("UI Root/CameraForUI");
		uiCamera = CameraForUI.GetComponent<Camera>();
		hpBar = CameraForUI.transform.Find("HP").GetComponent<HealthBar>();
		carControl = transform.GetComponent<CarControl>();
		
		float defaultHP = 0.0f;
		float defultPower = 0.0f;
		float defaultSpeed = 0.0f;
		float defaulFuel = 0.0f;
		
		yield return null;
		
		
		// Car types outside 1 to 6 leave every default at zero, giving zero max HP, power, speed
		// and fuel.
		switch(GameManager.Instance().carType)
		{
		case 1:
			defaultHP = 100.0f;
			defultPower = 8.5f;
			defaultSpeed = 180.0f;
			defaulFuel = 100f;
			break;
		case 2:
			defaultHP = 120.0f;
			defultPower = 9.0f;
			defaultSpeed = 200.0f;
			defaulFuel = 110f;
			break;
		case 3:
			defaultHP = 140.0f;
			defultPower = 9.5f;
			defaultSpeed = 220.0f;
			defaulFuel = 120f;
			break;
		case 4:
			defaultHP = 160.0f;
			defultPower = 10.0f;
			defaultSpeed = 240.0f;
			defaulFuel = 130f;
			break;
		case 5:
			defaultHP = 180.0f;
			defultPower = 10.5f;
			defaultSpeed = 260.0f;
			defaulFuel = 140f;
			break;
		case 6:
			defaultHP = 200.0f;
			defultPower = 11.0f;
			defaultSpeed = 280.0f;
			defaulFuel = 150f;
			break;
		}
		
		// Each saved upgrade level compounds the base stat: HP and fuel grow 3% per level, power
		// and speed 1%. Example: car type 2 with Damage level 5 gets 120 × 1.03^5 ≈ 139.1 HP.
		int level = PlayerPrefs.GetInt("Car" + GameManager.Instance().carType + "Damage", 0);
		CurrentHP = UserMaxHP = defaultHP * Mathf.Pow(1.03f, level);
		level = PlayerPrefs.GetInt("Car" + GameManager.Instance().carType + "Power", 0);
		userPower = defultPower * Mathf.Pow(1.01f, level);
		level = PlayerPrefs.GetInt("Car" + GameManager.Instance().carType + "Speed", 0);		
		userSpeed = defaultSpeed * Mathf.Pow(1.01f, level);
		
		level = PlayerPrefs.GetInt("Car" + GameManager.Instance().carType + "Fuel", 0);		
		CurrentFuel = UserMaxFuel = defaulFuel * Mathf.Pow(1.03f, level);
		
		
		// Fire appears once HP falls below 60% of max, e.g. below 60 for a 100 HP car.
		impactToOnFire = UserMaxHP * 0.6f;
		carControl.maxSpeed = userSpeed;
		carControl.motorPerformancePeak = userPower;
		
		scoreLabel = CameraForUI.transform.Find("Info/upInfo/score").GetComponent<IncreasingNum>();
		
		Fire = Instantiate(carControl.carMain.carFire) as GameObject;
		Fire.name = "Fire"; //for naming
		Fire.transform.parent = transform;
		Fire.transform.localPosition = new Vector3(0.0f, 1.5f, 1.2f);
		Fire.transform.localRotation = Quaternion.Euler(-90.0f,0.0f, 0.0f);
		Fire.SetActive(false);
		
		for (int i = 0; i < Sparks.Length; i++) {
			Sparks[i] = Instantiate(carControl.carMain.carSparks) as GameObject;
			Sparks[i].transform.parent = transform;
			Sparks[i].SetActive(false);
		}

		Explosion = Instantiate(carControl.carMain.carExplosion) as GameObject;
		Explosion.name = "Explosion"; //for naming
		// Parented to the car's parent rather than the car, so it stays active after explosion
		// deactivates the car.
		Explosion.transform.parent = transform.parent;
		Explosion.SetActive(false);
		
		
		yield return null;
		for(int i = 0; i < ScoreList.Length; i++)
		{
			ScoreList[i] = Instantiate(carControl.carMain.carPlusScore) as GameObject;
			// Score popups sit under the UI camera so raiseScore can place them in that camera's
			// world space.
			ScoreList[i].transform.parent = CameraForUI.transform;
			ScoreList[i].transform.localScale = Vector3.one;
			ScoreList[i].SetActive(false);
		}
		
		// Starts with the viewType 0 HP bar layout.
		setHpPos(0);
		
		coinClip = Resources.Load("Sounds/coin", typeof(AudioClip)) as AudioClip;
		bombClip = Resources.Load("Sounds/bomb", typeof(AudioClip)) as AudioClip;
	}
	
	void FixedUpdate ()
	{	
		// All per-step checks run only between race start and finish.
		if(carControl.carMain.IsRaceStarted && !carControl.carMain.IsRaceFinished)
		{
			upDateSensorPos();
			
			// Near-miss scoring is skipped at 5 km/h or below.
			if(carControl.carMain.CarSpeedKm > 5)
			{
				checkSide();
			}
			
			CheckIsCarTurnOver();
			CheckIsCarOnCollider();
			
			checkFuel();
		}
	}
	
	/// <summary>
	/// Builds two origins oASideFromMid ahead of and behind the car, each with a left and right end
	/// oASideDistance sideways, then sets all six to 1.2 above the car's position. With the
	/// defaults each cast is 8 units long.
	/// </summary>
	private  void upDateSensorPos() {
		FrontSideGO = transform.position + transform.TransformDirection(Vector3.forward * oASideFromMid);
		RearSideGO = transform.position - transform.TransformDirection(Vector3.forward * oASideFromMid); 
		leftFrontSideEndGO = FrontSideGO + transform.TransformDirection(Vector3.left * oASideDistance); 
		leftRearSideEndGO = RearSideGO + transform.TransformDirection(Vector3.left * oASideDistance); 
		rightFrontSideEndGO = FrontSideGO + transform.TransformDirection(Vector3.right * oASideDistance); 
		rightRearSideEndGO = RearSideGO + transform.TransformDirection(Vector3.right * oASideDistance); 
		Vector3	playerPos = transform.position;
		FrontSideGO.y = RearSideGO.y = rightRearSideEndGO.y = rightFrontSideEndGO.y = leftRearSideEndGO.y = leftFrontSideEndGO.y = playerPos.y + 1.2f;
	}
	
	/// <summary>
	/// viewType 0 puts the bar at local y -16 with scale 1.3; any other value puts it at y -136
	/// with scale 0.86.
	/// </summary>
	public  void setHpPos(int viewType) {
		
		Vector3 targetPos = Vector3.zero;
		if(viewType == 0)
		{
			targetPos.y = -16f;
			hpBar.transform.localPosition = targetPos;
			targetPos.x = 1.3f;
			targetPos.y = 1.3f;
			targetPos.z = 1.0f;
			hpBar.transform.localScale = targetPos;
		} else {
			targetPos.y = -136f;
			hpBar.transform.localPosition = targetPos;
			targetPos.x = 0.86f;
			targetPos.y = 0.86f;
			targetPos.z = 1.0f;
			hpBar.transform.localScale = targetPos;
		}
	}

	/// <summary>
	/// Only entering contacts deal damage; OnCollisionStay passes false, so lasting contacts still
	/// spawn sparks but subtract no HP.
	/// </summary>
	void OnCollisionEnter (Collision collision) {
		ProcessContacts (collision, true);
	}
	
	void OnCollisionStay (Collision collision) {
		ProcessContacts (collision, false);
	}
	
	/// <summary>
	/// Refreshes the HP bar and activates the first idle spark 0.3 above the contact point.
	/// </summary>
	void showCollisionEffect(Vector3 pos) {
		hpBar.fillAmount = CurrentHP / UserMaxHP;
		
		for(int i = 0; i < Sparks.Length; i++) {
			if(!Sparks[i].activeInHierarchy) {
				Sparks[i].SetActive(true);
				Vector3 tempPos = pos;
				tempPos.y += 0.3f;
				Sparks[i].transform.position = tempPos;
				break;
			}
		}
	}
	
	void FillHP()
	{
		CurrentHP = UserMaxHP;
		hpBar.fillAmount = CurrentHP / UserMaxHP;
	}

	void showFireEffect() {
		if (CurrentHP <= 0) {
			explosion();
		} else {			
			Fire.SetActive(true);
			// fireScale grows from 0 at the fire threshold toward 5 near zero HP. Example: max 100
			// HP gives a threshold of 60; at 30 HP the scale is (60 − 30) × 5 / 60 = 2.5.
			float fireScale = (impactToOnFire - CurrentHP) * 5 / impactToOnFire;

			ParticleSystem[] list = Fire.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in list) {
				// Child particle systems are matched by name; children with other names keep their
				// settings.
				switch(ps.gameObject.name) {
				case "Fire" :
					ps.startSpeed = 2.0f  * fireScale;
					ps.startSize = Random.Range(0.75f, 1.25f) * fireScale;
					break;
				case "Small flames" :
					ps.startSpeed = 5.0f  * fireScale;
					ps.startSize = Random.Range(0.5f, 1.0f) * fireScale;
					break;
				case "InnerFlame" :
					ps.startSpeed = 1.0f  * fireScale;
					ps.startSize = Random.Range(0.375f, 0.625f) * fireScale;
					break;
				}
			}
		}
	}
	
	void explosion(){
		// The active check keeps repeated calls from rollover, falling and damage from
		// re-triggering the effect, the sounds or another GameOver.
		if (!Explosion.activeInHierarchy) {
			Explosion.SetActive(true);
			Vector3 tempPos = transform.position;
			tempPos.y += 0.5f;
			Explosion.transform.position = tempPos;
			
			hpBar.gameObject.SetActive(false);
			carControl.carMain.outoffuel.SetActive(false);
			CameraForUI.transform.Find("Control").gameObject.SetActive(false);
			CameraForUI.transform.Find("Info/DashBoard").gameObject.SetActive(false);
			// Deactivating the car stops its FixedUpdate and collision callbacks.
			gameObject.SetActive(false);
			Invoke("GameOver", 2.5f);
			
			GameManager.Instance().Effect_sound(bombClip);
			GameManager.Instance().Car_SoundStop();
		}
	}
	
	void checkFuel()
	{
		// An empty tank ends the race only while the car is active, below 100 km/h and the race is
		// unfinished.
		if(gameObject.activeInHierarchy && CurrentFuel <= 0 && carControl.carMain.CarSpeedKm < 100 && !carControl.carMain.IsRaceFinished)
		{
			carControl.carMain.outoffuel.SetActive(false);
			hpBar.gameObject.SetActive(false);
			Invoke("GameOver", 1.5f);
		}
	}
	
	void CheckIsCarTurnOver()
	{
		// eulerAngles.z lies in 0 to 360, so 80 to 280 means rolled past 80 degrees either way;
		// held under 10 km/h for over 2 accumulated seconds, this explodes the car.
		if (Mathf.Abs(transform.eulerAngles.z) > 80.0f && Mathf.Abs(transform.eulerAngles.z) < 280.0f && carControl.carMain.CarSpeedKm < 10) {
			TurnOVerTime += Time.deltaTime;
			if(TurnOVerTime > 2){
				explosion();
			} 
		} else {
			TurnOVerTime = 0;	
		}
	}
	
	void CheckIsCarOnCollider()
	{
		Vector3 Ray = transform.position;
		Ray.y += 0.5f;
		
		// Casts 20 units down from 0.5 above the car with the default layer mask; more than 0.5
		// seconds without a hit explodes the car.
		if(Physics.Raycast(Ray, Vector3.down, 20))  {
			freefallTime = 0;
		} else {
			freefallTime += Time.deltaTime;
			if(freefallTime > 0.5f) {
				explosion();
			}
		}
	}
	
	void GameOver()
	{
		GameManager.Instance().carMain.gameOver();
	}

	/// <summary>
	/// Every qualifying contact of an entering collision adds the same col.relativeVelocity, so the
	/// average equals it and HP drops by its magnitude: a 12 m/s hit removes 12 HP.
	/// </summary>
	void ProcessContacts (Collision col, bool forceImpact) {
		if(carControl.carMain.IsRaceStarted && !carControl.carMain.IsRaceFinished)
		{
			int count = 0;
			Vector3 impactVelocity = Vector3.zero;
			// impactMinSpeed 4 gives a squared threshold of 16, so only hits faster than 4 m/s
			// count.
			float impactV = impactMinSpeed * impactMinSpeed;
			
			for (int i = 0; i < col.contacts.Length; i++) {
				ContactPoint myContact = col.contacts[i];
				Collider carCollider = myContact.thisCollider;
				Collider otherCollider = myContact.otherCollider;

				// Swaps the pair so carCollider is always the car's own collider.
				if (carCollider == null || carCollider.attachedRigidbody != rigidbody) {
					carCollider = myContact.otherCollider;
					otherCollider = myContact.thisCollider;
				}
				
				// Contacts involving a wheel collider on either side are ignored.
				if (carCollider.GetType() == typeof(WheelCollider) || otherCollider.GetType() == typeof(WheelCollider))
					continue;
				
				if (col.relativeVelocity.sqrMagnitude > impactV) {
					showCollisionEffect(myContact.point);
					if (forceImpact) {
						count++;
						impactVelocity += col.relativeVelocity;
					}
				}
			}
			if (count > 0) {
				impactVelocity /= count;
				Vector3 localImpactVelocity = transform.InverseTransformDirection(impactVelocity);
				CurrentHP -= localImpactVelocity.magnitude;
				// Clamped at zero so the bar never shows negative fill.
				if(CurrentHP < 0) CurrentHP = 0;
				hpBar.fillAmount = CurrentHP / UserMaxHP;
				// showFireEffect itself triggers the explosion once HP reaches zero.
				if (CurrentHP < impactToOnFire)
					showFireEffect();
			}
		}
	}
	
	/// <summary>
	/// Detects a near miss: the front and rear casts on one side must hit the same rigidbody while
	/// the player moves faster than it. The nearer hit distance sets the score, and a per-side
	/// latch blocks repeats until both casts on that side miss.
	/// </summary>
	void checkSide()
	{
		
#region left
		RaycastHit hit;

		Rigidbody frontBody = null;
		Rigidbody rearBody = null;
		
		float left1dis = 1000f;
		
		if(Physics.Linecast(FrontSideGO, leftFrontSideEndGO, out hit, visibleLayers))
		{
			frontBody = hit.rigidbody;
			left1dis = hit.distance;
		}
		
		if(Physics.Linecast(RearSideGO, leftRearSideEndGO, out hit, visibleLayers))
		{
			rearBody = hit.rigidbody;
			
			// Requires both casts to hit one non-null rigidbody and a front distance above zero.
			if(frontBody == rearBody && frontBody != null && left1dis > 0)
			{
				if(left1dis > hit.distance)
				{
					left1dis = hit.distance;
				}
				
				if(rigidbody.velocity.sqrMagnitude > hit.rigidbody.velocity.sqrMagnitude && !leftsensored)
				{
					raiseScore(true, getscorebydistance(left1dis));
					leftsensored = true;
				}
			}
		}
		
		// 1000 marks no hit, so the latch clears only when both left casts miss.
		if(frontBody == null && rearBody == null && left1dis == 1000f)  {
			leftsensored = false;
		}
		
		// Reset so the right side cannot reuse bodies found by the left casts when its own casts
		// miss.
		rearBody = null;
		frontBody = null;

#endregion left
	
		
#region right

		float right1dis = 1000f;
		
		if(Physics.Linecast(FrontSideGO, rightFrontSideEndGO, out hit, visibleLayers))
		{
			frontBody = hit.rigidbody;
			right1dis = hit.distance;
		}
		
		if(Physics.Linecast(RearSideGO, rightRearSideEndGO, out hit, visibleLayers))
		{
			rearBody = hit.rigidbody;
			
			if(frontBody == rearBody && frontBody != null && right1dis > 0)
			{
				if(right1dis > hit.distance)
				{
					right1dis = hit.distance;
				}
				
				if(rigidbody.velocity.sqrMagnitude > hit.rigidbody.velocity.sqrMagnitude && !rightsensored)
				{
					raiseScore(false, getscorebydistance(right1dis));
					rightsensored = true;
				}
			}
		}
		
		if(frontBody == null && rearBody == null &&right1dis == 1000f) {
			rightsensored = false;
		}
	
#endregion right
	
	}
	
	int getscorebydistance(float distance)
	{
		// Closer passes score exponentially more: the exponent is the sensor length minus the hit
		// distance, truncated. With oASideDistance 8, a hit at 5.5 gives 2^2 = 4 and one at 0.5
		// gives 2^7 = 128.
		int exponent = (int)(oASideDistance - distance);
		return (int)System.Math.Pow(2, exponent);
	}
	
	void raiseScore(bool left, int score)
	{
		
		// Uses the first idle popup; if all four are busy the score still counts but nothing is
		// shown.
		for(int i = 0; i < ScoreList.Length; i++)
		{
			if(!ScoreList[i].activeInHierarchy)
			{
				ScoreList[i].SetActive(true);
				// Maps the car's main-camera viewport position into the UI camera's world space,
				// then nudges the label up and toward the side of the pass.
				Vector3 v = Camera.main.WorldToViewportPoint(transform.position);
				v.z = 0;
				
				UILabel label = ScoreList[i].transform.GetComponentInChildren<UILabel>();
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendFormat("+{0}",score.ToString());
				label.text = sb.ToString();
				
				Vector3 v2 = uiCamera.ViewportToWorldPoint(v);
				v2.y += 0.24f;
				if(left)
				{
					v2.x -= 0.34f;
				}
				else
				{
					v2.x += 0.24f;
				}
				ScoreList[i].transform.position = v2;
				
				break;	
			}
		}
		
		// Each point refuels 0.1, capped at the max; a 16-point pass adds 1.6 fuel.
		CurrentFuel += score * 0.1f;
		if(CurrentFuel > UserMaxFuel)
		{
			CurrentFuel = UserMaxFuel;
		}
		gameScore += score;
		scoreLabel.SetNum(gameScore);
		GameManager.Instance().Effect_sound(coinClip);
	}
	
	/// <summary>
	/// Draws the four sensor lines in the scene view when the flag is set and viewPoint is
	/// assigned.
	/// </summary>
	public void OnDrawGizmos() {
		if (showControllerRaycasts == true && viewPoint) {
			upDateSensorPos();
			Debug.DrawLine(FrontSideGO, leftFrontSideEndGO, Color.magenta);
			Debug.DrawLine(RearSideGO, leftRearSideEndGO, Color.magenta);
			Debug.DrawLine(FrontSideGO, rightFrontSideEndGO, Color.magenta);
			Debug.DrawLine(RearSideGO, rightRearSideEndGO, Color.magenta);
		}
	}

}
