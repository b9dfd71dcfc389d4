/*
 * Base for input controllers that receive the ControllableEngine to drive.
 */
using UnityEngine;

public abstract class DriveController : MonoBehaviour
{
    public abstract void setEngine(ControllableEngine engine);
}
