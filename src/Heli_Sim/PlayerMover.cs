/*
 * Moves its object along its own facing by Speed units per second.
 */
using UnityEngine;

public class PlayerMover : MonoBehaviour
{
	public float Speed;

	void Update ()
	{
		transform.Translate (Vector3.forward * Speed * Time.deltaTime);
	}
}
