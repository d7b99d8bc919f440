/*
 * Shows the average frame rate on a label, refreshed every updateInterval seconds and coloured by
 * threshold.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	public UILabel  fpsCounter;
	public float updateInterval = 0.3f;
	
	private float accum   = 0f; 
	private int   frames  = 0; 
	private float timeleft; 
	
	void Start()
	{
		if(!fpsCounter)
		{
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
	
		timeleft = updateInterval;  
		Update();
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds up per-frame rates scaled by timeScale; with a 0.3 s interval at a steady 60 fps,
		// about 18 samples are averaged and 60.00 is shown.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			string format = System.String.Format("{0:F2}",fps);
			fpsCounter.text = format;

			// Below 30 is red, 30 up to just under 50 is yellow, and 50 or more is green.
			if(fps < 30.0f)
				fpsCounter.color = Color.red;
			else if(fps < 50.0f)
				fpsCounter.color = Color.yellow;
			else
				fpsCounter.color = Color.green;
			
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
