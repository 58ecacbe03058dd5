// Stand-in for the vehicle-physics package's wheel component: only holds the sideways grip
// factor that Main sets per wheel (the simple model in CarControl does not use it).
using UnityEngine;

public class CarWheel : MonoBehaviour
{
    public float sidewaysForceFactor = 1f;
}
