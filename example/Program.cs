// Does Unity's part for the enemy scripts: builds the scene in code, as the editor and its inspector would,
// and plays it through the UnityEngine stand-in's frame loop.
// Usage: dotnet run --project example -- [level] [seconds]
using System.Linq;
using UnityEngine;

// A non-number argument makes int.Parse throw before any scene exists.
int level = args.Length > 0 ? int.Parse (args [0]) : 1;
float seconds = args.Length > 1 ? float.Parse (args [1]) : 120;
Scene.Build (level);
// The default 120 s at 0.02 s a frame gives about 6000 frames.
for (int frame = 1; frame <= seconds / Scene.step; frame++) {
	Engine.Step (Scene.step);
	// 500 frames of 0.02 s make one report per 10 s of game time.
	if (frame % 500 == 0)
		Scene.Report ();
}

public static class Scene
{
	public const float step = 0.02f;

	/// <summary>
	/// AddComponent runs Awake at once on a live object. So the player, GUI and level manager are
	/// in place before the spawner is added, and the spawner's prefab fields are set only after any
	/// Awake of it; its Start, at the first Engine.Step, sees them.
	/// </summary>
	public static enemy_spawner Build (int level)
	{
		GameManager.level_no = level;
		new GameObject ("Player") { tag = "Player" }.AddComponent<PlayerMover> ().Speed = 10;
		new GameObject ("InGameGUI") { tag = "ingamegui" }.AddComponent<InGameGUI> ();
		// Entry 1 is 2 and entry 2 is 0, matching the tests' two helicopters on level 1 and none
		// on level 2.
		new GameObject ("LevelManager") { tag = "level_manager" }.AddComponent<LevelManager> ().number_of_helis = new [] { 0, 2, 0, 2, 3, 3, 3, 4, 4, 4, 5, 5, 6 };

		// Prefabs are inactive, so their scripts get no Awake here; Instantiate runs it on each
		// copy.
		var bullet = prefab ("enemy_bullet");
		bullet.AddComponent<enemy_bullet_mover> ();
		var rocket = prefab ("enemy_rocket");
		rocket.AddComponent<enemy_bullet_mover> ().speed = 40;
		var explosion = prefab ("explosion");

		var soldier_object = prefab ("enemy_soldier");
		var soldier = soldier_object.AddComponent<enemy_controller> ();
		soldier_object.AddComponent<Animator> ();
		soldier_object.AddComponent<BoxCollider> ();
		soldier.bullet_prefab = bullet;
		soldier.bullet_fire_pos = child (soldier_object, "bullet_fire_pos", new Vector3 (0.3f, 1.4f, 0.6f));
		soldier.blood_prefab = prefab ("blood");
		soldier.blood_ins_pos = child (soldier_object, "blood_ins_pos", new Vector3 (0, 1.2f, 0));
		soldier.air_strike_explosion = explosion;

		var heli_object = prefab ("helicopter");
		var heli = heli_object.AddComponent<heli_controller> ();
		heli.air_strike_explosion = explosion;
		// Instantiate repoints fields aimed inside the copied hierarchy, so each copy's weapon and
		// bullet_pos are its own; bullet_pos lands at (0, -1.5, 2) plus (0, -1.5, 3), that is (0,
		// -3, 5).
		heli.weapon = child (heli_object, "weapon", new Vector3 (0, -1.5f, 2)).gameObject;
		var weapon = heli.weapon.AddComponent<enemy_weapon_controller> ();
		weapon.bullet_prefab = bullet;
		weapon.rocket_prefab = rocket;
		weapon.has_rocket = true;
		weapon.bullet_pos = child (heli.weapon, "bullet_pos", new Vector3 (0, -1.5f, 3));
		weapon.min_distance = 150;

		var spawner = new GameObject ("enemy_spawner").AddComponent<enemy_spawner> ();
		spawner.enemy_soldier_prefab = soldier_object;
		spawner.train_prefab = prefab ("train");
		spawner.heli_prefab = heli_object;
		spawner.flag_prefab = prefab ("flag");
		return spawner;
	}

	// A prefab: kept out of the scene, tagged with its name, live only in the copies the spawner makes.
	static GameObject prefab (string name)
	{
		var g = new GameObject (name) { tag = name };
		g.SetActive (false);
		return g;
	}

	static Transform child (GameObject parent, string name, Vector3 offset)
	{
		// Position is set before parent, and the parent setter keeps world position, so the offset
		// stays a world offset.
		var t = new GameObject (name).transform;
		t.position = parent.transform.position + offset;
		t.parent = parent.transform;
		return t;
	}

	/// <summary>
	/// Only live objects count, so inactive prefabs never do.
	/// </summary>
	static int count (string tag) => GameObject.FindGameObjectsWithTag (tag).Length;

	public static void Report ()
	{
		var player = GameObject.FindGameObjectWithTag ("Player").transform.position;
		var helis = GameObject.FindObjectsOfType (typeof(heli_controller)).Select (h => ((heli_controller)h).transform.position - player).ToList ();
		Debug.Log ($"{Time.time:F0} s: player z {player.z:F0}, soldiers {count ("enemy_soldier")}, trains {count ("train")}, "
			+ $"helicopters {helis.Count} [{string.Join (" ", helis.Select (d => $"x{d.x:+0;-0} z{d.z:+0;-0}"))}], "
			+ $"bullets {count ("enemy_bullet")}, rockets {count ("enemy_rocket")}, flags {count ("flag")}, "
			+ $"soldiers killed {GameManager.soldier_killed}, helicopters destroyed {GameManager.heli_destroyed}, "
			+ $"level rockets {GameObject.FindGameObjectWithTag ("ingamegui").GetComponent<InGameGUI> ().total_level_rockets}");
	}
}
