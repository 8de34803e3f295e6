/*
 * Reports this trigger's overlap to the player's RigidbodyFPS: grounded while anything stays
 * inside, not grounded when anything leaves.
 */
using UnityEngine;

[System.Serializable]
public class SetGrounded : MonoBehaviour
{
	public GameObject player;
	private RigidbodyFPS playerScript;

	public virtual void Start()
	{
		playerScript = (RigidbodyFPS) player.GetComponent(typeof(RigidbodyFPS));
	}

	public virtual void OnTriggerExit()
	{
		playerScript.setGrounded(false);
	}

	public virtual void OnTriggerStay()
	{
		playerScript.setGrounded(true);
	}
}
