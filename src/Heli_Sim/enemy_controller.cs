/*
 * Drives one enemy soldier. On spawn it shifts sideways, runs to one of ten random points behind
 * its start, then faces the player and fires in a timed loop. It can die from trigger hits,
 * splash, damage() calls or air strikes. Awake must fill move_end_positions before Start picks a
 * run target from it. The shooting loop chains perform_Shooting, an Invoke of enemy_Shoot and a
 * re-Invoke of perform_Shooting, and enemy_Shoot ends the chain when is_dead is set or the
 * InGameGUI Mode is non-zero. Each death path checks is_soldier_dead so GameManager.soldier_killed
 * counts a soldier once, then disables the BoxCollider and destroys the object after 4 seconds.
 */
using UnityEngine;
using System.Collections;
using System;

public class enemy_controller : MonoBehaviour
{
	private GameObject player;
	private Vector3 player_pos;
	private dest_positions dest_script;
	bool is_running = false;
	string current_animation;
	bool is_dead = false;
	Vector3 target_point;
	int counter = 0;
	bool is_soldier_dead;
	/// <summary>
	/// Starts at 100, so one bullet without a Damage component, one explode splash or one air
	/// strike is enough to kill, while damage() takes five calls at 20 each.
	/// </summary>
	int health_value = 100;
	/// <summary>
	/// Spawn slot index that the spawner sends through my_spawn_id; it stays -1 until then.
	/// </summary>
	[HideInInspector]
	public int my_pos_id= -1;

	int bullet_count = 0;
	InGameGUI gui_script;

		public string[] animations;
	public Animation anim; 
	public GameObject bullet_prefab;
	public Transform bullet_fire_pos;

	public GameObject blood_prefab;
	public Transform blood_ins_pos;
	public bool is_train_prefeb;
	public GameObject air_strike_explosion;

	public Animator anim_animator;
	bool isActive;
	bool isDestroy;
	Vector3 []move_end_positions;
	int total_num_of_enemy_pos;

	int value_rand;
	// Use this for initialization
	void Awake()
	{
		// Train prefabs skip the random run, so they build no end points here and start no run in
		// Start.
		if (!is_train_prefeb) {
			total_num_of_enemy_pos = 10;
				            set_enemy_move_end_position ();
		}
	}

	void Start ()
	{
		player = GameObject.FindGameObjectWithTag ("Player");

				
		if (GetComponent<Animator> () != null) {
			anim_animator = GetComponent<Animator> ();		
		}

		if (!is_train_prefeb) {
					
			set_enemy_generate_position ();
		}
				gui_script = GameObject.FindGameObjectWithTag ("ingamegui").GetComponent<InGameGUI> ();
		
	}

	
	// Update is called once per frame
	void Update ()
	{

				// While dead or paused, a soldier that is still running keeps moving to its
				// target; otherwise pending perform_Shooting calls are cancelled and the frame
				// ends.
				if (is_dead ||gui_script.Mode != 0) {
			if (!is_running) {
				CancelInvoke ("perform_Shooting");
				return;
			}
				}
		enemy_shoot_active_area ();

		player_pos = player.transform.position;

		
		if (is_running) {
			// Moves at 3 units per second; LookAt uses the soldier's own y so it turns only around
			// the vertical axis.
			transform.position = Vector3.MoveTowards (transform.position, target_point, Time.deltaTime * 3);
			transform.LookAt (new Vector3 (target_point.x, transform.position.y, target_point.z));
			float distance = Vector3.Distance (target_point, transform.position);
			
			// Within 1 unit of the target the run ends and the shooting loop begins; after that
			// the soldier just keeps facing the player.
			if (distance <= 1) {
								
				is_running = false;

				anim_animator.SetBool ("Run", false);
				
				if (!is_dead || gui_script.Mode == 0) {
					perform_Shooting ();
				}
									
			}
		
		} else {
						
			transform.LookAt (player_pos);
		}

		destroy_enemy ();
		
		
	}

	void perform_Shooting ()
	{
		if (is_dead) {
			return;
		}
				anim_animator.SetBool ("Shoot", true);
				// The bullet leaves 0.5 s after the Shoot animation starts.
				Invoke ("enemy_Shoot", 0.5f);
		
	}

