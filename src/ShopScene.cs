/*
 * Runs a garage screen where one of six car objects in `cars` is shown at a time, picked by
 * `index`. `index` starts from GameManager's 1-based carType and is moved by the Left/Right
 * buttons that btnClick dispatches. ShowCarDetail reads the carPurchase bitmask to choose between
 * the buy controls and the upgrade/next controls. CharStatus and CharStatusOfUpgrade animate four
 * stat bars from per-car levels stored in PlayerPrefs. Buying or upgrading takes gold, saves it to
 * PlayerPrefs and redraws the screen. When gold is short, a popup leads to the in-app panel, whose
 * billing request goes through GameManager with a 30 second timeout coroutine.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class ShopScene : MonoBehaviour {
	public GameObject option;
	public GameObject left;
	public GameObject right;
	public GameObject upgrade;
	
	public GameObject lockImage;
	
	public GameObject carStatus;
	
	public IncreasingNum gold;
	
	public Loading loading;
	
	public GameObject[] cars;
	
	public GameObject InApp;

	public GameObject upgradeBtn;
	public GameObject nextBtn;
	public GameObject BuyBtn;

	/// <summary>
	/// Zero-based position in `cars`, which is also the bit number in carPurchase; every car type
	/// number passed to other methods is index + 1.
	/// </summary>
	private int index;
	void Start () {
		// carType is stored 1-based, so carType 3 shows cars[2].
		index = GameManager.Instance().carType - 1;
		cars[index].transform.position = new Vector3(0,1,0);
		cars[index].SetActive(true);
		
		
		// The bounds 0 and 5 assume six cars; only the arrow at an end is hidden, and the other
		// keeps whatever state the scene gave it.
		if(index == 0){
			left.SetActive(false);	
		}else if(index == 5){
			right.SetActive(false);
		}
		ShowCarDetail();
		
		GameManager.Instance().Bg_sound("Sounds/bgm/bgm_robby");
		
		gold.SetInitNum( GameManager.Instance().GoldCount );
	}
	
	/// <summary>
	/// Dispatches on the clicked object's name. Left and Right keep index within 0..5 only because
	/// the arrow at each end is hidden, so its button cannot be clicked.
	/// </summary>
	void btnClick( GameObject obj)
	{
		Vector3 _pos = Vector3.zero;
		_pos.y = 1;
		
		switch(obj.name)
		{
		case "Left":
			cars[index].SetActive(false);
			index--;
			cars[index].transform.position = _pos;
			cars[index].SetActive(true);
			
			// Moving left re-enables both arrows except when reaching 0, where only the left arrow
			// is hidden.
			if(index == 0){
					left.SetActive(false);						
			}else{
				left.SetActive(true);
					right.SetActive(true);	
			}
			
			
			ShowCarDetail();
			break;
		case "Right":
			cars[index].SetActive(false);
			index++;
			cars[index].transform.position = _pos;
			cars[index].SetActive(true);
			
			if(index == 5)
			{
				right.SetActive(false);						
			}else{
				left.SetActive(true);
				right.SetActive(true);
			}
			
			ShowCarDetail();
			break;
			
		case "NextBtn":
			// The 1-based car type is saved both in GameManager and under the "carType"
			// PlayerPrefs key before the loading object is activated to move to the "Map" scene.
			GameManager.Instance().carType = index + 1;
			PlayerPrefs.SetInt("carType",GameManager.Instance().carType);
			loading.NextScene="Map";
			loading.gameObject.SetActive(true);
			break;
			
		case "OptionBtn":
			option.SetActive(true);
			break;
			
		case "UpgradeBtn":
			upgrade.SetActive(true);
			
			// Fills the freshly shown upgrade panel for the current car.
			CharStatusOfUpgrade(index + 1);
			
			break;
		}
	}
	
	/// <summary>
	/// Redraws the stat bars, then tests bit `index` of carPurchase: carPurchase 5 (binary 101)
	/// means cars 0 and 2 are owned. Owned cars show upgrade and next; others show the lock, buy
	/// button and price.
	/// </summary>
	void ShowCarDetail()
	{
		CharStatus ( index + 1);
		
		if( (GameManager.Instance().carPurchase & (0x01 << index) ) > 0)
		{
			lockImage.SetActive(false);
			BuyBtn.SetActive(false);

			upgradeBtn.SetActive(true);
			nextBtn.SetActive(true);

		}else{
			lockImage.SetActive(true);
			
			BuyBtn.SetActive(true);
			upgradeBtn.SetActive(false);
			
			nextBtn.SetActive(false);
			
			int _price = 0;
			// index 0 has no case here, so its price stays 0.
			switch(index)
			{
			case 1:
				_price = 1500;
				break;
			case 2:
				_price = 3000;
				break;
			case 3:
				_price = 5000;
				break;
			case 4:
				_price = 10000;
				break;
			case 5:
				_price = 20000;
				break;
			}
			// Written with group separators, so 10000 becomes "10,000" in a culture that uses
			// commas. carBuy reads the price back from this label, so the label is the only place
			// the price is kept.
			lockImage.transform.Find("price/text").GetComponent<UILabel>().text = _price.ToString("#,##0");
		}
	}
	
	/// <summary>
	/// Hides the grandparent of the clicked object, so the button must sit two levels below the
	/// panel it closes.
	/// </summary>
	void Close(GameObject g)
	{
		g.transform.parent.parent.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// For each of damage, power, speed and fuel, two bars on carStatus are reset to 0. MG is then
	/// tweened to the car's value at level 20, and FG to its value at the stored level 0.2 s later,
	/// both over 1.5 s and as fractions of the max values. Those max values equal car 6's stats at
	/// level 20, so that car at full level fills both bars to 1.
	/// </summary>
	public void CharStatus ( int carType) {
		// 데미지 판단
	
		float max_demage = 200f*Mathf.Pow(1.03f,20);
		
		// Power and speed subtract offsets of 7 and 100 before dividing. Car 1 power at level 0
		// gives 8.5 - 7 = 1.5, the max is 11 × 1.01^20 - 7 ≈ 6.42, and the fill is ≈ 0.23.
		float max_power = 11f*Mathf.Pow(1.01f,20)-7;
		
		float max_speed = 280f*Mathf.Pow(1.01f,20)-100;
		
		float max_fuel = 150f*Mathf.Pow(1.03f,20);
		
		float _defaultHP = 0;
		float _defaultPower = 0;
		float _defaultSpeed = 0;
		float _defaultFuel = 0;

		// A carType outside 1..6 leaves all four defaults at 0, so every bar fills to 0 (or below
		// 0 for power and speed).
		switch(carType)
		{
			case 1:
			{
				_defaultHP = 100f;
				_defaultPower = 8.5f;
				_defaultSpeed = 180f;
				_defaultFuel = 100f;
			}
			break;
			case 2:
			{
				_defaultHP = 120f;
				_defaultPower = 9f;
				_defaultSpeed = 200f;
				_defaultFuel = 110f;
			}
			break;
			case 3:
			{
				_defaultHP = 140f;
				_defaultPower = 9.5f;
				_defaultSpeed = 220f;
				_defaultFuel = 120f;
			}
			break;
			case 4:
			{
				_defaultHP = 160f;
				_defaultPower = 10f;
				_defaultSpeed = 240f;
				_defaultFuel = 130f;
			}
			break;
			case 5:
			{
				_defaultHP = 180f;
				_defaultPower = 10.5f;
				_defaultSpeed = 260f;
				_defaultFuel = 140f;
			}
			break;
			case 6:
			{
				_defaultHP = 200f;
				_defaultPower = 11f;
				_defaultSpeed = 280f;
				_defaultFuel = 150f;
				}
			break;
		}
		
		float _time = 1.5f;
		
		// The key is built as "Car" + carType + stat, e.g. "Car3Damage", with 0 as the default.
		// upgradeClick writes the same keys from the panel child names.
		int level = PlayerPrefs.GetInt("Car"+ carType + "Damage", 0);
		
		float demage = _defaultHP*Mathf.Pow(1.03f, level);

		UISprite _sprite = carStatus.transform.Find("Child/Damage/HP/MG").GetComponent<UISprite>();
		_sprite.fillAmount = 0.0f;
		UISprite _sprite2 = carStatus.transform.Find("Child/Damage/HP/FG").GetComponent<UISprite>();
		_sprite2.fillAmount = 0.0f;
		
		// Car 1 damage: MG gets 100 × 1.03^20 / (200 × 1.03^20) = 0.5, and FG at level 0 gets 100
		// / 361.2 ≈ 0.28.
		float _sprite1_value = _defaultHP*Mathf.Pow(1.03f, 20)/max_demage;
		// The MG tween parameters capture the level-20 value before _sprite1_value is overwritten
		// with the current-level value used for FG.
		TweenParms parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		
		_sprite1_value = demage/max_demage;
		HOTween.To(_sprite, _time, parms);
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(0.2f));
		
		level = PlayerPrefs.GetInt("Car"+ carType + "Power", 0);
		
		float _power = _defaultPower*Mathf.Pow(1.01f, level) - 7;
		 
		_sprite = carStatus.transform.Find("Child/Power/HP/MG").GetComponent<UISprite>();
		_sprite.fillAmount = 0.0f;
		_sprite2 = carStatus.transform.Find("Child/Power/HP/FG").GetComponent<UISprite>();
		_sprite2.fillAmount = 0.0f;
		
		_sprite1_value = (_defaultPower*Mathf.Pow(1.01f, 20) - 7)/max_power;
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);		
		_sprite1_value = _power/max_power;
		HOTween.To(_sprite, _time, parms);
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(0.2f));
		
		level = PlayerPrefs.GetInt("Car"+ carType + "Speed", 0);
		
		float _speed = _defaultSpeed*Mathf.Pow(1.01f, level) - 100;
		 
		_sprite = carStatus.transform.Find("Child/Speed/HP/MG").GetComponent<UISprite>();
		_sprite.fillAmount = 0.0f;
		_sprite2 = carStatus.transform.Find("Child/Speed/HP/FG").GetComponent<UISprite>();
		_sprite2.fillAmount = 0.0f;
		
		_sprite1_value = (_defaultSpeed*Mathf.Pow(1.01f, 20) - 100)/max_speed;
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);		
		_sprite1_value = _speed/max_speed;
		HOTween.To(_sprite, _time, parms);
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(0.2f));
		
		//////////////////////////////////////////////////////////////////
		// 연료 판단
		
		level = PlayerPrefs.GetInt("Car"+ carType + "Fuel", 0);
		
		float _fuel = _defaultFuel*Mathf.Pow(1.03f, level);
		
		_sprite = carStatus.transform.Find("Child/Fuel/HP/MG").GetComponent<UISprite>();
		_sprite.fillAmount = 0.0f;
		_sprite2 = carStatus.transform.Find("Child/Fuel/HP/FG").GetComponent<UISprite>();
		_sprite2.fillAmount = 0.0f;
		
		_sprite1_value = _defaultFuel*Mathf.Pow(1.03f, 20)/max_fuel;
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		
		_sprite1_value = _fuel/max_fuel;
		HOTween.To(_sprite, _time, parms);
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(0.2f));
	
	}
	
	/// <summary>
	/// Draws the same bars on the upgrade panel, but without zeroing their fill, so the tweens run
	/// from the current fill after 0.1 s and 0.3 s delays. For each stat it also chooses between
	/// the up button with its cost label and the Max marker.
	/// </summary>
	public void CharStatusOfUpgrade( int carType ) {
		
		float max_demage = 200f*Mathf.Pow(1.03f,20);
		
		float max_power = 11f*Mathf.Pow(1.01f,20)-7;
		
		float max_speed = 280f*Mathf.Pow(1.01f,20) - 100;
		
		float max_fuel = 150f*Mathf.Pow(1.03f,20);
		
		float _defaultHP = 0;
		float _defaultPower = 0;
		float _defaultSpeed = 0;
		float _defaultFuel = 0;
		
		switch(carType)
		{
			case 1:
			{
				_defaultHP = 100f;
				_defaultPower = 8.5f;
				_defaultSpeed = 180f;
				_defaultFuel = 100f;
			}
			break;
			case 2:
			{
				_defaultHP = 120f;
				_defaultPower = 9f;
				_defaultSpeed = 200f;
				_defaultFuel = 110f;
			}
			break;
			case 3:
			{
				_defaultHP = 140f;
				_defaultPower = 9.5f;
				_defaultSpeed = 220f;
				_defaultFuel = 120f;
			}
			break;
			case 4:
			{
				_defaultHP = 160f;
				_defaultPower = 10f;
				_defaultSpeed = 240f;
				_defaultFuel = 130f;
			}
			break;
			case 5:
			{
				_defaultHP = 180f;
				_defaultPower = 10.5f;
				_defaultSpeed = 260f;
				_defaultFuel = 140f;
			}
			break;
			case 6:
			{
				_defaultHP = 200f;
				_defaultPower = 11f;
				_defaultSpeed = 280f;
				_defaultFuel = 150f;
				}
			break;
		}
		
		float _time = 1.5f;

		float _delay = 0.1f;

		int level = PlayerPrefs.GetInt("Car"+ carType + "Damage", 0);
		float demage = _defaultHP*Mathf.Pow(1.03f, level);
		UISprite _sprite1 = upgrade.transform.Find("Child/Damage/HP/MG").GetComponent<UISprite>();
		UISprite _sprite2 = upgrade.transform.Find("Child/Damage/HP/FG").GetComponent<UISprite>();
		
		float _sprite1_value = _defaultHP*Mathf.Pow(1.03f, 20)/max_demage;
		TweenParms parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		
		_sprite1_value = demage/max_demage;
		HOTween.To(_sprite1, _time, parms.Delay(_delay));
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(_delay + 0.2f));
		
		// Level 20 is the cap: hiding the up button is what stops further purchases, since
		// upgradeClick does not check the level itself.
		if(level >= 20)
		{
			upgrade.transform.Find("Child/Damage/up").gameObject.SetActive(false);
			
			upgrade.transform.Find("Child/Damage/Max").gameObject.SetActive(true);
			
		}else{
			upgrade.transform.Find("Child/Damage/up").gameObject.SetActive(true);
			
			upgrade.transform.Find("Child/Damage/Max").gameObject.SetActive(false);
			
			UILabel _label = upgrade.transform.Find("Child/Damage/up/text").GetComponent<UILabel>();
			int _gold = goldForUpgrade(carType, level);
			// Written without group separators because upgradeClick parses this text with
			// int.Parse directly.
			_label.text = _gold.ToString();
		}
		
		level = PlayerPrefs.GetInt("Car"+ carType + "Power", 0);
		
		float _power = _defaultPower*Mathf.Pow(1.01f, level) - 7;
		_sprite1 = upgrade.transform.Find("Child/Power/HP/MG").GetComponent<UISprite>();
		_sprite2 = upgrade.transform.Find("Child/Power/HP/FG").GetComponent<UISprite>();
		
		_sprite1_value = (_defaultPower*Mathf.Pow(1.01f, 20) - 7)/max_power;
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);		
		_sprite1_value = _power/max_power;
		HOTween.To(_sprite1, _time, parms.Delay(_delay));
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(_delay + 0.2f));
		
		if(level >= 20)
		{
			upgrade.transform.Find("Child/Power/up").gameObject.SetActive(false);
			
			upgrade.transform.Find("Child/Power/Max").gameObject.SetActive(true);
			
		}else{
			upgrade.transform.Find("Child/Power/up").gameObject.SetActive(true);
			
			upgrade.transform.Find("Child/Power/Max").gameObject.SetActive(false);
			
			upgrade.transform.Find("Child/Power/up/text").GetComponent<UILabel>().text = goldForUpgrade(carType, level).ToString();
		}
		
		
		level = PlayerPrefs.GetInt("Car"+ carType + "Speed", 0);
		
		float _speed = _defaultSpeed*Mathf.Pow(1.01f, level) - 100;
		_sprite1 = upgrade.transform.Find("Child/Speed/HP/MG").GetComponent<UISprite>();
		_sprite2 = upgrade.transform.Find("Child/Speed/HP/FG").GetComponent<UISprite>();
		
		_sprite1_value = (_defaultSpeed*Mathf.Pow(1.01f, 20) - 100)/max_speed;
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);		
		_sprite1_value = _speed/max_speed;
		HOTween.To(_sprite1, _time, parms.Delay(_delay));
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(_delay + 0.2f));
		
		if(level >= 20)
		{
			upgrade.transform.Find("Child/Speed/up").gameObject.SetActive(false);
			
			upgrade.transform.Find("Child/Speed/Max").gameObject.SetActive(true);
		}else{
			upgrade.transform.Find("Child/Speed/up").gameObject.SetActive(true);
			
			upgrade.transform.Find("Child/Speed/Max").gameObject.SetActive(false);
			
			upgrade.transform.Find("Child/Speed/up/text").GetComponent<UILabel>().text = goldForUpgrade(carType, level).ToString();
		}
		
		level = PlayerPrefs.GetInt("Car"+ carType + "Fuel", 0);
		
		float _fuel = _defaultFuel*Mathf.Pow(1.03f, level);
		_sprite1 = upgrade.transform.Find("Child/Fuel/HP/MG").GetComponent<UISprite>();
		_sprite2 = upgrade.transform.Find("Child/Fuel/HP/FG").GetComponent<UISprite>();
		
		_sprite1_value = _defaultFuel*Mathf.Pow(1.03f, 20)/max_fuel;
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		
		_sprite1_value = _fuel/max_fuel;
		HOTween.To(_sprite1, _time, parms.Delay(_delay));
		parms = new TweenParms().Prop("fillAmount", _sprite1_value);
		HOTween.To(_sprite2, _time, parms.Delay(_delay + 0.2f));
		
		if(level >= 20)
		{
			upgrade.transform.Find("Child/Fuel/up").gameObject.SetActive(false);
			
			upgrade.transform.Find("Child/Fuel/Max").gameObject.SetActive(true);
		}else{
			upgrade.transform.Find("Child/Fuel/up").gameObject.SetActive(true);
			
			upgrade.transform.Find("Child/Fuel/Max").gameObject.SetActive(false);
			
			upgrade.transform.Find("Child/Fuel/up/text").GetComponent<UILabel>().text = goldForUpgrade(carType, level).ToString();
		}
	
	}
	
	/// <summary>
	/// Cost is base × growth^level, truncated toward zero. Car 1 at level 2 gives 50 × 1.11² =
	/// 61.6, so 61. Cars outside 1..6 cost 0.
	/// </summary>
	int goldForUpgrade( int _char_num, int level )
	{
		int _gold = 0;
		switch(_char_num)
		{
		case 1:
			_gold = (int)(50f*Mathf.Pow(1.11f, level));
			break;
		case 2:
			_gold = (int)(60f*Mathf.Pow(1.12f, level));
			break;
		case 3:
			_gold = (int)(70f*Mathf.Pow(1.13f, level));
			break;
		case 4:
			_gold = (int)(80f*Mathf.Pow(1.15f, level));
			break;
		case 5:
			_gold = (int)(90f*Mathf.Pow(1.15f, level));
			break;
		case 6:
			_gold = (int)(100f*Mathf.Pow(1.15f, level));
			break;
		}
		
		return _gold;
	}
	
	void carBuy(GameObject obj)
	{
		// The commas added by ShowCarDetail are removed before parsing.
		int _price = int.Parse(lockImage.transform.Find("price/text").GetComponent<UILabel>().text.Replace(",",string.Empty));
		
		if(_price <= GameManager.Instance().GoldCount)
		{
			// Gold is taken and saved first, then the car's bit is set and saved, and only then
			// are the counter and the controls redrawn.
			GameManager.Instance().GoldCount -= _price;
			PlayerPrefs.SetInt("GoldCount", GameManager.Instance().GoldCount);
			
			// Masking with 0x1f keeps the shift within 0..31; index 2 sets bit value 4.
			GameManager.Instance().carPurchase |= 0x01 << (index & 0x1f);
			PlayerPrefs.SetInt("carPurchase", GameManager.Instance().carPurchase);
			
			gold.SetNum( GameManager.Instance().GoldCount );
			
			ShowCarDetail();
		}else{
			// The popup appears after 0.4 s rather than immediately.
			Invoke("ShowNotEnoughGold", 0.4f);
		}
	}
	
	/// <summary>
	/// obj is a stat's "up" button. Its parent's name (Damage, Power, Speed or Fuel) completes the
	/// PlayerPrefs key, e.g. "Car2Speed", whose level is raised by one before both stat displays
	/// are redrawn.
	/// </summary>
	void upgradeClick(GameObject obj)
	{
		int _price = int.Parse( obj.transform.Find("text").GetComponent<UILabel>().text );
		
		if(_price <= GameManager.Instance().GoldCount)
		{
			GameManager.Instance().GoldCount -= _price;
			PlayerPrefs.SetInt("GoldCount", GameManager.Instance().GoldCount);
			
			int _level = PlayerPrefs.GetInt("Car" + (index + 1) + obj.transform.parent.gameObject.name, 0);
			PlayerPrefs.SetInt("Car" + (index + 1) + obj.transform.parent.gameObject.name, ++_level);
			
			gold.SetNum( GameManager.Instance().GoldCount );
			
			CharStatusOfUpgrade(index + 1);
			CharStatus ( index + 1);
		}else{
			Invoke("ShowNotEnoughGold", 0.4f);
		}
	}
	
	public void ShowNotEnoughGold()
	{
		// The lookup by name stops repeated short-gold clicks from stacking more than one popup.
		if(GameObject.Find("InAppPopUp") == null)
		{
			GameObject _popup = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
			_popup.name = "InAppPopUp";
			// Placed beside the loading object under the same parent, at z -60.
			_popup.transform.parent = loading.transform.parent;
			_popup.transform.localScale = Vector3.one;
			
			Vector3 _pos = Vector3.zero;
			_pos.z = -60;
			_popup.transform.localPosition = _pos;
			
			UIPopup _MyUI = _popup.GetComponent<UIPopup>();
			_popup.transform.Find("Child/Label").GetComponent<UILabel>().text = string.Format("Not Enough Golds.\nWould you like to get more?");
			// Choosing yes closes the upgrade panel and opens the in-app panel.
			_MyUI.OnYesCallback = show_shop_Popup;
			
			_MyUI.objectdestoy = true;
		}	
	}
	public void show_shop_Popup(GameObject obj)
	{
		upgrade.SetActive(false);
		
		InApp.SetActive(true);
	}
	
	
	/// <summary>
	/// The button's parent name is parsed as a 1-based product number, so parent "2" selects
	/// PID[1]. This local index hides the field of the same name.
	/// </summary>
	public void buy_button_click(GameObject obj)
	{
		int index = int.Parse(obj.transform.parent.gameObject.name);
		
		loading.gameObject.SetActive(true);
		
		// Started by name so that StopCoroutine("InAppTimeout") in getfakeFromPhone can stop it;
		// stopping by name works only for coroutines started by name.
		StartCoroutine("InAppTimeout", 30.0f);

		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameManager.Instance().ToMobileNative("BILLING", GameManager.Instance().PID[index - 1]);

		}else{
			// Outside Android and iOS, a success reply of the form "BILLING|" + product id is fed
			// to GameManager after 2 s.
			StartCoroutine(getfakeFromPhone(2f, GameManager.Instance().PID[index - 1]));

		}
	}
	
	IEnumerator getfakeFromPhone(float delayTime, string value)
	{
		yield return new WaitForSeconds(delayTime);
		GameManager.Instance().FromNative("BILLING|" + value);
		StopCoroutine("InAppTimeout");
	}

	IEnumerator InAppTimeout(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		// If nothing stops it within 30 s, an error reply is fed to GameManager.
		GameManager.Instance().FromNative("BILLING|error");
	}

	/// <summary>
	/// Acts only while the in-app panel is visible. On "ok" it refreshes the gold counter, and on
	/// any result it hides the loading overlay.
	/// </summary>
	void updateGold(string result)
	{
		if(InApp.activeInHierarchy)
		{
			if(result == "ok")
			{
				gold.SetNum( GameManager.Instance().GoldCount );
			}
			
			loading.gameObject.SetActive(false);
		}
	}
}
