/*
 * Spawns the level's threats around the player's moving position: waves of enemy soldiers on
 * either side, trains, a capped number of helicopters and, once flag_active is set, a single flag.
 * Awake reads the level's helicopter count from LevelManager and sets the rocket totals. Update
 * then runs three separate timer pairs. Each pair first sets a spawn position and a can_gen flag,
 * and the spawn happens on a later frame. Soldier waves are spread out at one soldier per frame,
 * cycling through five slots. Nothing spawns while the InGameGUI Mode is non-zero.
 */
using UnityEngine;
using System;

public class enemy_spawner : MonoBehaviour
{
	LevelManager level_manager;
	int level_no;
	public GameObject enemy_soldier_prefab;
	public Vector3[] arrayOfTransforms;

	public GameObject player;
	bool can_gen_enemies;
	int number_to_generate;
	int start_rand;
	public int[] max_number_of_waves;
	int max_of_wave;

	InGameGUI gui_script;
	
	GameObject obj;
	float timer_left_enemy_soldier ;
	float timer_right_enemy_soldier;

	public GameObject train_prefab;
	public int number_of_total_train;
	public Vector3 start_tain_positions;
	int train_generated;
	bool can_gen_train;
	bool is_train;
	

	float timer_left_train ;
	float timer_right_train;

	public GameObject heli_prefab;
	GameObject new_heli;
	public int number_of_total_heli;
	public Vector3 start_heli_positions;
	int heli_generated;
	bool can_gen_heli;
	bool is_heli;

	float timer_left_heli ;
	float timer_right_heli ;
	
	bool is_left_heli;
	bool is_right_heli ;

	public GameObject flag_prefab;
	public bool flag_active;
	public static int max_rockets;

	public Vector3 start_flag_positions;
	bool can_gen_flag;


	int total_num_of_enemy_pos = 5;
	void Awake ()
	{	

				level_no = GameManager.level_no;
				
				// Level 0 is treated as level 1, so the helicopter lookup and the wave sizes use
				// level 1 values.
				if (level_no == 0) {
						level_no = 1;
				}
		level_manager = GameObject.FindGameObjectWithTag ("level_manager").GetComponent<LevelManager> ();
		number_of_total_heli = level_manager.number_of_helis [level_no];
		// Rockets are one more than the helicopter count. The GUI gets this value before saved
		// missiles are added, while the static max_rockets includes them: 3 helis and 2 saved
		// missiles give the GUI 4 and max_rockets 6.
		max_rockets = number_of_total_heli + 1;
		// First spawn times after Awake: soldiers at 4 s (left) and 2 s (right), trains at 25 s
		// and 15 s, helicopters at 70 s and 50 s.
		timer_left_enemy_soldier = Time.time + 4;
		timer_right_enemy_soldier = Time.time + 2;
		
		
		timer_left_train = Time.time + 25;
		timer_right_train = Time.time + 15;
		
		
		timer_left_heli = Time.time + 70;
		timer_right_heli = Time.time + 50;

		if (!PlayerPrefs.HasKey ("saved_missiles")) {
						PlayerPrefs.SetInt ("saved_missiles", 0);
				}

		if (GameObject.FindGameObjectWithTag ("ingamegui") != null) {
						gui_script = GameObject.FindGameObjectWithTag ("ingamegui").GetComponent<InGameGUI> ();
						gui_script.total_level_rockets = max_rockets;
				} else {
						Debug.Log ("enemy spawner::: issue in finding ingamegui script");
				}
		int saved_missiles = PlayerPrefs.GetInt ("saved_missiles", 0);
		max_rockets = saved_missiles + max_rockets;
	}
	
		// Use this for initialization
		void Start ()
		{

		can_gen_enemies = false;
		can_gen_train = false;
		
		flag_active = false;

		if (GameObject.FindGameObjectWithTag ("Player")) {
						player = GameObject.FindGameObjectWithTag ("Player");
				}
	

		// With helicopters configured, the first spawn waits for a timer. With none, the flag
		// starts set, and the first frame clears it without spawning because heli_generated is not
		// below a count of 0.
		if (number_of_total_heli > 0) {
			can_gen_heli = false;
		} else {
			can_gen_heli = true;
		}

		gui_script = GameObject.FindGameObjectWithTag ("ingamegui").GetComponent<InGameGUI> ();
				
	
		}
	
