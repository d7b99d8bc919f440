// Small working stand-in for the (modified) vehicle-physics asset class CarControl, written for this
// project from its callers: a simple car model that drives its Rigidbody (no gravity, no wheel physics).
using UnityEngine;

public class CarControl : MonoBehaviour {
	public float steerInput, motorInput, brakeInput, handbrakeInput;
	public int gearInput;
	public float maxSpeed = 180f; // km/h
	public float motorPerformancePeak = 8f; // m/s²
	public float maxSteerAngle = 35f, steerRate = 140f, wheelbase = 2.6f, brakeDecel = 12f, gripAccel = 9f;
	public CarMain carMain;
	public float movedDistance;
	public bool TCSTriggered, ABSTriggered, ESPTriggered;
	float steerAngle;

	void Start () {
		carMain = GameManager.Instance().carMain;
	}

	public float getSteerL () { return steerAngle; }
	public float getSteerR () { return steerAngle; }

	public void InitControl () {
		steerInput = motorInput = brakeInput = handbrakeInput = steerAngle = movedDistance = 0f;
		gearInput = 0;
		TCSTriggered = ABSTriggered = ESPTriggered = false;
	}

	void FixedUpdate () {
		float dt = Time.fixedDeltaTime;
		Rigidbody rb = rigidbody;
		// The wheels follow the wanted angle at steerRate degrees per second.
		steerAngle = Mathf.MoveTowards(steerAngle, Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle, steerRate * dt);
		float v = Vector3.Dot(rb.velocity, transform.forward);
		float motor = gearInput == 0 ? 0f : Mathf.Clamp01(motorInput);
		// Thrust tapers to half at the top speed (a quarter of maxSpeed in reverse).
		float m = Mathf.Max(0f, v * gearInput) / (maxSpeed / 3.6f * (gearInput < 0 ? 0.25f : 1f) + 0.1f);
		float a = Mathf.Sign(gearInput) * motorPerformancePeak * motor * Mathf.Clamp01(1f - 0.5f * m * m);
		float brake = Mathf.Clamp01(brakeInput) + 0.7f * Mathf.Clamp01(handbrakeInput);
		v = Mathf.MoveTowards(v + a * dt, 0f, (brakeDecel * brake + 0.15f + 0.0004f * v * v) * dt);
		// Bicycle model, its yaw rate capped by the tyres' grip.
		float r = steerAngle * Mathf.Deg2Rad, yaw = v * Mathf.Sin(r) / Mathf.Cos(r) / wheelbase;
		float cap = gripAccel / Mathf.Max(Mathf.Abs(v), 1f);
		TCSTriggered = motor > 0.9f && Mathf.Abs(v) < 8f;
		ABSTriggered = brake > 0.5f && Mathf.Abs(v) > 8f;
		ESPTriggered = Mathf.Abs(yaw) > cap && Mathf.Abs(v) > 10f;
		yaw = Mathf.Clamp(yaw, -cap, cap);
		// The physics step turns the car by angularVelocity and moves it by velocity, kept level.
		Vector3 f = transform.forward;
		f.y = 0f;
		rb.velocity = f.normalized * v;
		rb.angularVelocity = Vector3.up * yaw;
		movedDistance += Mathf.Abs(v) * dt;
	}
}
