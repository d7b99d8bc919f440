// Small working stand-in for the (modified) vehicle-physics asset class CarSound, written for this
// project from its callers: gear and engine RPM from the car's speed, and the looping engine sound.
using UnityEngine;

public class CarSound : MonoBehaviour {
	public float engineRPM;
	public int currentGear;
	public AudioSource engineAudio;
	public int gears = 6;
	public float idleRPM = 800f, shiftRPM = 3000f, maxRPM = 6000f;
	CarControl car;
	PlayerController player;

	void Awake () {
		car = GetComponent<CarControl>();
		player = GetComponent<PlayerController>();
		if (engineAudio == null)
			engineAudio = gameObject.AddComponent<AudioSource>();
		engineAudio.loop = true;
		engineAudio.clip = Resources.Load("Sounds/engine", typeof(AudioClip)) as AudioClip;
	}

	void Update () {
		if (car == null)
			return;
		float kmh = Mathf.Abs(Vector3.Dot(rigidbody.velocity, transform.forward)) * 3.6f;
		float band = Mathf.Max(car.maxSpeed, 1f) / gears;
		if (car.gearInput == 0) {
			currentGear = 0;
			engineRPM = idleRPM + (maxRPM - idleRPM) * 0.5f * Mathf.Clamp01(car.motorInput);
		} else {
			// Gears split 0..maxSpeed evenly; the RPM climbs through each gear.
			int g = Mathf.Clamp((int)(kmh / band) + 1, 1, car.gearInput < 0 ? 1 : gears);
			currentGear = car.gearInput < 0 ? -1 : g;
			engineRPM = Mathf.Lerp(g > 1 ? shiftRPM : idleRPM, maxRPM, Mathf.Clamp01(kmh / band - (g - 1)));
		}
		engineAudio.pitch = 0.5f + engineRPM / maxRPM;
		// Only the player's car is heard: while it has fuel and the race is neither paused nor over
		// (the game stops it on pause, on an empty tank and at the end).
		if (player != null && !engineAudio.isPlaying && Time.timeScale > 0f && player.CurrentFuel > 0f && !(car.carMain != null && car.carMain.IsRaceFinished))
			engineAudio.Play();
	}
}
