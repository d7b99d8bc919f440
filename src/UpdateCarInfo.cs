/*
 * Drives the race HUD and pause menu. Start clears the pause flag, passes a per-map music path to
 * Bg_sound, sets a per-map distance scale and starts DisplayUI, which restarts itself every 0.02 s
 * to burn fuel by engine RPM, move the progress mark, fill and blink the fuel gauge, and refresh
 * gear, speed and needles. pauseClick freezes time and sound and opens the pause panel,
 * PauseCallback acts on that panel's buttons by object name, and OnApplicationPause opens the
 * panel when the app is backgrounded unless it or the result screen is already showing.
 */
using UnityEngine;
using System.Collections;

public class UpdateCarInfo : MonoBehaviour
{
    public CarMain carMain;
    public CarSound carSound;

    public UILabel distance;
    public UILabel gear;
    public UILabel km;

    public GameObject _pause;
    public GameObject result;
    public GameObject _option;
    public GameObject gageIcon;
    public GameObject outofFuel;


    public UI2DSprite _Gage;
    public GameObject rpm_needle;
    public GameObject kmh_needle;

    public GameObject tcs;
    public GameObject abs;
    public GameObject esp;
	
	public GameObject mark;

    public Loading loading;
	
	/// <summary>
	/// True while Blinking repeats, so InvokeRepeating is started only once.
	/// </summary>
	private bool blinkEnable = false;
	private float breakDistance;

    /// <summary>
    /// Needles turn to -(init + value * factor) degrees, e.g. 4000 rpm gives -(52.6 + 180) = -232.6
    /// and 100 km/h gives -75.
    /// </summary>
    float rpmInitAngle = 52.6f;
    float speedInitAngle = 0f;

    float speedAngleFactor = 0.75f;
    float rpmAngleFactor = 0.045f;
	
    void Start()
    {
		GameManager.Instance().gamePause = false;	
		carSound = carMain.m_Car.GetComponent<CarSound>();
		GameManager.Instance().Bg_sound("Sounds/bgm/bgm_play" + (GameManager.Instance().mapType + 1));
        StartCoroutine("DisplayUI");
        switch (GameManager.Instance().mapType)
        {
            case 0:
                breakDistance = 3000f;
                break;
            case 1:
                breakDistance = 5000f;
                break;
            case 2:
                breakDistance = 8000f;
                break;
            case 3:
                breakDistance = 10000f;
                break;
        }
    }
	
    IEnumerator DisplayUI()
    {
        yield return new WaitForSeconds(0.02f);
        distance.text = string.Format("{0}m", ((int)carMain.m_Car.movedDistance).ToString("#,##0"));

		if(carSound != null)
			carMain.playerController.CurrentFuel -= carSound.engineRPM * 0.00002f;
		if(carMain.playerController.gameObject.activeInHierarchy)
		{
			if(carMain.playerController.CurrentFuel >= 0)
			{
		        Vector3 markPos = mark.transform.localPosition;
				// The mark runs from -149 to 149 across breakDistance, e.g. 1500 m on map 0 gives
				// 0, and stays at 149 past the end.
				markPos.x = -149 + (carMain.m_Car.movedDistance / breakDistance)*298;
				if(markPos.x > 149) markPos.x = 149;
				mark.transform.localPosition = markPos;
				
				_Gage.fillAmount = carMain.playerController.CurrentFuel / carMain.playerController.UserMaxFuel;
                if (_Gage.fillAmount < 0.2f)
                {
                    if (!blinkEnable)
                    {
                        blinkEnable = true;
                        InvokeRepeating("Blinking", 0.0f, 0.5f);
                    }
                }
			}
			else
			{
				// Once fuel goes negative, blinking stops with the icon left on and the
				// out-of-fuel notice shown.
				if(blinkEnable)
				{
					blinkEnable = false;
					CancelInvoke("Blinking");
					gageIcon.SetActive(true);
					outofFuel.SetActive(true);
				}
			}
		}

        if (carSound != null)
        {
            gear.text = carSound.currentGear > 0 ? carSound.currentGear.ToString() : carSound.currentGear < 0 ? "R" : "N";
            rpm_needle.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -rpmInitAngle - carSound.engineRPM * rpmAngleFactor);
        }

        km.text = ((int)carMain.CarSpeedKm).ToString();
        kmh_needle.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -speedInitAngle - carMain.CarSpeedKm * speedAngleFactor);


        tcs.SetActive(carMain.m_Car.TCSTriggered);
        abs.SetActive(carMain.m_Car.ABSTriggered);
        esp.SetActive(carMain.m_Car.ESPTriggered);

        StartCoroutine("DisplayUI");
    }
    void Blinking()
    {
        gageIcon.SetActive(!gageIcon.activeInHierarchy);
    }

    public void pauseClick(GameObject obj)
    {
        if (!_pause.activeInHierarchy)
        {
            _pause.SetActive(true);
            // With timeScale 0 the scaled WaitForSeconds in DisplayUI no longer elapses, so the
            // HUD stops updating until resume.
            Time.timeScale = 0.0f;
			GameManager.Instance().gamePause = true;
            GameManager.Instance().BgAudio.Pause();
            GameManager.Instance().Car_SoundStop();
			GameManager.Instance().ToMobileNative("AD", "show");
        }
    }


    void PauseCallback(GameObject obj)
    {
		GameManager.Instance().ToMobileNative("AD", "hide");
		
        // The clicked button's object name picks the action; Random.Range(0, 3) == 1 shows the
        // full-screen ad one time in three.
        switch (obj.name)
        {
            case "garage":
			GameManager.Instance().ToMobileNative("AD", "show");
                    if (Random.Range(0, 3) == 1)
                    {
                        GameManager.Instance().ToMobileNative("FullAd", string.Empty);
                    }
                    Time.timeScale = 1.0f;
				// timeScale is restored before loading, and the active check keeps a second click
				// from starting another load.
				if(!loading.gameObject.activeInHierarchy)
				{
                    loading.NextScene = "Garage";
                    loading.gameObject.SetActive(true);
				}
                break;

            case "restart":
                if (Random.Range(0, 3) == 1)
                {
                    GameManager.Instance().ToMobileNative("FullAd", string.Empty);
                }
                Time.timeScale = 1.0f;
				if(!loading.gameObject.activeInHierarchy)
				{
                    loading.NextScene = "Game";
                    loading.gameObject.SetActive(true);
				}
                break;

            case "resume":
                Time.timeScale = 1.0f;
			GameManager.Instance().gamePause = false;		
                GameManager.Instance().BgAudio.Play();
                _pause.SetActive(false);
                break;

            case "option":
                _pause.SetActive(false);
                _option.SetActive(true);
                break;
        }
    }


    void OnApplicationPause(bool pause)
    {
        if (pause && !_pause.activeInHierarchy && !result.activeInHierarchy)
        {
            pauseClick(null);
        }
    }
}
