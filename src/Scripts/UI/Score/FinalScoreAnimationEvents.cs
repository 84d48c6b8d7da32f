/*
 * Relays five private, argument-free calls, none of them called in this code, to the matching
 * steps of FinalScoreController. Unity animation events can invoke such methods by name on the
 * animated object.
 */
using UnityEngine;

public class FinalScoreAnimationEvents : MonoBehaviour {
	[SerializeField]
	private FinalScoreController controller;

	private void timeAnimation() {
		controller.timeAnimation();
	}

	private void firstScoreAnimation() {
		controller.firstScoreAnimation();
	}

	private void secondScoreAnimation() {
		controller.secondScoreAnimation();
	}

	private void cupScoreAnimation() {
		controller.cupScoreAnimation();
	}

	private void animationEnded() {
		controller.animationEnded();
	}
}
