/*
 * On every enable, HOTween either squashes local scale to 0.6 height and eases it back to full
 * size over 0.3 s, or snaps localPosition to from and eases it to to over 1 s.
 */
using UnityEngine;
using Holoville.HOTween;

public class TweenWindow : MonoBehaviour {
	
	public Vector3 from;
	public Vector3 to;
	public bool scale = true;
	
	void OnEnable()
	{
		if(scale)
		{
			Vector3 adjustInitialScale = Vector3.one;
			adjustInitialScale.y = 0.6f;
			transform.localScale = adjustInitialScale;
			
			TweenParms parms = new TweenParms().Prop("localScale", Vector3.one ).Ease(EaseType.EaseOutExpo);
			HOTween.To(transform, 0.3f, parms);
		}
		else
		{
			transform.localPosition = from;
			TweenParms parms = new TweenParms().Prop("localPosition", to ).Ease(EaseType.EaseOutQuad);
			HOTween.To(transform, 1f, parms);
		}
	}
}