	void enemy_Shoot ()
	{
		if (is_dead || gui_script.Mode != 0) {
			return;
		}

		GameObject r = Instantiate (bullet_prefab, bullet_fire_pos.position, Quaternion.identity);
		enemy_bullet_mover script = r.GetComponent<enemy_bullet_mover> ();
		// Odd shots aim off to the side: x gets +4, +5 or +6 and y gets +0, +1 or +2, since
		// integer Random.Range excludes its maximum. Every second shot (bullet_count 2, 4 and so
		// on) is retargeted at the player's exact position.
		script.target = new Vector3 (player_pos.x + UnityEngine.Random.Range (4, 7), player_pos.y + UnityEngine.Random.Range (0, 3), player_pos.z);
		bullet_count++;
		if (bullet_count % 2 == 0) {
						script.target = player_pos;
				}

		// Shoot is cleared after 1 s and the next cycle starts 1.5 to 2 s later, which gives 2 to
		// 2.5 s between shots.
		StartCoroutine(Stop_Shooting());
		Invoke ("perform_Shooting", UnityEngine.Random.Range (1.5f, 2f));
	}

	public IEnumerator Stop_Shooting()
	{
		yield return new WaitForSeconds (1);
		anim_animator.SetBool ("Shoot", false);
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag ("Bullet")) {

			Damage script = other.gameObject.GetComponent<Damage> ();
			if (script != null) {
					
		health_value = health_value - script.Damage;

					// A Damage above 80 also sends explode with this position to every other
					// enemy_soldier, and each one within 15 units loses 100 health.
					if (script.Damage > 80) {
						GameObject[] soldiers;
						soldiers = GameObject.FindGameObjectsWithTag ("enemy_soldier");
						if (soldiers.Length > 0) {
							foreach (GameObject enemy_sol in soldiers) {
								if (enemy_sol != null && enemy_sol != gameObject) {
									enemy_sol.SendMessage ("explode", transform.position);
								}
							}
						}
					}

				}
			else {
					// A bullet with no Damage component removes 100 health, which kills a soldier
					// at full health.
					health_value = health_value - 100;
				}

			Instantiate (blood_prefab, blood_ins_pos.position, Quaternion.identity);

			if (health_value <= 0 && !is_soldier_dead) {

				is_running = false;

						is_dead = true;
						// Each comparison draws a new number, so Die plays with chance 1/3, Die1
						// with 2/3 × 1/3 = 2/9, and Die2 with the remaining 4/9.
						if (UnityEngine.Random.Range (0, 3) == 1) {
						anim_animator.SetBool ("Die", true);
				        } else if(UnityEngine.Random.Range (0, 3) == 2){
						anim_animator.SetBool ("Die1", true);
				        }
						else{
							anim_animator.SetBool ("Die2", true);
						}
						
						BoxCollider bcl = gameObject.GetComponent<BoxCollider> ();
						bcl.enabled = false;
						// Zeroes the x tilt so the death animation plays upright, while the
						// heading is kept.
						gameObject.transform.localEulerAngles = new Vector3 (0, gameObject.transform.localEulerAngles.y, gameObject.transform.localEulerAngles.z);
						is_soldier_dead = true;
						GameManager.soldier_killed++;
				        Destroy (gameObject, 4);
				// Tells the bullet that made the kill to run its Active method.
				other.gameObject.SendMessage("Active");
												
					
			}

		}		
				
	}

	public void damage ()
	{
		if (!is_soldier_dead) {
			
			// Removes 20 per call and plays no death animation; the body stays in place until it
			// is destroyed 4 s later.
			health_value = health_value - 20;

			Instantiate (blood_prefab, blood_ins_pos.position, Quaternion.identity);
		
			if (health_value <= 0) {
				
				is_dead = true;
				
				BoxCollider bcl = gameObject.GetComponent<BoxCollider> ();
				bcl.enabled = false;
				is_soldier_dead = true;
				GameManager.soldier_killed++;
				Destroy (gameObject, 4);
			}
		}
	}

	public void explode (Vector3 point)
	{
		if (!is_soldier_dead) {
						float distance = Vector3.Distance (transform.position, point);
						// Splash reaches 15 units from the point, so a soldier 14 units away loses
						// 100 health and one 16 units away is untouched.
						if (distance <= 15) {
							health_value = health_value - 100;
							
							Instantiate (blood_prefab, blood_ins_pos.position, Quaternion.identity);
							
							if (health_value <= 0) {
									
									is_dead = true;
									if (UnityEngine.Random.Range (0, 3) == 1) {
										anim_animator.SetBool ("Die", true);
									} else if (UnityEngine.Random.Range (0, 3) == 2){
										anim_animator.SetBool ("Die1", true);
									}
									else{
										anim_animator.SetBool ("Die2", true);
									}
					
									BoxCollider bcl = gameObject.GetComponent<BoxCollider> ();
									bcl.enabled = false;
									GameManager.soldier_killed++;
									is_soldier_dead = true;
									Destroy (gameObject, 4);
							}
					
						}
				}
	}

	public void die_with_air_strike ()
	{
		print("die_with_air_strike");
		if (!is_soldier_dead) {
			
			// Subtracting 1000 takes any health of 100 or less to zero or below, so a living
			// soldier always dies here and spawns the optional explosion effect.
			health_value = health_value - 1000;
			
			Instantiate (blood_prefab, blood_ins_pos.position, Quaternion.identity);
			
			if (health_value <= 0) {

				is_dead = true;
				if (UnityEngine.Random.Range (0, 3) == 1) {
					anim_animator.SetBool ("Die", true);
				} else if (UnityEngine.Random.Range (0, 3) == 2){
					anim_animator.SetBool ("Die1", true);
				}
				else{
					anim_animator.SetBool ("Die2", true);
				}

				
				BoxCollider bcl = gameObject.GetComponent<BoxCollider> ();
				bcl.enabled = false;
				is_soldier_dead = true;
				GameManager.soldier_killed++;
				if(air_strike_explosion != null){

					Instantiate(air_strike_explosion,transform.position,Quaternion.identity);
				}
				Destroy (gameObject, 4);
				
			}
			
		}

	}

	public void my_spawn_id(int id)
	{
		my_pos_id=id;
	}

	void enemy_shoot_active_area ()
	{
		if (gui_script.Mode == 0) {
						// The && groups make two bands: the soldier is 0 to 70 units ahead of the
						// player in z, or 0 to 5 units behind. For a player at z 100, soldiers at
						// 150 or 97 shoot, and soldiers at 180 or 90 do not.
						if (((transform.position.z > player.transform.position.z) && (transform.position.z - 70 < player.transform.position.z)) || (transform.position.z + 5 > player.transform.position.z) && transform.position.z < player.transform.position.z) {
								// isActive lets this start the loop only on the first frame the
								// soldier is inside the band.
								if (!isActive) {
										isActive = true;
										perform_Shooting ();
								}
						} else {
								CancelInvoke ("perform_Shooting");
						}
				}
	}

	void set_enemy_generate_position()
	{
		// Shifts x by up to 2 units either way, then picks a run target.
		transform.position = new Vector3 (UnityEngine.Random.Range (transform.position.x -2, transform.position.x+2), transform.position.y, transform.position.z);
		Enemy_movetowards ();
	}

	void Enemy_movetowards()
	{


		// Picks one of the ten end points built in Awake.
		value_rand= UnityEngine.Random.Range (0, total_num_of_enemy_pos);
		target_point =move_end_positions [value_rand];
		is_running = true;
		anim_animator.SetBool ("Run", true);

	}

	void destroy_enemy(){
		// Once the player is more than 10 units past the soldier in z, the soldier is scheduled
		// for destruction in 4 s, and isDestroy makes this happen once.
		if (player.transform.position.z - 10 > transform.position.z && !isDestroy) {
			isDestroy = true;
			if (gameObject != null) {

				Destroy (gameObject, 4);

			}
			
		}
		
	}

	public void set_enemy_move_end_position(){
		move_end_positions = new Vector3[total_num_of_enemy_pos];

						for(int i = 0; i < total_num_of_enemy_pos; i++){

				// Each point lies within 2.5 units of the x the soldier had in Awake and 20 to 40
				// units lower in z, at the same height.
				move_end_positions [i] = new Vector3 (UnityEngine.Random.Range (transform.position.x - 2.5f, transform.position.x + 2.5f), transform.position.y, UnityEngine.Random.Range (transform.position.z - 20, transform.position.z - 40));
						}
	}
}
