/*
 * A do-nothing ICharacter, used when an actor has no real character, so calls to it need no null
 * checks.
 */
using UnityEngine;

namespace Main
{
	public class EmptyCharacter : ICharacter
	{
		public EmptyCharacter ()
		{
		}

		public void Play (int motionCode, int expressionCode)
		{
		}

		public void LipSync (AudioSource source)
		{
		}
	}
}
