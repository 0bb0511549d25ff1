/*
 * Launches the player with the configured vertical and horizontal forces and jump type whenever
 * something tagged Player enters this trigger.
 */
using UnityEngine;

public class JumpTrigger : MonoBehaviour {
	[SerializeField]
	private float verticalForce;
	[SerializeField]
	private float HorizontalForce;
	[SerializeField]
	private PlayerController.JumpType jumpType;
	
	private void OnTriggerEnter(Collider c) {
		if (c.tag ==  "Player") {
			PlayerController.Instance.Jump(verticalForce, HorizontalForce, jumpType, Vector3.zero);
		}
	}
}
