/*
 * Once delayTime seconds have passed after each enable, either deactivates the object or destroys
 * it, depending on NoDestoryButHide.
 */
using UnityEngine;

public class DelayDestroy : MonoBehaviour {
	public float delayTime = 2f;
	public bool NoDestoryButHide;
	void OnEnable()
	{
		if(NoDestoryButHide)
			Invoke("Hide", delayTime);
		else
			GameObject.Destroy(gameObject, delayTime);
	}
	void Hide()
	{
		gameObject.SetActive(false);
	}
}
