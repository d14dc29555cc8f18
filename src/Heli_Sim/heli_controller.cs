/*
 * Flies an enemy helicopter forward until it is within 20 units of a point on its own line at the
 * player's z plus 100. It then turns toward a point 10 units to the +x side of its spawn, starts
 * its weapon and moves forward at the player's speed. It is removed by damage or explode, and
 * either one adds to GameManager.heli_destroyed once.
 */
using UnityEngine;

public class heli_controller : MonoBehaviour
{
	Transform player;
	public GameObject weapon;
	bool flying;
	private int my_pos_id = -1;
	int counter = 0;
	
	bool need_rotation;
	bool is_destroyed;
	public GameObject air_strike_explosion;

	public bool is_move;
	
	float heli_speed = 5f;

	int total_health;
	public int value;
	Vector3 temp_target;
	Vector3 temp_start_target;
	// Use this for initialization
	void Start ()
	{	
		temp_start_target = new Vector3 (transform.position.x + 10, transform.position.y, transform.position.z);
		heli_speed = 5;
		flying = true;
		is_move = false;
		total_health = 100;
	}
	
	// Update is called once per frame
	void Update ()
	{
		player = GameObject.FindGameObjectWithTag ("Player").transform;

		if (flying) {
			
			// Recomputed every frame so the goal stays 100 units ahead of the player in z; Slerp
			// at 0.03 turns the helicopter gradually while it moves at 8 units per second.
			temp_target = new Vector3 (transform.position.x, transform.position.y, player.transform.position.z + 100);
			Quaternion rotation = Quaternion.LookRotation (temp_target - transform.position);
			transform.rotation = Quaternion.Slerp (transform.rotation, rotation, 0.03f);
			transform.Translate (Vector3.forward * 8 * Time.deltaTime);
			need_rotation = true;
			
		} else {
			
			
			if (need_rotation) {
				if (is_move) {

					transform.Translate (Vector3.forward * player.GetComponent<PlayerMover> ().Speed * Time.deltaTime);
				} else {
									
				
					Quaternion rotation = Quaternion.LookRotation (temp_start_target - transform.position);
					transform.rotation = Quaternion.Slerp (transform.rotation, rotation, 0.01f);
					Vector3 heading = (temp_start_target - transform.position).normalized;
					
					float dot = Vector3.Dot (heading, transform.forward);
					// A dot above 0.95 means the heading is within about 18 degrees of the start
					// target; the helicopter then starts moving and the weapon begins firing.
					if (dot > 0.95f) {
						is_move = true;
						if (weapon != null) {
							weapon.SendMessage ("start_firing");	
						}
					}
				}
			}

			// Returning here means the distance check below runs only while flying.
			return;
		}
	
		float distance = Vector3.Distance (transform.position, temp_target);
		
		if (distance < 20) {
			flying = false;
		}
		
	}

	/// <summary>
	/// Destroys at once with no explosion effect; is_destroyed stops a second count.
	/// </summary>
	public void explode(){
		if(!is_destroyed){
			print("explode");
			is_destroyed = true;
			GameManager.heli_destroyed++;
			Destroy (this.gameObject);
		}
	}

	public void damage (int damage_amount)
	{
		if (is_destroyed) {
			return;
		}
		print("damage_amount: "+damage_amount);
		print("total_health: "+total_health);
		total_health =total_health - damage_amount;
				// The test is strictly below zero, so 100 total damage leaves 0 health and the
				// helicopter survives until the next hit.
				if( total_health < 0  && !is_destroyed ){
					is_destroyed = true;
			GameManager.heli_destroyed++;
					if(air_strike_explosion != null){

						Instantiate(air_strike_explosion,transform.position,Quaternion.identity);
					}

					Destroy(this.gameObject);
		}
	}

	public void set_target_pos(){
		// Uses the player found in the last Update.
		temp_target = new Vector3 (transform.position.x, transform.position.y, player.transform.position.z - 180);
	}
}
