/*
 * Drives an Animator bool named animCondition that is true while any hunter-tagged object collides
 * with this goal, or while the hunter last seen in its trigger reports Satisfy. Collisions keep a
 * running count, trigger stay events overwrite a flag, and a hunter leaving the trigger clears it.
 * The bool is set only when the combined result changes.
 */
using UnityEngine;

public class GoalController : MonoBehaviour
{
	public string animCondition;

	public string[] hunterTags;

	private Animator anim;

	/// <summary>
	/// Hunters currently colliding; enter and exit events keep it balanced.
	/// </summary>
	private int huntedCount = 0;
	private bool inTrigger = false;
	private bool isGoaled;

	private void Start()
	{
		anim = GetComponent<Animator>();
	}

	private void Update()
	{
	}

	protected void OnCollisionEnter2D(Collision2D collision)
	{
		if (UniversalFunc.isExist(collision.transform.tag, hunterTags))
			huntedCount++;

		updateAnimation();
	}

	protected void OnCollisionExit2D(Collision2D collision)
	{
		if (UniversalFunc.isExist(collision.transform.tag, hunterTags))
			huntedCount--;

		updateAnimation();
	}

	protected void OnTriggerStay2D(Collider2D other)
	{
		_OnTriggerStay2D(other);
	}

	protected void OnTriggerExit2D(Collider2D other)
	{
		if (UniversalFunc.isExist(other.transform.tag, hunterTags))
		{
			inTrigger = false;
			updateAnimation();
		}
	}

	private void _OnTriggerStay2D(Collider2D other)
	{
		// Starts false, so a hunter without CharacterInterface or not in Satisfy clears the
		// trigger flag.
		bool inTrigger = false;
		// Non-hunter triggers return without touching any state.
		if (UniversalFunc.isExist(other.transform.tag, hunterTags))
		{
			CharacterInterface character = other.transform.GetComponent<CharacterInterface>();
			if (character != null)
			{
				inTrigger = character.collisionStatus == CharacterInterface.CharacterStatus.Satisfy;
			}
		}
		else
			return;

		this.inTrigger = inTrigger;
		updateAnimation();
	}

	private void updateAnimation()
	{
		bool goaled = inTrigger || huntedCount > 0;

		// Example: two hunters collide, then one leaves; the count of 1 keeps the result true and
		// SetBool is not called.
		if (isGoaled != goaled)
		{
			isGoaled = !isGoaled;

			anim.SetBool(animCondition, isGoaled);
		}
	}
}
