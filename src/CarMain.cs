/*
 * Drives the player car each frame by turning on-screen buttons, a touch wheel or device tilt into
 * steer, motor, brake and gear inputs on a CarControl. Awake registers this object with the
 * GameManager, lays out the controls for the chosen control type and starts a three-second
 * traffic-light countdown. Input stays at zero until that countdown sets IsRaceStarted, and again
 * once gameOver sets IsRaceFinished. Update converts rigidbody speed to km/h, then readUserInput
 * limits speed around m_Car.maxSpeed and GetInput applies gear logic; an empty fuel tank always
 * cuts the motor.
 */
using UnityEngine;
using System.Collections;

public class CarMain : MonoBehaviour {
    public SplinePathWaypoints splinePathWaypoints;
    public TouchWheel _TouchWheel;
    public TouchButton _Throttle;
    public TouchButton _Brake;
    public TouchButton _Left;
    public TouchButton _Right;
    public Skidmarks m_skidmarks;
    public CarControl m_Car;
    public PlayerController playerController;
    public GameObject carExplosion;
    public GameObject carFire;
    public GameObject carPlusScore;
    public GameObject carSparks;
    public GameObject outoffuel;
    public GameObject Red;
    public GameObject Yellow;
    public GameObject Green;
    public GameObject result;
    public bool IsRaceStarted;
    public bool IsRaceFinished;
    public float startTime;
    public float endTime;
    public float CarSpeedKm;
    public float speedPercent;
    private bool m_brakeRelease;
    public bool reverseRequiresStop = true;
    private int countdown_timer = 2;
    /// <summary>
    /// Compared with squared forward speed when reverseRequiresStop is set (0.2 is about 0.45 m/s),
    /// but with raw speed and pedal values otherwise.
    /// </summary>
    private static float GEARSPEEDMIN = 0.2f;
    private void Awake() {
        GameManager.Instance().ToMobileNative("AD", "hide");
        GameManager.Instance().carMain = this;
        upDateContolType();
        StartCoroutine("CountDownForGameStart");
    }
    private void Start() {
        playerController = m_Car.GetComponent<PlayerController>();
    }
    private void Update() {
        // Metres per second times 3.6 gives km/h, rounded to a whole number; 20 m/s becomes 72.
        CarSpeedKm = Mathf.Round(m_Car.rigidbody.velocity.magnitude * 3.6f);
        // 300 km/h maps to 1, so 72 km/h gives 0.24; the clamp keeps a stationary car at 0.1.
        speedPercent = CarSpeedKm / 300f;
        speedPercent = Mathf.Clamp(speedPercent, 0.1f, 1f);
        readUserInput();
    }
    /// <summary>
    /// Control type 1 (tilt) hides both steering buttons and the wheel and moves the brake to x
    /// -544; 0 shows the left and right buttons; any other value shows the wheel. Only the brake's
    /// x changes.
    /// </summary>
    public void upDateContolType() {
        Vector3 brakePosition = _Brake.transform.localPosition;
        if (GameManager.Instance().controlType == 1) {
            _Left.transform.gameObject.SetActive(false);
            _Right.transform.gameObject.SetActive(false);
            _TouchWheel.transform.gameObject.SetActive(false);
            brakePosition.x = -544f;
        } else if (GameManager.Instance().controlType == 0) {
            _Left.transform.gameObject.SetActive(true);
            _Right.transform.gameObject.SetActive(true);
            _TouchWheel.transform.gameObject.SetActive(false);
            brakePosition.x = 384f;
        } else {
            _TouchWheel.transform.gameObject.SetActive(true);
            _Left.transform.gameObject.SetActive(false);
            _Right.transform.gameObject.SetActive(false);
            brakePosition.x = 384f;
        }
        _Brake.transform.localPosition = brakePosition;
    }
    public void readUserInput() {
        bool overSpeed = false;
        // Input is read at every speed. Above maxSpeed + 10 the car is forced to full brake. Between
        // maxSpeed and maxSpeed + 10 only the motor is cut, so it coasts.
        if (CarSpeedKm > m_Car.maxSpeed + 10f) {
            overSpeed = true;
        } else {
            overSpeed = false;
            m_Car.brakeInput = 0f;
        }
        if (!overSpeed) {
            if (CarSpeedKm < m_Car.maxSpeed) {
                GetInput();
            } else {
                GetInput();
                // With maxSpeed 100, at 105 km/h the motor is cut but steering and brake still
                // work; above 110 the brake is forced full on.
                m_Car.motorInput = 0f;
            }
        } else {
            GetInput();
            m_Car.motorInput = 0f;
            m_Car.brakeInput = 1f;
        }
    }
    /// <summary>
    /// Red lights at once, yellow and the start sound after one second, green after two, and all
    /// clear after three, when the HP bar appears and input unlocks.
    /// </summary>
    private IEnumerator CountDownForGameStart() {
        Red.SetActive(true);
        yield return new WaitForSeconds(1f);
        countdown_timer--;
        Yellow.SetActive(true);
        GameManager.Instance().Effect_sound("Sounds/bt_gamestart");
        yield return new WaitForSeconds(1f);
        countdown_timer--;
        Green.SetActive(true);
        yield return new WaitForSeconds(1f);
        countdown_timer--;
        Green.SetActive(false);
        Yellow.SetActive(false);
        Red.SetActive(false);
        playerController.hpBar.transform.gameObject.SetActive(true);
        CancelInvoke("CountDownForGameStart");
        IsRaceStarted = true;
        // Paired with endTime, which gameOver records.
        startTime = Time.time;
    }
    /// <summary>
    /// Setting IsRaceFinished makes GetInput drop steer, throttle and brake to zero from the next
    /// frame.
    /// </summary>
    public void gameOver() {
        endTime = Time.time;
        IsRaceFinished = true;
        GameManager.Instance().ToMobileNative("AD", "show");
        result.SetActive(true);
    }
    private void GetInput() {
        float steer = 0f;
        float throttle = 0f;
        float brake = 0f;
        float handbrake = 0f;
        // Before the start or after the finish the gear logic below still runs, but with all
        // pedals at zero.
        if (IsRaceStarted && !IsRaceFinished) {
            if (GameManager.Instance().controlType == 2) {
                steer = _TouchWheel.CurrentFloat;
            } else if (GameManager.Instance().controlType == 0) {
                if (_Left.IsPressed) {
                    steer = -1f;
                } else if (_Right.IsPressed) {
                    steer = 1f;
                }
            } else if (GameManager.Instance().controlType == 1) {
                // Tilt is scaled by 0.6, so a reading of 1 gives 0.6 steer.
                steer = Input.acceleration.x * 0.6f;
            }
            // Brake wins when both buttons are held, so throttle and brake are never both 1.
            if (_Brake.IsPressed) {
                brake = 1f;
            } else if (_Throttle.IsPressed) {
                throttle = 1f;
            }
        }
        // With buttons, a held direction ramps steerInput by 1 per second; at 60 fps that adds
        // about 0.017 a frame, reaching full lock in one second. If getSteerR (or getSteerL) shows
        // the wheels on the other side, steer jumps straight to full lock. Releasing leaves steer
        // at 0, so the wheel snaps to centre.
        if (GameManager.Instance().controlType == 0) {
            if (steer < 0f) {
                if (m_Car.getSteerR() > 0f) {
                    steer = -1f;
                } else {
                    steer = m_Car.steerInput - Time.deltaTime * 1f;
                }
            } else if (steer > 0f) {
                if (m_Car.getSteerL() < 0f) {
                    steer = 1f;
                } else {
                    steer = m_Car.steerInput + Time.deltaTime * 1f;
                }
            }
        } else if (GameManager.Instance().controlType == 1) {
            if (steer < 0f) {
                if (m_Car.getSteerR() > 0f) {
                    steer = -1f;
                }
            } else if (steer > 0f && m_Car.getSteerL() < 0f) {
                steer = 1f;
            }
        }
        steer = Mathf.Clamp(steer, -1f, 1f);
        float forwardSpeed = Vector3.Dot(m_Car.rigidbody.velocity, m_Car.transform.forward);
        float sidewaysSpeed = Vector3.Dot(m_Car.rigidbody.velocity, m_Car.transform.right);
        float angularSpeed = m_Car.rigidbody.angularVelocity.magnitude;
        float forwardSpeedSqr = forwardSpeed * forwardSpeed;
        // Sideways speed is squared in place so it can be compared like forwardSpeedSqr.
        sidewaysSpeed *= sidewaysSpeed;
        float motor = 0f;
        float brakeForce = 0f;
        // Once the car is nearly stopped with no pedal held, m_brakeRelease is armed and the gear
        // goes to neutral. Then brake at rest selects reverse and throttle selects forward. While
        // moving without sliding or spinning, either pedal sets the gear to match the direction of
        // travel.
        if (reverseRequiresStop) {
            if (forwardSpeedSqr < GEARSPEEDMIN && throttle == 0f && brake == 0f) {
                m_brakeRelease = true;
                m_Car.gearInput = 0;
            }
            if (m_brakeRelease) {
                if (forwardSpeedSqr < GEARSPEEDMIN) {
                    if (brake > 0f) {
                        m_Car.gearInput = -1;
                    }
                    if (throttle > 0f) {
                        m_Car.gearInput = 1;
                    }
                } else if (sidewaysSpeed < GEARSPEEDMIN && angularSpeed < GEARSPEEDMIN) {
                    if (forwardSpeed > 0f && m_Car.gearInput <= 0) {
                        if (throttle > 0f || brake > 0f) {
                            m_Car.gearInput = 1;
                        }
                    }
                    if (forwardSpeed < 0f && m_Car.gearInput >= 0) {
                        if (throttle > 0f || brake > 0f) {
                            m_Car.gearInput = -1;
                        }
                    }
                }
            }
            // In reverse the pedals swap roles: brake drives the car backwards and throttle brakes
            // it.
            if (m_Car.gearInput < 0) {
                motor = brake;
                brakeForce = throttle;
            } else {
                motor = throttle;
                brakeForce = brake;
            }
            // Any braking disarms m_brakeRelease, so the gear cannot change until the car stops
            // again with pedals released.
            if (brakeForce > 0f) {
                m_brakeRelease = false;
            }
        } else {
            // Without the stop rule, moving forward faster than 0.2 keeps first gear. At or below
            // that, a brake press engages reverse and drives backwards, and a throttle press
            // drives forward.
            if (forwardSpeed > GEARSPEEDMIN) {
                m_Car.gearInput = 1;
                motor = throttle;
                brakeForce = brake;
            } else if (forwardSpeed <= GEARSPEEDMIN && brake > GEARSPEEDMIN) {
                m_Car.gearInput = -1;
                motor = brake;
                brakeForce = 0f;
            } else if (throttle > GEARSPEEDMIN && brake <= 0f) {
                m_Car.gearInput = 1;
                motor = throttle;
                brakeForce = 0f;
            } else if (throttle > GEARSPEEDMIN) {
                m_Car.gearInput = 1;
            } else if (brake > GEARSPEEDMIN) {
                m_Car.gearInput = -1;
            } else {
                m_Car.gearInput = 0;
            }
            m_brakeRelease = false;
        }
        m_Car.steerInput = steer;
        // Fuel at or below zero stops the car sound and cuts the motor after every gear choice,
        // but brake and steering still apply.
        if (playerController.CurrentFuel <= 0f) {
            GameManager.Instance().Car_SoundStop();
            motor = 0f;
        }
        m_Car.motorInput = motor;
        m_Car.brakeInput = brakeForce;
        // handbrake is never set above zero here.
        m_Car.handbrakeInput = handbrake;
    }
    /// <summary>
    /// Keeps the speed but points all of it along the car's forward axis and clears spin; a
    /// velocity of (3,0,4) becomes 5 m/s straight ahead.
    /// </summary>
    private void makeStraight() {
        Vector3 velocity = m_Car.transform.rigidbody.velocity;
        m_Car.transform.rigidbody.velocity = Vector3.zero;
        m_Car.transform.rigidbody.angularVelocity = Vector3.zero;
        m_Car.transform.rigidbody.AddForce(m_Car.transform.forward * velocity.magnitude, ForceMode.VelocityChange);
    }
}
