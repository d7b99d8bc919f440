using UnityEngine;

/// <summary>
/// The loading screen: enabling it loads NextScene; with NextScene empty it is only a busy screen.
/// </summary>
public class Loading : MonoBehaviour {
	public string NextScene;
	
	void OnEnable()
	{
		if(!string.IsNullOrEmpty(NextScene))
			Application.LoadLevel(NextScene);
	}
}
