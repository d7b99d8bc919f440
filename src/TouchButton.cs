/*
 * Tracks whether any current touch lands on this object's 2D collider, using CameraForUI to map
 * screen points into world space, and stores the result in IsPressed. The sprite's alpha is
 * rewritten only when that state flips.
 */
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
		ButtonTexture = GetComponent<SpriteRenderer>();
		ChangeAlpha(ButtonTexture, IsPressed: false);
	}

	private void LateUpdate()
	{
		// Any 3D collider hit along negative Z from the object's position skips the frame, so
		// IsPressed and alpha stay as they were.
		if (Physics.Raycast(transform.position, Vector3.back))
		{
			return;
		}
		bool touched = false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			RaycastHit2D raycastHit2D = Physics2D.Raycast(CameraForUI.ScreenToWorldPoint(Convert3DPos(Input.GetTouch(i).position)), Vector2.zero);
			if (raycastHit2D.collider && raycastHit2D.transform.gameObject == gameObject)
			{
				touched = true;
				break;
			}
		}
		if (IsPressed != touched)
		{
			IsPressed = touched;
			ChangeAlpha(ButtonTexture, IsPressed);
		}
	}

	private Vector3 Convert3DPos(Vector2 screenPosition)
	{
		Vector3 result = screenPosition;
		result.z = transform.position.z;
		return result;
	}

	/// <summary>
	/// Alpha is 1 when pressed or when the effect is disabled; otherwise it is AlphaValue, so 0.25
	/// by default while released.
	/// </summary>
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
