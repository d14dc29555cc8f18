/*
 * Most tests reset the engine's global state through build, rebuild the example's scene with
 * Scene.Build and drive Engine.Step in 0.02 s frames through run. That helper records each object
 * newly appearing under the watched tags, with when and where it was first seen. Expected z values
 * mostly add 10 per second of game time, the player's Speed along z from the origin, and
 * tolerances of a few frames absorb float drift. GameManager's static counters survive
 * Engine.Reset, so build zeroes them itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// What each enemy script does, then the rules it rests on, each on the scene that the example builds, played
// through the stand-in's frame loop. The tests share its scene, so they run one at a time.
public class EnemyScriptTests
{
	enemy_spawner spawner;
	static Transform player => GameObject.FindGameObjectWithTag ("Player").transform;

	void build (int level = 1)
	{
		Engine.Reset ();
		GameManager.soldier_killed = GameManager.heli_destroyed = 0;
		spawner = Scene.Build (level);
	}

	// Steps frames up to a time, and gives what appeared with these tags on the way: when, and where.
	static List<(GameObject obj, float time, Vector3 at)> run (float until, params string[] tags)
	{
		// Objects already live under the tags seed the set, so only ones appearing during the run
		// are reported; seen.Add then passes each object once.
		var seen = new HashSet<GameObject> (tags.SelectMany (GameObject.FindGameObjectsWithTag));
		var found = new List<(GameObject, float, Vector3)> ();
		// Time.time sums float steps, so a run can end a hair past until.
		while (Time.time < until) {
			Engine.Step (Scene.step);
			foreach (var g in tags.SelectMany (GameObject.FindGameObjectsWithTag).Where (seen.Add))
				found.Add ((g, Time.time, g.transform.position));
		}
		return found;
	}

	/// <summary>
	/// Flooring turns a spawn seen at 2.02 s into 2, so schedules compare as whole seconds.
	/// </summary>
	static IEnumerable<float> seconds (List<(GameObject obj, float time, Vector3 at)> found) => found.Select (f => MathF.Floor (f.time));

	[Fact]
	public void soldier_waves_come_right_at_2_s_left_at_4_s_then_every_45_and_35_s_in_slots_ahead_of_the_player ()
	{
		build ();
		var soldiers = run (48, "enemy_soldier");
		// Two soldiers per wave: right waves at 2 and 47 s, 45 apart, and left waves at 4 and 39
		// s, 35 apart.
		Assert.Equal (new float [] { 2, 2, 4, 4, 39, 39, 47, 47 }, seconds (soldiers));
		for (int i = 0; i < soldiers.Count; i++) {
			var (soldier, time, at) = soldiers [i];
			var slot = soldier.GetComponent<enemy_controller> ().my_pos_id;
			Assert.Contains (at.x, (int)time % 45 == 2 /* the right waves, at 2 and 47 s */ ? new [] { 5f, 17 } : new [] { -6f, -18 });
			Assert.Equal (-6, at.y);
			// Expected z is the player's 10 t plus 120 plus 15 per slot: slot 2 seen at t = 2
			// gives 20 + 120 + 30 = 170, within -0.5 to +0.1.
			Assert.InRange (at.z - 120 - 15 * slot - 10 * time, -0.5, 0.1);
			// The second soldier of each wave takes the next slot round 5, so slot 4 is followed
			// by slot 0.
			if (i % 2 == 1)
				Assert.Equal ((soldiers [i - 1].obj.GetComponent<enemy_controller> ().my_pos_id + 1) % 5, slot);
		}
	}

	[Theory, InlineData (0, 2), InlineData (2, 3), InlineData (6, 4), InlineData (10, 6)]
	public void a_wave_has_2_soldiers_below_level_2_then_3_4_and_6 (int level, int size)
	{
		build (level);
		// A run to 3 s covers only the first wave at 2 s, so the count is one wave's size.
		Assert.Equal (size, run (3, "enemy_soldier").Count);
	}

	[Fact]
	public void trains_come_right_at_15_s_left_at_25_s_then_every_50_and_30_s_and_none_without_a_prefab ()
	{
		build ();
		var trains = run (66, "train");
		Assert.Equal (new float [] { 15, 25, 55, 65 }, seconds (trains));
		Assert.Equal (new [] { -12.3f, 9.6f, 9.6f, -12.3f }, trains.Select (t => t.at.x));
		Assert.All (trains, t => Assert.InRange (t.at.z - 150 - 10 * t.time, -0.3, 0.1));
		build ();
		spawner.train_prefab = null;
		Assert.Empty (run (26, "train"));
	}

	[Fact]
	public void helicopters_come_right_at_50_s_mirrored_then_left_at_70_s_and_no_more_than_the_level_has ()
	{
		build ();
		var helis = run (71, "helicopter");
		Assert.Equal (new float [] { 50, 70 }, seconds (helis));
		// The first helicopter, at x 60.2, has value 1 and localScale.x -1; the second, at -60.1,
		// has value 0 and scale 1.
		Assert.Equal (new [] { 60.2f, -60.1f }, helis.Select (h => h.at.x));
		Assert.Equal (new [] { 1, 0 }, helis.Select (h => h.obj.GetComponent<heli_controller> ().value));
		Assert.Equal (new [] { -1f, 1 }, helis.Select (h => h.obj.transform.localScale.x));
		Assert.All (helis, h => Assert.Equal ("heli", h.obj.name));
		Assert.All (helis, h => Assert.InRange (h.at.z - 300 - 10 * h.time, -0.3, 0.1));
		helis [0].obj.GetComponent<heli_controller> ().explode ();
		// The second helicopter is already live, so it seeds run's seen set and is not reported;
		// any new one would be a third beyond level 1's count of 2.
		Assert.Empty (run (150, "helicopter"));
	}

	[Fact]
	public void two_helicopters_at_most_and_a_new_one_on_the_side_opposite_the_one_flying ()
	{
		build (4);
		var helis = run (96, "helicopter");
		Assert.Equal (2, helis.Count);
		helis [0].obj.GetComponent<heli_controller> ().explode ();
		var third = Assert.Single (run (121, "helicopter"));
		// With the first gone, the third comes in at x 60.2 with value 1, opposite the remaining
		// one's value 0.
		Assert.Equal (60.2f, third.at.x);
		Assert.Equal (1, third.obj.GetComponent<heli_controller> ().value);
		Assert.Equal (0, helis [1].obj.GetComponent<heli_controller> ().value);
	}

	[Fact]
	public void a_level_without_helicopters_has_none ()
	{
		build (2);
		Assert.Empty (run (75, "helicopter"));
	}

	[Fact]
	public void a_raised_flag_stops_waves_trains_and_helicopters_and_stands_60_ahead ()
	{
		build ();
		run (1);
		spawner.flag_active = true;
		var flag = Assert.Single (run (75, "flag", "enemy_soldier", "train", "helicopter"));
		Assert.Equal ("flag", flag.obj.tag);
		Assert.InRange (flag.at.z - 60 - 10 * flag.time, -0.3, 0.1);
	}

	[Theory, InlineData (null), InlineData (4)]
	public void rockets_are_one_more_than_the_helicopters_and_the_saved_missiles_add_to_the_most (int? saved)
	{
		// No Step runs here, so no Start or Update has run and the values come from Scene.Build
		// alone; Engine.Reset clears PlayerPrefs before the saved key is set.
		Engine.Reset ();
		if (saved != null)
			PlayerPrefs.SetInt ("saved_missiles", saved.Value);
		Scene.Build (1);
		Assert.Equal (3, GameObject.FindGameObjectWithTag ("ingamegui").GetComponent<InGameGUI> ().total_level_rockets);
		Assert.Equal (3 + (saved ?? 0), enemy_spawner.max_rockets);
		// With no key, the -1 default would show if nothing wrote it, so the build stores 0; a
		// saved 4 stays 4.
		Assert.Equal (saved ?? 0, PlayerPrefs.GetInt ("saved_missiles", -1));
	}

	[Fact]
	public void rest_timer_sends_the_next_waves_5_and_8_s_later ()
	{
		build ();
		run (1);
		spawner.Rest_timer_enemy ();
		// The rest timer is called at about 1 s, so waves 5 and 8 s later floor to 6 and 9.
		Assert.Equal (new float [] { 6, 6, 9, 9 }, seconds (run (10, "enemy_soldier")));
	}

	[Fact]
	public void pause_stops_the_spawner_the_soldiers_shooting_and_the_helicopter_weapons ()
	{
		bool shooting () => GameObject.FindGameObjectsWithTag ("enemy_soldier").Any (s => s.GetComponent<Animator> ().GetBool ("Shoot"));
		build ();
		var shots = run (60, "enemy_bullet", "enemy_rocket");
		// Step until shooting stops, then until it starts again, so the pause below begins while a
		// soldier is shooting.
		while (shooting ())
			shots.AddRange (run (Time.time + Scene.step, "enemy_bullet", "enemy_rocket"));
		while (!shooting ())
			shots.AddRange (run (Time.time + Scene.step, "enemy_bullet", "enemy_rocket"));
		Assert.Contains (shots, s => s.at.y < 0);
		Assert.Contains (shots, s => s.at.y > 5);
		GameObject.FindGameObjectWithTag ("ingamegui").GetComponent<InGameGUI> ().Mode = 1;
		Assert.Empty (run (Time.time + 20, "enemy_soldier", "enemy_bullet", "enemy_rocket", "helicopter"));
	}

	[Fact]
	public void a_soldier_runs_back_toward_the_player_shoots_while_it_is_near_and_goes_4_s_after_it_passed ()
	{
		build ();
		var soldiers = run (3, "enemy_soldier");
		spawner.gameObject.SetActive (false);
		GameObject.Destroy (soldiers [1].obj);
		var (soldier, _, spawn) = soldiers [0];
		var t = soldier.transform;
		Assert.True (soldier.GetComponent<Animator> ().GetBool ("Run"));
		var z = t.position.z;
		run (4);
		Assert.InRange (t.position.z - z, -3.01, -2.9);
		var bullets = new List<(GameObject obj, float time, Vector3 at)> ();
		float arrived = 0, passed = 0;
		while (soldier) {
			bullets.AddRange (run (Time.time + Scene.step, "enemy_bullet"));
			// In the frame right after it stops running, it must face the player within a dot
			// product of 0.99.
			if (arrived > 0 && arrived + Scene.step > Time.time - 0.001f)
				Assert.InRange (Vector3.Dot (t.forward, (player.position - t.position).normalized), 0.99, 1.01);
			if (arrived == 0 && !soldier.GetComponent<Animator> ().GetBool ("Run")) {
				arrived = Time.time;
				Assert.InRange (spawn.z - t.position.z, 19, 41);
			}
			// Passed marks the first frame the player is more than 10 ahead of it; destruction
			// must follow about 4 s later.
			if (passed == 0 && player.position.z - 10 > t.position.z)
				passed = Time.time;
		}
		Assert.InRange (Time.time - passed, 3.99, 4.03);
		Assert.NotEmpty (bullets);
		for (int i = 0; i < bullets.Count; i++) {
			var target = bullets [i].obj.GetComponent<enemy_bullet_mover> ().target;
			// Even-indexed shots target 4 to 6 in x and 0 to 2 in y, odd ones exactly 0 and 0, all
			// at the player's z of 10 t.
			Assert.Contains (target.x, i % 2 == 1 ? new [] { 0f } : new [] { 4f, 5, 6 });
			Assert.Contains (target.y, i % 2 == 1 ? new [] { 0f } : new [] { 0f, 1, 2 });
			Assert.InRange (target.z - 10 * bullets [i].time, -0.1, 0.1);
		}
	}

	[Fact]
	public void a_bullet_takes_its_damage_or_100_and_one_over_80_blasts_the_soldiers_within_15 ()
	{
		build ();
		var soldiers = run (4.2f, "enemy_soldier").Select (s => s.obj).ToArray ();
		// Soldier 1 is 10 from soldier 0 and 6 from soldier 2, soldier 2 is 16 from soldier 0, and
		// soldier 3 is far from all, so a 15-unit blast reaches only some pairs.
		for (int i = 0; i < 4; i++)
			soldiers [i].transform.position = new Vector3 (0, -6, new [] { 400, 410, 416, 600 } [i]);
		void hit (GameObject soldier, int? damage)
		{
			var bullet = new GameObject ("bullet") { tag = "Bullet" };
			if (damage != null)
				bullet.AddComponent<Damage> ().Damage = damage.Value;
			soldier.SendMessage ("OnTriggerEnter", bullet.AddComponent<BoxCollider> ());
		}
		hit (soldiers [0], 90);
		Assert.Equal (1, GameManager.soldier_killed);
		hit (soldiers [0], 50);
		hit (soldiers [0], 50);
		Assert.Equal (2, GameManager.soldier_killed);
		Assert.False (soldiers [0].GetComponent<BoxCollider> ().enabled);
		hit (soldiers [2], null);
		Assert.Equal (3, GameManager.soldier_killed);
		Assert.Equal (5, GameObject.FindGameObjectsWithTag ("blood").Length);
		run (8.3f);
		Assert.Equal (new [] { false, false, false, true }, soldiers.Select (s => (bool)s));
	}

	[Fact]
	public void a_soldier_dies_at_the_fifth_damage_at_once_by_air_strike_and_by_an_explosion_within_15 ()
	{
		build ();
		var soldiers = run (4.2f, "enemy_soldier").Select (s => s.obj.GetComponent<enemy_controller> ()).ToArray ();
		// Four damage calls leave the soldier alive; the fifth kills it, and neither the sixth
		// call nor the second air strike adds a kill.
		for (int i = 0; i < 4; i++)
			soldiers [0].damage ();
		Assert.Equal (0, GameManager.soldier_killed);
		soldiers [0].damage ();
		soldiers [0].damage ();
		soldiers [1].die_with_air_strike ();
		soldiers [1].die_with_air_strike ();
		Assert.Equal (2, GameManager.soldier_killed);
		Assert.Single (GameObject.FindGameObjectsWithTag ("explosion"));
		// 14.9 away is inside the 15 radius and kills soldier 2, a second blast adds nothing, and
		// 15.1 away leaves soldier 3 alive.
		soldiers [2].explode (soldiers [2].transform.position + new Vector3 (0, 0, 14.9f));
		soldiers [2].explode (soldiers [2].transform.position);
		soldiers [3].explode (soldiers [3].transform.position + new Vector3 (0, 0, 15.1f));
		Assert.Equal (3, GameManager.soldier_killed);
		run (8.3f);
		Assert.Equal (new [] { false, false, false, true }, soldiers.Select (s => (bool)s));
	}

	[Fact]
	public void a_helicopter_flies_in_at_8_stops_turns_to_its_start_then_moves_with_the_player_and_fires ()
	{
		build ();
		var (heli, _, spawn) = run (50.1f, "helicopter") [0];
		var start = spawn + new Vector3 (10, 0, 0);
		heli.GetComponent<heli_controller> ().weapon.GetComponent<enemy_weapon_controller> ().min_distance = 0;
		var path = new List<(float time, Vector3 at, float ahead)> ();
		var shots = new List<(GameObject obj, float time, Vector3 at)> ();
		while (Time.time < 75) {
			shots.AddRange (run (Time.time + Scene.step, "enemy_bullet", "enemy_rocket").Where (s => s.at.y > 5));
			path.Add ((Time.time, heli.transform.position, heli.transform.position.z - player.position.z));
		}
		// Speed per frame in units per second: 0.16 units in 0.02 s rounds to 8.
		var speeds = path.Zip (path.Skip (1), (a, b) => (b.time, MathF.Round (Vector3.Distance (a.at, b.at) / Scene.step, 2))).ToList ();
		// Keeps the first speed and each change, so exactly three phases must occur: 8 flying in,
		// 0 stopped, 10 matching the player.
		var phases = speeds.Where ((s, i) => i == 0 || s.Item2 != speeds [i - 1].Item2).ToList ();
		Assert.Equal (new [] { 8f, 0, 10 }, phases.Select (p => p.Item2));
		var stop = path.First (p => p.time >= phases [1].time);
		Assert.InRange (stop.ahead, 80, 120);
		Assert.InRange (Vector3.Dot (heli.transform.forward, (start - stop.at).normalized), 0.95, 1);
		Assert.InRange (shots [0].time - phases [2].time, -0.03, 0.03);
	}

	[Fact]
	public void a_helicopter_dies_below_0_health_or_by_explode_counted_once_and_keeps_its_target ()
	{
		build ();
		var heli = run (50.1f, "helicopter") [0].obj.GetComponent<heli_controller> ();
		heli.set_target_pos ();
		// Reads the private temp_target by reflection; set_target_pos puts its z 180 behind the
		// player.
		var target = (Vector3)typeof (heli_controller).GetField ("temp_target", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue (heli);
		Assert.Equal (player.position.z - 180, target.z);
		// 60 and 40 leave the helicopter alive through the next frame; one more hit kills it, and
		// a second adds no count or explosion.
		heli.damage (60);
		heli.damage (40);
		run (50.2f);
		Assert.True (heli);
		heli.damage (1);
		heli.damage (1);
		Assert.Equal (1, GameManager.heli_destroyed);
		Assert.Single (GameObject.FindGameObjectsWithTag ("explosion"));
		var second = run (70.1f, "helicopter") [0].obj.GetComponent<heli_controller> ();
		Assert.False (heli);
		second.explode ();
		second.explode ();
		run (70.2f);
		Assert.False (second);
		Assert.Equal (2, GameManager.heli_destroyed);
	}

	[Fact]
	public void a_helicopter_weapon_aims_at_the_player_and_fires_bullets_in_turns_of_50_and_rockets_3_s_apart ()
	{
		build ();
		spawner.gameObject.SetActive (false);
		var heli = GameObject.Instantiate (spawner.heli_prefab, new Vector3 (60, 10, 300), Quaternion.identity);
		var weapon = heli.GetComponent<heli_controller> ().weapon.GetComponent<enemy_weapon_controller> ();
		weapon.min_distance = 1000;
		var shots = run (60, "enemy_bullet", "enemy_rocket");
		var aim = (player.position - weapon.transform.position).normalized;
		Assert.InRange (Vector3.Dot (weapon.transform.forward, aim), 0.99, 1.01);
		Assert.InRange (shots [0].time, 0, shots [0].obj.tag == "enemy_rocket" ? 3.1 : 0.2);
		var bullets = 0;
		for (int i = 0; i < shots.Count; i++) {
			var (shot, time, at) = shots [i];
			var target = shot.GetComponent<enemy_bullet_mover> ().target;
			Assert.Contains (target.x, new [] { 0f, 1, 2, 3 });
			Assert.Contains (target.y, new [] { 0f, 1, 2, 3 });
			Assert.InRange (target.z - 10 * time, -0.1, 0.1);
			if (shot.tag == "enemy_bullet") {
				bullets++;
				continue;
			}
			// Each rocket follows a multiple of 50 bullets counted since the previous rocket: 0,
			// 50, 100 and so on.
			Assert.Equal (0, bullets % 50);
			bullets = 0;
			// Every rocket after the first shot comes more than 3 s after the shot before it.
			Assert.True (i == 0 || time - shots [i - 1].time > 3);
			Assert.InRange (Vector3.Dot (shot.transform.forward, (target - at).normalized), 0.99, 1.01);
		}
	}
}
