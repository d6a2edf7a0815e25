/*
 * Turns keyboard, accelerometer and on-screen controls into the player car's Steer, accelerating,
 * braking and nitro settings. Start finds the CarMove tagged "Player". After that, Update mixes
 * the steering sources every frame. Once the game has started, Update also sets throttle and brake
 * and runs the nitro logic. The UI callbacks (brake, nitro and the steer slider handlers) only set
 * private fields, and Update reads those fields on its next run.
 */
using UnityEngine;

public class CarInput : MonoBehaviour
{
    public float filterSpeed = 24.0f;
    public float sensitivity = 4.0f;
    public float TimeToDoubleNitro = 3;
    public Collider GasPedalCollider;
    /// <summary>
    /// Fixed step of 1/60 used instead of the frame time. With filterSpeed 24, the tilt Lerp moves
    /// 0.4 of the way each frame, and full keyboard steer is 40/60, about 0.67.
    /// </summary>
    private const float Epsilon = 1f / 60;
    private float keyboardSpeed = 40.0f;
    private CarMove car;
    private float accelerometerCurrntX = 0f;
    private float keyboardCurrntX = 0f;
    private TouchInput touchInput = new TouchInput();
    private bool nitroRequest = false;
    private float SteerSliderValue, TouchSteerValue;
    private float nitroingTime = 0f;
    private bool NitroPressed = false;
    private struct TouchInput
    {
        public bool Throttle;
        public bool Brake;
    }
    void Start()
    {
        // Only the first CarMove tagged "Player" is kept. Later ones are ignored.
        CarMove[] carsOnMap = FindObjectsOfType<CarMove>();
        for (int i = 0; i < carsOnMap.Length; i++)
        {
            if (carsOnMap[i].CompareTag("Player"))
            {
                car = carsOnMap[i];
                break;
            }
        }
    }

    void Update()
    {
        if (GameSettings.Instance.data.steeringType == SteeringType.Tilt)
        {
            // Tilt steering smooths Input.acceleration.x scaled by sensitivity. TouchSteerValue is
            // cleared so an old slider value cannot compete with tilt.
            accelerometerCurrntX = Mathf.Lerp(accelerometerCurrntX, Input.acceleration.x * sensitivity, Epsilon * filterSpeed);
            TouchSteerValue = 0;
        }
        else
        {
            accelerometerCurrntX = 0;
        }

        // The raw axis is -1, 0 or 1, so keyboard steering reaches only about ±0.67, not full
        // lock.
        keyboardCurrntX = Input.GetAxisRaw("Horizontal") * Epsilon * keyboardSpeed;

        // The three sources are combined by MathHelper.MaxValue. CarMove.Steer then clamps the
        // result to -1..1 and scales it by speed.
        car.Steer = MathHelper.MaxValue(new float[]{ accelerometerCurrntX, keyboardCurrntX, TouchSteerValue });


        // Before the game starts, steering still works, but throttle, brake and nitro are forced
        // off and the nitro logic is skipped.
        if (!GameManager.Instance.GameStarted)
        {
            car.accelerating = false;
            car.braking = false;
            car.nitroInUse = false;
            return;
        }

        UpdateAccelerationStatus();
        car.braking = touchInput.Brake || Input.GetAxisRaw("Vertical") < 0;
        // Braking wins over throttle, even in Auto acceleration mode.
        car.accelerating = (touchInput.Throttle || Input.GetAxisRaw("Vertical") > 0 || GameSettings.Instance.data.accerationType == AccelerationType.Auto) && !car.braking;


        // nitro
        nitroRequest = nitroRequest || Input.GetKeyDown(KeyCode.LeftShift);
        // Double nitro needs nitro to be already running. It starts on a fresh press, or once the
        // button or Shift has been held longer than TimeToDoubleNitro (3 s by default). A press
        // sets nitroInUse only after this check, so the first press starts normal nitro and a
        // second press is needed for double.
        if (car.nitroInUse && !car.IsUsingDoubleNitroPower)
        {
            if (nitroRequest || (nitroingTime > TimeToDoubleNitro && (NitroPressed || Input.GetKey(KeyCode.LeftShift))))
            {
                car.UseDoubleNitroPower();
            }
            nitroingTime += Time.deltaTime;
        }
        else
        {
            nitroingTime = 0;
        }

        if (nitroRequest)
        {
            car.nitroInUse = true;
        }
        // The request is used up every frame, so one press acts only once.
        nitroRequest = false;
    }

    #region input
    public void CarThrottlePress()
    {
    }
    public void CarThrottleRelease()
    {
    }
    public void CarBrakePress()
    {
        touchInput.Brake = true;
    }
    public void CarBrakeRelease()
    {
        touchInput.Brake = false;
    }
    public void CarNitroClick()
    {
    }
    public void CarNitroPress()
    {
        nitroRequest = true;
        NitroPressed = true;
    }

    public void CarNitroRelease()
    {
        NitroPressed = false;
    }

    public void SteerSliderValueChange()
    {
        if (GameSettings.Instance.data.steeringType == SteeringType.Analog)
        {
            // Maps the slider's 0..1 to -1..1, with a dead zone of ±0.1 around the centre. For
            // example, 0.52 becomes 0.04, which is treated as 0.
            SteerSliderValue = MathHelper.ToNewRange(UIProgressBar.current.value, 0, 1, -1, 1);

            if (Mathf.Abs(SteerSliderValue) > .1)
            {
                TouchSteerValue = SteerSliderValue;
            }
            else
            {
                TouchSteerValue = 0;
            }
        }
    }

    public void SteerButtonValueChange()
    {
        if (GameSettings.Instance.data.steeringType == SteeringType.Button)
        {
            SteerSliderValue = MathHelper.ToNewRange(UIProgressBar.current.value, 0, 1, -1, 1);

            // Button mode gives only -1, 0 or +1. Beyond ±0.23 the sign is taken, so a slider
            // value of 0.8 gives 0.6, which becomes +1.
            if (Mathf.Abs(SteerSliderValue) > .23f)
            {
                TouchSteerValue = Mathf.Sign(SteerSliderValue);
            }
            else
            {
                TouchSteerValue = 0;
            }
        }
    }

    /// <summary>
    /// In Auto mode the throttle flag is left unchanged, because Update already treats Auto as
    /// accelerating. Otherwise throttle is on while any touch's ray from the UI camera hits the gas
    /// pedal collider's bounds, and the first hit is enough.
    /// </summary>
    void UpdateAccelerationStatus()
    {
        if (GameSettings.Instance.data.accerationType == AccelerationType.Auto)
        {
            return;
        }
        for (int i = 0, iLen = Input.touchCount; i < iLen; i++)
        {
            var touch = Input.GetTouch(i);
            Ray ray = UICamera.currentCamera.ScreenPointToRay(touch.position);
            if (GasPedalCollider.bounds.IntersectRay(ray))
            {
                touchInput.Throttle = true;
                return;
            }
        }
        touchInput.Throttle = false;
    }
    #endregion
}
