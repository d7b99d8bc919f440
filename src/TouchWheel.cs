/*
 * Turns a touch dragged around this object into a steering value. Each frame the change in the
 * touch's bearing from the object's centre is added to CurrentAngle, which is clamped to ±MaxAngle
 * and eased back to zero once released. CurrentAngle is then mapped to CurrentFloat in -1..1, with
 * its sign in CurrentInt, and the sprite is rotated to match.
 */
using UnityEngine;

public class TouchWheel : MonoBehaviour
{
	public bool UseSensitivityCurve;

	public AnimationCurve SensitivityCurve;

	public SpriteRenderer WheelTexture;

	public float MaxAngle = 105f;

	public float CenterSpeed = 5f;

	public float AlphaValue = 0.25f;

	public bool EnableAlphaOnPress = true;

	private float newAngle;

	private float previousAngle;

	private bool wheelPressed;

	public Camera CameraForUI;

	public float CurrentAngle;

	public float CurrentFloat;

	public int CurrentInt;

	private void Start()
	{
		WheelTexture = GetComponent<SpriteRenderer>();
		ChangeAlpha(IsPressed: false);
	}

	private void LateUpdate()
	{
		if (Physics.Raycast(transform.position, Vector3.back))
		{
			return;
		}
		if (CenterSpeed <= 1f)
		{
			CenterSpeed = 1f;
		}
		if (AlphaValue < 0f)
		{
			AlphaValue = 0f;
		}
		bool touched = false;
		Vector3 touchPoint = Vector3.zero;
		for (int i = 0; i < Input.touchCount; i++)
		{
			RaycastHit2D raycastHit2D = Physics2D.Raycast(CameraForUI.ScreenToWorldPoint(Convert3DPos(Input.GetTouch(i).position)), Vector2.zero);
			if (raycastHit2D.collider && raycastHit2D.transform.gameObject == gameObject)
			{
				touchPoint = CameraForUI.ScreenToWorldPoint(Convert3DPos(Input.GetTouch(i).position));
				touched = true;
				break;
			}
		}
		if (wheelPressed != touched)
		{
			// On first contact both angles start at the touch bearing, so the first drag frame
			// adds zero instead of jumping.
			if (touched)
			{
				newAngle = Angle2D(transform.position, touchPoint);
				previousAngle = newAngle;
			}
			ChangeAlpha(touched);
		}
		else if (wheelPressed)
		{
			newAngle = Angle2D(transform.position, touchPoint);
			float delta = newAngle - previousAngle;
			// Wraps the delta into -180..180 so that crossing the edge of Angle2D's range counts
			// as a small turn. For example, 170 to -170 gives -340, which becomes +20.
			if (delta > 180f)
			{
				delta -= 360f;
			}
			else if (delta < -180f)
			{
				delta += 360f;
			}
			CurrentAngle += delta;
			if (CurrentAngle > MaxAngle)
			{
				CurrentAngle = MaxAngle;
			}
			if (CurrentAngle < -MaxAngle)
			{
				CurrentAngle = -MaxAngle;
			}
			previousAngle = newAngle;
		}
		if (!wheelPressed)
		{
			// Removes CenterSpeed·deltaTime of the remaining angle each frame, then snaps below
			// 0.05 so the wheel settles at exactly 0.
			CurrentAngle = Mathf.Lerp(CurrentAngle, 0f, CenterSpeed * Time.deltaTime);
			if (Mathf.Abs(CurrentAngle) < 0.05)
			{
				CurrentAngle = 0f;
			}
		}
		if (!UseSensitivityCurve)
		{
			CurrentFloat = Mathf.Clamp(1f / MaxAngle * CurrentAngle, -1f, 1f);
		}
		else
		{
			// The curve receives the unsigned fraction of MaxAngle, so 52.5 of 105 evaluates at
			// 0.5; the sign is restored afterwards.
			CurrentFloat = SensitivityCurve.Evaluate(Mathf.Abs(CurrentAngle) / MaxAngle);
			if (CurrentAngle < 0f)
			{
				CurrentFloat *= -1f;
			}
		}
		if (CurrentFloat > 0f)
		{
			CurrentInt = 1;
		}
		else if (CurrentFloat < 0f)
		{
			CurrentInt = -1;
		}
		else
		{
			CurrentInt = 0;
		}
		// Negated so that a positive, clockwise CurrentAngle turns the sprite clockwise.
		transform.rotation = Quaternion.Euler(0f, 0f, -CurrentAngle);
	}

	public Vector2 Convert2DPos(Vector3 position)
	{
		Vector2 result = Vector2.one;
		result.x = position.x;
		result.y = position.y;
		return result;
	}

	private Vector3 Convert3DPos(Vector2 screenPosition)
	{
		Vector3 result = screenPosition;
		result.z = transform.position.z;
		return result;
	}

	public float Angle2D(Vector3 from, Vector3 to)
	{
		Vector2 direction = Direction2D(from, to);
		// Bearing is clockwise from +Y: up gives 0 and right gives 90. Results from 180 to 270 are
		// shifted by -360, so left gives -90 and down gives -180.
		float angle = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		angle += 90f;
		if (angle >= 180f && angle <= 270f)
		{
			angle -= 360f;
		}
		return angle;
	}

	public Vector2 Direction2D(Vector3 from, Vector3 to)
	{
		return Convert2DPos(to) - Convert2DPos(from);
	}

	private void ChangeAlpha(bool IsPressed)
	{
		// Also records the pressed state, which is the only place wheelPressed changes.
		wheelPressed = IsPressed;
		Color color = WheelTexture.color;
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
		WheelTexture.color = color;
	}
}
