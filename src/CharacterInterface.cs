/*
 * Tracks whether a physics character currently satisfies a goal (touching or inside a goal-tagged
 * object) or has failed (touching or inside a break-tagged one), exposing the result as
 * collisionStatus. On Start it registers with a GameStateController or Map3_GameStateController
 * found under its Canvas ancestor: as satisfiable if it has goal tags, and as failable if it has
 * break tags. Collisions set the status on contact. Triggers either behave the same way, or, with
 * triggerInside set, re-test bounding-box containment on every stay and exit. isIdle reports rest
 * with speed hysteresis.
 */
using UnityEngine;

public class CharacterInterface : MonoBehaviour
{
	public enum CharacterStatus
	{
		Normal,
		Satisfy,
		Failed
	}

	/// <summary>
	/// When true, status comes from the containment test on trigger stay and exit; when false,
	/// triggers act like collisions.
	/// </summary>
	public bool triggerInside = true;
	/// <summary>
	/// Margin in world units added on every side of the enclosing box before the containment test.
	/// </summary>
	public float broaden;
	public string[] goalTags;
	public string[] breakTags;
	/**
     * Class sẽ dừng di chuyển khi thỏa này
     */
	public bool idleCondition;

	/// <summary>
	/// Kept between calls, so speeds between 0.5 and 3 keep the previous answer.
	/// </summary>
	private bool isIdling = true;

	// MonoBehaviour

	[System.NonSerialized]
	public CharacterStatus collisionStatus;

	private Rigidbody2D rigidBody2D;


	protected void Start()
	{
		rigidBody2D = GetComponent<Rigidbody2D>();

		// Searching from the Canvas ancestor limits registration to controllers in this
		// character's own UI tree.
		GameStateController gameStateController = UniGOFunc.getParent(transform, typeof(Canvas)).GetComponentInChildren<GameStateController>();
		if (gameStateController != null)
		{
			if (goalTags != null && goalTags.Length != 0)
				gameStateController.addAsSatisfyCharacter(this);
			if (breakTags != null && breakTags.Length != 0)
				gameStateController.addAsFailableCharacter(this);
		}

		// Multi Mode Scene
		Map3_GameStateController multiGameStateController = UniGOFunc.getParent(transform, typeof(Canvas)).GetComponentInChildren<Map3_GameStateController>();
		if (multiGameStateController != null)
		{
			if (goalTags != null && goalTags.Length != 0)
				multiGameStateController.addAsSatisfyCharacter(this);
			if (breakTags != null && breakTags.Length != 0)
				multiGameStateController.addAsFailableCharacter(this);
		}
	}

	protected void OnCollisionEnter2D(Collision2D collision)
	{
		// Once Failed, collision events no longer change the status.
		if (collisionStatus == CharacterStatus.Failed)
			return;

		if (UniversalFunc.isExist(collision.transform.tag, goalTags))
			collisionStatus = CharacterStatus.Satisfy;

		// The break check runs after the goal check, so an object matching both lists leaves the
		// character Failed.
		if (UniversalFunc.isExist(collision.transform.tag, breakTags))
			collisionStatus = CharacterStatus.Failed;
	}

	protected void OnCollisionExit2D(Collision2D collision)
	{
		if (collisionStatus == CharacterStatus.Failed)
			return;

		if (UniversalFunc.isExist(collision.transform.tag, goalTags))
			collisionStatus = CharacterStatus.Normal;
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (!triggerInside)
		{
			if (collisionStatus == CharacterStatus.Failed)
				return;

			if (UniversalFunc.isExist(collision.transform.tag, goalTags))
				collisionStatus = CharacterStatus.Satisfy;

			if (UniversalFunc.isExist(collision.transform.tag, breakTags))
				collisionStatus = CharacterStatus.Failed;
		}
	}

	protected void OnTriggerStay2D(Collider2D other)
	{
		if (triggerInside)
		{
			_OnTriggerStay2D(other);
		}
	}

	protected void OnTriggerExit2D(Collider2D other)
	{
		if (triggerInside)
		{
			// Exit re-runs the containment test, so a character whose box is still within the goal
			// stays Satisfy.
			_OnTriggerStay2D(other);
		}
		else
		{
			if (collisionStatus == CharacterStatus.Failed)
				return;

			if (UniversalFunc.isExist(other.transform.tag, goalTags))
				collisionStatus = CharacterStatus.Normal;
		}
	}

	/// <summary>
	/// Goal tags win over break tags; leaving a goal box resets to Normal, but leaving a break box
	/// changes nothing.
	/// </summary>
	protected void _OnTriggerStay2D(Collider2D other)
	{
		if (UniversalFunc.isExist(other.transform.tag, goalTags))
		{
			if (isInside(other.transform))
			{
				// Inside
				collisionStatus = CharacterStatus.Satisfy;
			}
			else
			{
				// Outside
				collisionStatus = CharacterStatus.Normal;
			}
		}
		else if (UniversalFunc.isExist(other.transform.tag, breakTags))
		{
			if (isInside(other.transform))
			{
				// Inside
				collisionStatus = CharacterStatus.Failed;
			}
		}
	}

	protected bool isInside(Transform otherTransform)
	{
		// True when either box lies inside the other, each widened by broaden.
		Line ownBound = collidersBound(transform);
		Line otherBound = collidersBound(otherTransform);

		return isInside(ownBound, otherBound) || isInside(otherBound, ownBound);
	}

	/// <summary>
	/// Union of every Collider2D's bounds, e.g. (0,0)-(1,1) and (2,-1)-(3,0) give (0,-1)-(3,1);
	/// null when there are no colliders.
	/// </summary>
	private Line collidersBound(Transform transform)
	{
		Vector2 p1 = new Vector2(0, 0);
		Vector2 p2 = new Vector2(0, 0);
		Collider2D[] colliders = transform.GetComponents<Collider2D>();
		bool first = true;
		foreach (Collider2D coll in colliders)
		{
			if (first)
			{
				p1 = coll.bounds.min;
				p2 = coll.bounds.max;
				first = false;
			}
			else
			{
				p1.x = Mathf.Min(p1.x, coll.bounds.min.x);
				p1.y = Mathf.Min(p1.y, coll.bounds.min.y);
				p2.x = Mathf.Max(p2.x, coll.bounds.max.x);
				p2.y = Mathf.Max(p2.y, coll.bounds.max.y);
			}
		}

		if (first)
			return null;

		return new Line(p1, p2);
	}

	/// <summary>
	/// Example: broaden 0.1 turns (0,0)-(2,2) into (-0.1,-0.1)-(2.1,2.1), which contains
	/// (0,0)-(2.05,1).
	/// </summary>
	private bool isInside(Line innerBound, Line outerBound)
	{
		outerBound.p1.x -= broaden;
		outerBound.p1.y -= broaden;
		outerBound.p2.x += broaden;
		outerBound.p2.y += broaden;

		return innerBound.p1.x >= outerBound.p1.x && innerBound.p1.y >= outerBound.p1.y && innerBound.p2.x < outerBound.p2.x && innerBound.p2.y < outerBound.p2.y;
	}

	public bool isIdle()
	{
		// A character without a Rigidbody2D always counts as idle.
		if (rigidBody2D == null)
			return true;

		// Hysteresis: a speed of 1 after resting stays idle, and after moving fast stays moving.
		if (rigidBody2D.velocity.magnitude < 0.5f)
			isIdling = true;
		else if (rigidBody2D.velocity.magnitude > 3)
			isIdling = false;

		return isIdling;
	}
}
