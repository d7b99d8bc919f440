// Small working stand-in for the (modified) AI-driver asset class AIDriverController, written for this
// project from its callers: drives its car's CarControl along the waypoint path in its lane.
using UnityEngine;
using System.Collections.Generic;

public class AIDriverController : MonoBehaviour {
	public static float[] laneOffset = { -5.25f, -1.75f, 1.75f, 5.25f };
	public SplinePathWaypoints splinePathWaypoints;
	public int currentWaypoint;
	public int carLane = 1;
	public float WaypointSpeedoffset; // km/h added to baseSpeed
	public float aiSteerAngle, currentAngle;
	public float carLength = 4.5f;
	public LayerMask visibleLayers = -1;
	public float baseSpeed = 100f, passDistance = 8f, leaveBehind = 150f;
	CarControl car;

	void Awake () {
		car = GetComponent<CarControl>();
	}

	void FixedUpdate () {
		if (splinePathWaypoints == null)
			splinePathWaypoints = FindObjectOfType<SplinePathWaypoints>();
		List<Transform> path = splinePathWaypoints != null ? splinePathWaypoints.path : null;
		CarMain cm = GameManager.Instance().carMain;
		Transform player = cm != null && cm.m_Car != null ? cm.m_Car.transform : null;
		// Leaves the road when its waypoint was recycled (TileMagager sets 0), at the end of the path
		// or far behind the player, so TileMagager's pool never runs dry.
		if (path == null || currentWaypoint <= 0 || currentWaypoint >= path.Count || car == null
			|| (player != null && Vector3.Dot(transform.position - player.position, player.forward) < -leaveBehind)) {
			gameObject.SetActive(false);
			return;
		}
		Transform wp = path[currentWaypoint];
		Vector3 local = transform.InverseTransformPoint(wp.position + wp.rotation * Vector3.right * laneOffset[carLane - 1]);
		if (local.z < passDistance) {
			currentWaypoint++;
			return;
		}
		// Pure pursuit: the wheel angle that puts the car on an arc through the target.
		currentAngle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		aiSteerAngle = Mathf.Atan(2f * car.wheelbase * Mathf.Sin(currentAngle * Mathf.Deg2Rad) / local.magnitude) * Mathf.Rad2Deg;
		car.steerInput = Mathf.Clamp(aiSteerAngle / car.maxSteerAngle, -1f, 1f);
		car.gearInput = 1;
		float dv = Mathf.Max(baseSpeed + WaypointSpeedoffset, 10f) - Vector3.Dot(rigidbody.velocity, transform.forward) * 3.6f;
		car.motorInput = Mathf.Clamp01(dv / 10f);
		car.brakeInput = Mathf.Clamp01((-dv - 5f) / 20f);
	}
}
