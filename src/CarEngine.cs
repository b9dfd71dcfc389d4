/*
 * A car's engine: keeps the force from setForce and pushes its Rigidbody2D along x with it each
 * physics step. On Start it hands itself to the scene's DriveController.
 */
using UnityEngine;

public class CarEngine : ControllableEngine
{
	public float force { get; private set; }

	private Rigidbody2D body;

	void Start()
	{
		body = GetComponent<Rigidbody2D>();
		DriveController driveController = FindObjectOfType<DriveController>();
		if (driveController != null)
			driveController.setEngine(this);
	}

	public override void setForce(float force)
	{
		this.force = force;
	}

	void FixedUpdate()
	{
		body.AddForce(new Vector2(force, 0));
	}
}
