/*
 * On enable, writes the serialized offset into the attached Animator's Offset float, if there is
 * an Animator.
 */
using UnityEngine;

public class SetPrlAnimationOffset : MonoBehaviour
{
	[SerializeField] private float offset;

	private void OnEnable ()
	{
		Animator animator = GetComponent<Animator>();

		if (animator != null) animator.SetFloat("Offset", offset);
	}
}
