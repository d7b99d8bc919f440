/*
 * Makes sure GameManager exists, bounces the logo into place after 0.5 s, and moves on to the
 * "Garage" scene after 3 s or on a click. DeletePrefs wipes every saved preference and reloads
 * GameManager's values.
 */
using UnityEngine;
using Holoville.HOTween;

public class Splash : MonoBehaviour {
	
	public GameObject alluse;
	public GameObject logoText;
	public Loading loading;
	// Use this for initialization
	void Awake () {
	
		GameManager.Instance();
		
		Invoke("gotoShop", 3);
		Invoke("ShowAni",0.5f);
		
	}
	
	void ShowAni(){
		TweenParms parms = new TweenParms().Prop("localPosition",new Vector3(0, 220, -10)).Ease( EaseType.EaseOutBounce );
		HOTween.To(logoText.transform, 1, parms);
	}
	
	void gotoShop()
	{
		// The check keeps a click and the 3 s timer from both starting the load.
		if( !loading.gameObject.activeInHierarchy )
		{
			loading.NextScene = "Garage";
			loading.gameObject.SetActive(true);
		}
	}
	
	void OnClick () {
		gotoShop();
	}
	
	public void DeletePrefs(GameObject obj){
		PlayerPrefs.DeleteAll();
		GameManager.Instance().LoadPrefs();
    }
}