		// Update is called once per frame
		void Update ()
		{
		if(gui_script.Mode != 0)
					return;

		// Once flag_active is set, all other spawning stops and one flag is made, since
		// can_gen_flag is not cleared in this class.
		if (!flag_active) {
			
			{
				if (!can_gen_enemies) {
					if (timer_left_enemy_soldier < Time.time) {
						// The left wave repeats every 35 s and the right wave every 45 s. Wave
						// size grows with level: 2 below level 2, 3 below level 6, 4 below level
						// 10, otherwise 6.
						timer_left_enemy_soldier = Time.time + 35;
						
						if (level_no < 2) {
							
							number_to_generate = 2;
						
						} else if (level_no < 6) {
							
							number_to_generate = 3;
							
						} else if (level_no < 10) {
							
							number_to_generate = 4;
							
						} else {
							
							number_to_generate = 6;
						}
					
						// The wave starts at a random slot out of the five.
						start_rand = UnityEngine.Random.Range (0, total_num_of_enemy_pos);
											
						can_gen_enemies = true;

						set_Enemy_Soldier_pos_left();
					}

					// If both timers expire in the same frame, the right side's count, start slot
					// and positions replace the left's.
					if (timer_right_enemy_soldier < Time.time) {
						timer_right_enemy_soldier = Time.time + 45;
						
						if (level_no < 2) {
							
							number_to_generate = 2;
						
						} else if (level_no < 6) {
							
							number_to_generate = 3;
							
						} else if (level_no < 10) {
							
							number_to_generate = 4;
							
						} else {
							
							number_to_generate = 6;
						}
					
						start_rand = UnityEngine.Random.Range (0, total_num_of_enemy_pos);
											
						can_gen_enemies = true;

						set_Enemy_Soldier_pos_right();
					}

					
					
				} else if (number_to_generate > 0) {
					// Spawns one soldier per frame: the prefab goes to slot start_rand and learns
					// its slot id through my_spawn_id, then the slot wraps from 4 back to 0. A
					// wave of 4 that starts at slot 3 uses slots 3, 4, 0 and 1.
					obj = Instantiate (enemy_soldier_prefab, arrayOfTransforms [start_rand], Quaternion.identity);
					obj.SendMessage("my_spawn_id",start_rand);
					start_rand++;
					number_to_generate--;
					
					if (start_rand >= total_num_of_enemy_pos) {
						start_rand = 0;
					}
					
				} else {
				
					
					// Clearing the flag lets the timers trigger the next wave.
					can_gen_enemies = false;
				}

				
				if (!can_gen_train) {
					// Trains come every 30 s from the left timer and every 50 s from the right.
					// The position is set now, the train is made on the next frame, and then the
					// flag is cleared.
					if (timer_left_train < Time.time) {
						timer_left_train = Time.time + 30;
						set_train_pos_left();
						can_gen_train = true;
					}
				
					if (timer_right_train < Time.time) {
						timer_right_train = Time.time + 50;
						set_train_pos_right();
						can_gen_train = true;
					}

									
				} else {
						make_train();
				
					can_gen_train = false;
				}

				
				if (!can_gen_heli) {
					if (timer_left_heli < Time.time) {
						timer_left_heli = Time.time + 25;
						
						set_heli_pos_left();
						can_gen_heli = true;

					}
				
					if (timer_right_heli < Time.time) {
						timer_right_heli = Time.time + 40;
						
						set_heli_pos_right();
						can_gen_heli = true;
						
					}
				} else {
					// heli_generated caps the total; make_heli decrements it first when two
					// helicopters are already up, so that attempt does not count.
					if (heli_generated < number_of_total_heli) {
						make_heli();

						heli_generated++;
					}
					
					can_gen_heli = false;
				
				}
				
			}

			
		} else {			
			if (!can_gen_flag) {
				can_gen_flag=true;
				make_flag ();
			}
		}


	}
	
	public void set_Enemy_Soldier_pos_left(){
		
	
		arrayOfTransforms=new Vector3[total_num_of_enemy_pos];
		
		for(int i = 0; i < total_num_of_enemy_pos; i++){
				
				if(UnityEngine.Random.Range(0,2) == 1){
					// Left slots are 6 or 18 units left of the player, chosen at random, 6 units
					// below, and 120 to 180 units ahead in steps of 15; right slots mirror this at
					// 5 or 17 units to the right.
					arrayOfTransforms [i] = new Vector3 (player.transform.position.x - 6f, player.transform.position.y - 6f, player.transform.position.z + 120 + i * 15);
				}else{
					arrayOfTransforms [i] = new Vector3 (player.transform.position.x - 18f, player.transform.position.y - 6f, player.transform.position.z + 120 + i * 15);
				}

				
				
				
		}
	}


	
	public void set_Enemy_Soldier_pos_right(){
		
		
		arrayOfTransforms=new Vector3[total_num_of_enemy_pos];
		
		for(int i = 0; i < total_num_of_enemy_pos; i++){
			
				if(UnityEngine.Random.Range(0,2) == 1){
					arrayOfTransforms [i] = new Vector3 (player.transform.position.x + 5f, player.transform.position.y - 6f, player.transform.position.z + 120 + i * 15);
				}else{
					arrayOfTransforms [i] = new Vector3 (player.transform.position.x + 17f, player.transform.position.y - 6f, player.transform.position.z + 120 + i * 15);
				}
			
			
		}
	}

