/*
 * Base for engines driven by a signed force each frame.
 */
using UnityEngine;

public abstract class ControllableEngine : MonoBehaviour
{
    public abstract void setForce(float force);
}
