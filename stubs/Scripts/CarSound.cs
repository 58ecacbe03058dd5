// Stand-in for the vehicle-physics package's CarSound: an engine loop whose pitch follows the
// forward speed, and a skid sound while the car slides sideways. BodyImpactAudio is kept for
// Main but unused, as the engine stand-in reports no collisions.
using UnityEngine;

public class CarSound : MonoBehaviour
{
    public int CarNumber;
    public AudioClip BodyImpactAudio;
    public AudioSource EngineAudio;
    public AudioSource SkidAudio;

    public float minPitch = 0.5f;
    public float pitchRange = 1.5f; // added at full speed
    public float skidThreshold = 2f; // sideways m/s

    public void UpdateCarSound()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        CarControl control = GetComponent<CarControl>();
        Vector3 velocity = (body != null) ? body.velocity : Vector3.zero;

        if (EngineAudio != null)
        {
            if (!EngineAudio.isPlaying)
            {
                EngineAudio.Play();
            }
            float maxSpeed = (control != null && control.maxSpeed > 0f) ? control.maxSpeed : 1f;
            float forwardSpeed = Mathf.Abs(Vector3.Dot(velocity, transform.forward));
            EngineAudio.pitch = Mathf.Clamp(minPitch + pitchRange * forwardSpeed / maxSpeed, minPitch, minPitch + pitchRange);
        }

        if (SkidAudio != null)
        {
            bool sliding = Mathf.Abs(Vector3.Dot(velocity, transform.right)) > skidThreshold;
            if (sliding && !SkidAudio.isPlaying)
            {
                SkidAudio.Play();
            }
            else if (!sliding && SkidAudio.isPlaying)
            {
                SkidAudio.Stop();
            }
        }
    }
}
