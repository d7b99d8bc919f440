// A plain stand-in for the NGUI UI library's classes that the game uses: labels, filled sprites and
// the click listener. Nothing is drawn; the values are only kept.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = "";
	public Color color = Color.white;
}

public class UISprite : MonoBehaviour {
	public float fillAmount = 1f;
}

public class UI2DSprite : MonoBehaviour {
	public float fillAmount = 1f;
	public Sprite nextSprite;
}

// NGUI sends OnClick to a clicked object; the listener passes it on to its delegate.
public class UIEventListener : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}