	public void make_train(){
		if (train_prefab != null) {
						Instantiate (train_prefab, start_tain_positions, Quaternion.identity);
				}
	}
	
	public void make_heli(){

		if (heli_prefab != null) {

			// Helicopters are named heli, so Find returns one that has already spawned. With fewer
			// than two alive, the new one goes on the side opposite the found one: value 0 sends
			// it right and value 1 sends it left.
			if(GameObject.Find("heli") != null){
				heli_controller[] active_helis = (heli_controller[])GameObject.FindObjectsOfType(typeof(heli_controller));
				int	heli_active_numbers= active_helis.Length;
				if(heli_active_numbers < 2){
					if (GameObject.Find("heli").GetComponent<heli_controller>().value == 0) {
						set_heli_pos_right();
						new_heli = Instantiate (heli_prefab, start_heli_positions, Quaternion.identity);	
						
					}
					else if (GameObject.Find("heli").GetComponent<heli_controller>().value == 1) {
						set_heli_pos_left();
						new_heli = Instantiate (heli_prefab, start_heli_positions, Quaternion.identity);	
					}			
				} else {
					// Cancels the caller's heli_generated++ so this spawn is retried on a later
					// timer.
					heli_generated--;
					return;
				}
			}else{
			
				new_heli = Instantiate (heli_prefab, start_heli_positions, Quaternion.identity);

			}
	     	// The name lets later make_heli calls find this helicopter. A left spawn gets value 0;
	     	// a right spawn gets value 1 and a mirrored x scale of -1.
	     	new_heli.name = "heli";
			if (is_left_heli) {
				new_heli.GetComponent<heli_controller> ().value = 0;
				is_left_heli=false;
			}
			
			if (is_right_heli) {
				is_right_heli = false;
				new_heli.gameObject.transform.localScale=new Vector3(-1,new_heli.gameObject.transform.localScale.y,new_heli.gameObject.transform.localScale.z);
				new_heli.GetComponent<heli_controller> ().value = 1;
			}

			print ("invoke heli after ");
				}
	}
	public void make_flag(){
		print("make flag");
		if (flag_prefab != null) {
			set_flag_pos();
			Instantiate (flag_prefab, start_flag_positions, Quaternion.identity);
		}
	}
	
	public void set_train_pos_left(){
		// Trains start 150 units ahead of the player; the left timer uses x + 9.6 and the right
		// uses x - 12.3.
		start_tain_positions = new Vector3 (player.transform.position.x + 9.6f, player.transform.position.y, player.transform.position.z + 150);
	}
	
	public void set_train_pos_right(){
		start_tain_positions = new Vector3 (player.transform.position.x - 12.3f, player.transform.position.y, player.transform.position.z + 150);
	}
	public void set_heli_pos_left(){

		// Helicopters start 60 units to the side, 10 up and 300 ahead; the side flags tell
		// make_heli how to set value and scale.
		start_heli_positions = new Vector3(player.transform.position.x -60.1f, player.transform.position.y + 10, player.transform.position.z + 300);
		is_left_heli = true;
		is_right_heli = false;
	}
	
	public void set_heli_pos_right(){
		print("set_heli_pos_right");
		start_heli_positions = new Vector3(player.transform.position.x + 60.2f, player.transform.position.y + 10, player.transform.position.z + 300);
		is_right_heli = true;
		is_left_heli = false;
	}
		
	public void Rest_timer_enemy(){
		print("reser timer enemy");
		// Pushes the next left and right soldier waves to 5 and 8 seconds from now.
		timer_left_enemy_soldier = Time.time + 5;
		timer_right_enemy_soldier = Time.time + 8;
	}

	public void set_flag_pos(){
		// The flag appears 60 units ahead of the player.
		start_flag_positions = new Vector3(player.transform.position.x, player.transform.position.y, player.transform.position.z + 60);
	}
	
}
