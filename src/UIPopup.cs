/*
 * Hooks the popup's optional yes, no and close buttons; each one closes the popup, destroying it
 * when objectdestoy is set and otherwise deactivating it, and yes also passes the popup's own
 * object to OnYesCallback.
 */
using UnityEngine;


public enum UIPopupType{
	CHAR_BUY,
	NOT_ENOUGH_GOLD,
	NOT_ENOUGH_RUBY
}

public class UIPopup : MonoBehaviour
{
    public UIPopupType popupType;
	
	public UIEventListener yesButton;
	public UIEventListener noButton;
	public UIEventListener closeButton;
	
	public GameObject target;
	
    public delegate void OnYesClick(GameObject g);
    public OnYesClick OnYesCallback = null;
	
	public bool objectdestoy = false;
	
	void Awake()
	{
		
		if(yesButton)
		{
			yesButton.onClick = onYesClicked;
		}
		
		if(noButton)
		{
			noButton.onClick = onNoClicked;
		}
		
		if(closeButton)
		{
			closeButton.onClick = onCloseClicked;
		}
	}
	
	private void onYesClicked(GameObject go)
	{
		// Closing runs before the callback, so the callback sees the popup already inactive or
		// marked for destruction.
		OnFinished();
	    if (OnYesCallback != null)
	    {
	        OnYesCallback(gameObject);           
	    }
	}
	
	private void onNoClicked(GameObject go)
	{
		OnFinished();
	}
	
	public void onCloseClicked(GameObject go)
	{
		OnFinished();
	}
	
	
	void OnFinished()
	{
		if(objectdestoy)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);        
		}
	}
}
