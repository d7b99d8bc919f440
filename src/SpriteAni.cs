/*
 * Plays `frames` on a SpriteRenderer, or on a UI2DSprite if there is none, moving one frame each
 * time more than 1/framerate seconds have built up. At the end it either loops, or stops and fires
 * OnAniFinishedCallback, after which it can destroy the object or deactivate and rewind it so it
 * can play again.
 */
using UnityEngine;

public class SpriteAni : MonoBehaviour {
	
	
	
    public bool loop;	
    public bool destoryAfterAni=true;
    public int framerate = 10;
    public bool InVisibleAfterAni;
    public Sprite[] frames;
	 
    public delegate void OnAniFinished(GameObject g);	// 델리게이트 선언
    
	public OnAniFinished OnAniFinishedCallback;				// 델리게이트 객체

    private SpriteRenderer mUnitySprite;
	private UI2DSprite mNguiSprite;
    private int mIndex;
    private float mDelta;
	
   	private float rate;
	
   	private bool updatedone;
	
	// Use this for initialization
	void Start() {
		mUnitySprite = GetComponent<SpriteRenderer>();
		mNguiSprite = GetComponent<UI2DSprite>();
		
		// Worked out once, so changing framerate after Start has no effect on speed.
		rate = 1f / framerate;
		
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(updatedone) 
			return;
		if (frames.Length > 1 && Application.isPlaying && framerate > 0f) {
			mDelta += Time.deltaTime;

			if (rate < mDelta) {
				// Resetting to zero drops the overshoot, so at 10 fps with 0.016 s frames each
				// frame lasts 7 updates, or 0.112 s.
				mDelta = 0f;

				if (++mIndex >= frames.Length) {
					if(loop) {
						mIndex = 0;
					}
					else {
						updatedone=true;
						if(OnAniFinishedCallback != null){
							OnAniFinishedCallback(gameObject);
						}
						if(destoryAfterAni){
							Destroy(gameObject);
						}
						if(InVisibleAfterAni){
							// Clearing updatedone and rewinding lets the animation replay when the
							// object is enabled again.
							updatedone=false;
							gameObject.SetActive(false);
							mIndex=0;
						}

					}
				}

				if (mIndex < frames.Length) {
					if (mUnitySprite != null) {
						mUnitySprite.sprite = frames[mIndex];
					} else if (mNguiSprite != null) {
						mNguiSprite.nextSprite = frames[mIndex];
					}
				}
			}
		}
	}
}
