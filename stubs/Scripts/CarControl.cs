// Stand-in for the vehicle-physics package's CarControl: a simple arcade model that drives the
// car's Rigidbody from the inputs Main sets, while at least one wheel touches the ground.
using UnityEngine;

public class CarControl : MonoBehaviour
{
    public bool readUserInput;
    public int CarNumber;
    public float steerInput;
    public float motorInput;
    public float brakeInput;
    public float gearInput;
    public float maxSpeed = 40f;
    public float motorForceFactor = 1f;

    public float accelerationRate = 8f; // m/s²
    public float brakeRate = 20f; // m/s² at full brake
    public float maxTurnRate = 1.5f; // rad/s
    public float fullTurnSpeed = 10f; // m/s at which the full turn rate is reached

    WheelCollider[] wheels;

    // Wheels are added after this component, so they are looked up on first use.
    WheelCollider[] GetWheels()
    {
        if (wheels == null || wheels.Length == 0)
        {
            wheels = GetComponentsInChildren<WheelCollider>();
        }
        return wheels;
    }

    public bool AreAllWheelsGrounded()
    {
        WheelCollider[] w = GetWheels();
        if (w.Length == 0) { return false; }
        for (int i = 0; i < w.Length; i++)
        {
            if (!w[i].isGrounded) { return false; }
        }
        return true;
    }

    bool IsAnyWheelGrounded()
    {
        WheelCollider[] w = GetWheels();
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i].isGrounded) { return true; }
        }
        return false;
    }

    void FixedUpdate()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        // A car in the air gets no grip.
        if (body == null || body.isKinematic || !readUserInput || !IsAnyWheelGrounded())
        {
            return;
        }
        // Time.deltaTime is the fixed step inside FixedUpdate.
        float dt = Time.deltaTime;
        float speed = Vector3.Dot(body.velocity, transform.forward);
        if (brakeInput > 0f)
        {
            speed = Mathf.MoveTowards(speed, 0f, brakeRate * brakeInput * dt);
        }
        else
        {
            float target = gearInput * motorInput * maxSpeed * motorForceFactor;
            speed = Mathf.MoveTowards(speed, target, accelerationRate * dt);
        }
        body.velocity = transform.forward * speed;
        // Positive steerInput turns right (positive about +y); reversing flips the turn.
        float turn = steerInput * maxTurnRate * Mathf.Clamp01(Mathf.Abs(speed) / fullTurnSpeed) * Mathf.Sign(speed);
        body.angularVelocity = transform.up * turn;
    }
}
