using UnityEngine;

public class TouchButton : MonoBehaviour
{
	private SpriteRenderer ButtonTexture;

	public Camera CameraForUI;

	public bool IsPressed;

	public bool EnableAlphaOnPress = true;

	public float AlphaValue = 0.25f;

	private void Start()
	{
		Input.multiTouchEnabled = true;
		ButtonTexture = (transform.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer);
		ChangeAlpha(ButtonTexture, IsPressed: false);
	}

	private void LateUpdate()
	{
		RaycastHit hitInfo = default(RaycastHit);
		// While any 3D collider lies behind this button along -z, the frame is skipped and
		// IsPressed keeps its last value.
		if (Physics.Raycast(base.transform.position, Vector3.back, out hitInfo))
		{
			return;
		}
		bool flag = false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			// Only a touch whose 2D hit is this object's own collider counts.
			RaycastHit2D raycastHit2D = Physics2D.Raycast(CameraForUI.ScreenToWorldPoint(Convert3DPos(Input.GetTouch(i).position)), Vector2.zero);
			if ((bool)raycastHit2D.collider && raycastHit2D.transform.gameObject == base.gameObject)
			{
				flag = true;
				break;
			}
		}
		// Alpha is rewritten only when the pressed state changes.
		if (IsPressed != flag)
		{
			IsPressed = flag;
			ChangeAlpha(ButtonTexture, IsPressed);
		}
	}

	private Vector3 Convert3DPos(Vector2 go)
	{
		Vector3 result = go;
		result.z = base.transform.position.z;
		return result;
	}

	internal void ChangeAlpha(SpriteRenderer PressedButton, bool IsPressed)
	{
		Color color = PressedButton.color;
		if (!EnableAlphaOnPress)
		{
			color.a = 1f;
		}
		else if (IsPressed)
		{
			color.a = 1f;
		}
		else
		{
			color.a = AlphaValue;
		}
		PressedButton.color = color;
	}
}
