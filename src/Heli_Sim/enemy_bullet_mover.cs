/*
 * Moves a shot at speed units per second until MoveTowards lands it exactly on target, then
 * destroys it.
 */
using UnityEngine;

public class enemy_bullet_mover : MonoBehaviour
{
	public Vector3 target;
	public float speed = 60;

	void Update ()
	{
		transform.position = Vector3.MoveTowards (transform.position, target, speed * Time.deltaTime);
		if (Vector3.Distance (transform.position, target) == 0) {
			Destroy (gameObject);
		}
	}
}
