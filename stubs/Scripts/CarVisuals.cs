// Stand-in for the vehicle-physics package's CarVisuals: turns the front wheels' "Brake" child
// to the steering angle. The impact fields are filled from collisions in the original; the
// engine stand-in reports no collisions, so they stay zero unless set from outside.
using UnityEngine;
using System.Collections.Generic;

public class CarVisuals : MonoBehaviour
{
    public int CarNumber;
    public Vector3 localImpactVelocity;
    public Vector3 localDragVelocityDiscrete;
    public Vector3 localImpactPosition;

    public float maxSteerAngle = 30f; // degrees at full steerInput

    List<Transform> frontBrakes;
    List<float> brakeBaseAngles;

    // Found on first use, after Main has set each Brake's base angle.
    void FindFrontBrakes()
    {
        frontBrakes = new List<Transform>();
        brakeBaseAngles = new List<float>();
        CarWheel[] wheels = GetComponentsInChildren<CarWheel>();
        for (int i = 0; i < wheels.Length; i++)
        {
            Transform w = wheels[i].transform;
            if (transform.InverseTransformPoint(w.position).z > 0f)
            {
                Transform brake = w.FindChild("Brake");
                if (brake != null)
                {
                    frontBrakes.Add(brake);
                    brakeBaseAngles.Add(brake.localEulerAngles.y);
                }
            }
        }
    }

    public void UpdateCarVisuals()
    {
        if (frontBrakes == null || frontBrakes.Count == 0)
        {
            FindFrontBrakes();
        }
        CarControl control = GetComponent<CarControl>();
        float steer = (control != null) ? control.steerInput * maxSteerAngle : 0f;
        for (int i = 0; i < frontBrakes.Count; i++)
        {
            Vector3 e = frontBrakes[i].localEulerAngles;
            frontBrakes[i].localEulerAngles = new Vector3(e.x, brakeBaseAngles[i] + steer, e.z);
        }
    }
}
