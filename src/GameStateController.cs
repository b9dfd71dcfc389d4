/*
 * Decides the level from the characters that register with it on Start: lost as soon as a
 * failable character is Failed, won once every satisfy character is Satisfy (and idle where its
 * idleCondition is set). The outcome is decided once and goes out through onWin or onLose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameStateController : MonoBehaviour
{
	public UnityEvent onWin = new UnityEvent();
	public UnityEvent onLose = new UnityEvent();

	private List<CharacterInterface> satisfyCharacters = new List<CharacterInterface>();
	private List<CharacterInterface> failableCharacters = new List<CharacterInterface>();
	private bool decided;

	public void addAsSatisfyCharacter(CharacterInterface character)
	{
		satisfyCharacters.Add(character);
	}

	public void addAsFailableCharacter(CharacterInterface character)
	{
		failableCharacters.Add(character);
	}

	void Update()
	{
		if (decided)
			return;

		if (failableCharacters.Exists(c => c.collisionStatus == CharacterInterface.CharacterStatus.Failed))
		{
			decided = true;
			onLose.Invoke();
		}
		else if (satisfyCharacters.Count > 0 && satisfyCharacters.TrueForAll(c => c.collisionStatus == CharacterInterface.CharacterStatus.Satisfy && (!c.idleCondition || c.isIdle())))
		{
			decided = true;
			onWin.Invoke();
		}
	}
}
