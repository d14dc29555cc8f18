/*
 * Aims a turret at the player every frame and fires enemy bullets or rockets at a fixed interval
 * once the player is within min_distance or start_firing is called. A weapon with has_rocket flips
 * a coin at start and after each burst to choose between bullets at the configured fire_rate and a
 * rocket every 3 seconds. Firing pauses while the InGameGUI Mode is non-zero.
 */
using UnityEngine;

public class enemy_weapon_controller : MonoBehaviour
{
	public float fire_rate=0.04f;
	public float min_distance;
	public GameObject bullet_prefab;
	public Transform bullet_pos;
	Transform player;
	Vector3 player_pos;
	int counter= 0;
	bool can_fire;
	float next_fire_time;

	public bool has_rocket;
	public GameObject rocket_prefab;

	float simple_fire_rate;
	float rocket_fire_rate;
	bool fire_rocket_on = false;
	int number_of_fire = 0;
	InGameGUI gui_script;
	// Use this for initialization
	void Start ()
	{
		if (has_rocket) {

			// simple_fire_rate keeps the inspector rate so can_fire_change can switch back to it.
			simple_fire_rate = fire_rate;
			rocket_fire_rate = 3;
			
			int random = UnityEngine.Random.Range (0, 2);
			
			switch (random) {
			
			case 0:
				fire_rocket_on = false;
				fire_rate = simple_fire_rate;
				break;

			case 1:
				fire_rocket_on = true;
				fire_rate = rocket_fire_rate;
				break;

			}
		}

		gui_script = GameObject.FindGameObjectWithTag ("ingamegui").GetComponent<InGameGUI> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(gui_script.Mode != 0) return;
		player = GameObject.FindGameObjectWithTag ("Player").transform;
		
		player_pos = player.position;	
		
		transform.LookAt (player_pos);
		
		if (!can_fire) {
			
			// Distance from the weapon's root object is checked only every fifth frame; once in
			// range, can_fire stays true.
			counter++;
			if (counter >= 5) {
				counter = 0;
				
				float distance = Vector3.Distance (player.transform.position, transform.root.gameObject.transform.position);
				if (distance < min_distance) {
					
					can_fire = true;
				}
				
			}
			
		} else {
			
			shoot ();
		}
		
	}

	public void shoot ()
	{

		GameObject r;
		enemy_bullet_mover script;
	
		if (!has_rocket) {

			// Fires when more than fire_rate seconds have passed since the last shot; with the
			// default 0.04 that is at most one shot per 0.04 s, also limited by frame rate.
			if (Time.time > next_fire_time + fire_rate) {
				next_fire_time = Time.time;
				
				r = Instantiate (bullet_prefab, bullet_pos.position, Quaternion.identity);
				script = r.GetComponent<enemy_bullet_mover> ();
				// Targets scatter 0 to 3 units in x and y from the player.
				script.target = new Vector3 (player_pos.x + UnityEngine.Random.Range (0, 4), player_pos.y + UnityEngine.Random.Range (0, 4), player_pos.z);
			}
		}else if (!fire_rocket_on) {
		
			if (Time.time > next_fire_time + fire_rate) {
				next_fire_time = Time.time;
				
				r = Instantiate (bullet_prefab, bullet_pos.position, Quaternion.identity);
				script = r.GetComponent<enemy_bullet_mover> ();
				script.target = new Vector3 (player_pos.x + UnityEngine.Random.Range (0, 4), player_pos.y + UnityEngine.Random.Range (0, 4), player_pos.z);
				number_of_fire++;
				// Bullet mode re-rolls after 50 bullets; rocket mode re-rolls after every rocket.
				can_fire_change (50);
			}

		} else {
			if (Time.time > next_fire_time + fire_rate) {
				next_fire_time = Time.time;
				
				r = Instantiate (rocket_prefab, bullet_pos.position, Quaternion.identity);
				script = r.GetComponent<enemy_bullet_mover> ();
				script.target = new Vector3 (player_pos.x + UnityEngine.Random.Range (0, 4), player_pos.y + UnityEngine.Random.Range (0, 4), player_pos.z);
				// Rockets are turned to face their target.
				r.transform.LookAt (script.target);
				number_of_fire++;
				can_fire_change (1);
			}									
		}
	}

	public void start_firing ()
	{
		can_fire = true;
	}

	public void can_fire_change(int max){

		// Resets the count and picks bullets or rockets with equal chance.
		if (number_of_fire >= max) {
			number_of_fire = 0;
			
			int random = UnityEngine.Random.Range (0, 2);
			
			switch (random) {
				
			case 0:
				fire_rocket_on = false;
				fire_rate = simple_fire_rate;
				break;
				
			case 1:
				fire_rocket_on = true;
				fire_rate = rocket_fire_rate;
				break;
				
			}		
		}

	}

}
