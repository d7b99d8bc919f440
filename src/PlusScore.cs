/*
 * Fades and lifts a pooled floating score label each time it is enabled: after 0.3 seconds it
 * lowers alpha by 0.08 per physics step, 13 steps in all, while raising the parent 0.02 units each
 * step, then deactivates the parent so the pool can reuse it.
 */
using UnityEngine;
using System.Collections;

public class PlusScore : MonoBehaviour {
	
	private UILabel scoreNum;
	
	private float ScoreDelay = 0.3f;
	
	void Awake() {
		scoreNum = transform.GetComponent<UILabel>();
	}
	
	void OnEnable()
	{
		StartCoroutine("DisplayScore");
		scoreNum.color = new Color(scoreNum.color.r, scoreNum.color.g, scoreNum.color.b, 1);
	}

	void OnDisable()
	{
		StopCoroutine("DisplayScore");
	}
	

	IEnumerator DisplayScore() {
		yield return new WaitForSeconds(ScoreDelay);
		
		float alpha = 1.0f;
		while (alpha >= 0) {

			scoreNum.color = new Color(scoreNum.color.r, scoreNum.color.g, scoreNum.color.b, alpha);
			
			Vector3 pos = transform.parent.position;
			pos.y += 0.02f;
			transform.parent.position = pos;
			
			yield return new WaitForFixedUpdate ();
			alpha -= 0.08f;
		}
		
		transform.parent.gameObject.SetActive(false);
	}

}
