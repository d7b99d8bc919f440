using UnityEngine;

/// <summary>
/// The options panel: chooses the race controls (GameManager.controlType) and closes itself.
/// </summary>
public class Option : MonoBehaviour {
	// Optional marks for control types 0..2; the chosen one is shown.
	public GameObject[] marks;
	
	// Optional panel shown again on close, e.g. the pause menu during a race.
	public GameObject returnTo;
	
	void OnEnable()
	{
		ShowMarks();
	}
	
	void btnClick( GameObject obj)
	{
		switch(obj.name)
		{
		case "Buttons":
			SetControlType(0);
			break;
		case "Tilt":
			SetControlType(1);
			break;
		case "Wheel":
			SetControlType(2);
			break;
		case "Close":
			gameObject.SetActive(false);
			if(returnTo != null)
				returnTo.SetActive(true);
			break;
		}
	}
	
	void SetControlType(int type)
	{
		GameManager.Instance().controlType = type;
		PlayerPrefs.SetInt("controlType", type);
		
		// During a race the right controls show at once.
		if(GameManager.Instance().carMain != null)
			GameManager.Instance().carMain.upDateContolType();
		
		ShowMarks();
	}
	
	void ShowMarks()
	{
		if(marks == null)
			return;
		for(int i = 0; i < marks.Length; i++)
		{
			if(marks[i] != null)
				marks[i].SetActive(i == GameManager.Instance().controlType);
		}
	}
}
