// Stand-in for the Unity engine: the frame loop (Engine.Step, Engine.Reset for tests), Time, Random, Debug,
// PlayerPrefs (in memory) and WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Job
		{
			public Object owner;
			public string name;
			public IEnumerator routine;
			public float due;
		}

		internal static List<Job> jobs = new List<Job> ();
		internal static List<GameObject> dying = new List<GameObject> ();

		// One frame: Start for the scripts not started, Update, due Invokes, coroutines and delayed Destroys,
		// then the destroyed objects leave the scene, with their children, Invokes and coroutines.
		public static void Step (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var scripts = GameObject.all.Where (g => g.live).SelectMany (g => g.parts).OfType<MonoBehaviour> ().ToList ();
			foreach (var s in scripts.Where (s => !s.started)) {
				s.started = true;
				s.call ("Start");
			}
			// Update runs whatever a script's enabled flag says, unlike Unity, which skips
			// disabled behaviours.
			foreach (var s in scripts.Where (s => s.gameObject.live))
				s.call ("Update");
			// A routine started during this frame's Update that yields null resumes again in this
			// same frame, since its due time equals Time.time, while Unity waits for the next
			// frame.
			foreach (var job in jobs.ToList ())
				if (jobs.Contains (job) && job.owner && job.due <= Time.time)
					resume (job);
			foreach (var g in dying)
				remove (g);
			dying.Clear ();
			jobs.RemoveAll (j => !j.owner);
		}

		public static void Reset ()
		{
			GameObject.all.Clear ();
			jobs.Clear ();
			dying.Clear ();
			PlayerPrefs.values.Clear ();
			Time.time = 0;
		}

		static void remove (GameObject g)
		{
			g.children ().ForEach (remove);
			g.destroyed = true;
			g.parts.ForEach (c => c.destroyed = true);
			GameObject.all.Remove (g);
		}

		internal static void start (Object owner, string name, IEnumerator routine)
		{
			var job = new Job { owner = owner, name = name, routine = routine };
			jobs.Add (job);
			resume (job);
		}

		static void resume (Job job)
		{
			if (job.routine.MoveNext ())
				job.due = Time.time + ((job.routine.Current as WaitForSeconds)?.seconds ?? 0);
			else
				jobs.Remove (job);
		}

		internal static IEnumerator after (float seconds, Action action)
		{
			yield return new WaitForSeconds (seconds);
			action ();
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Random
	{
		static System.Random source = new System.Random ();

		public static int Range (int min, int max) => source.Next (min, max);
		public static float Range (float min, float max) => min + (max - min) * (source.Next (0x1000001) / 16777216f);
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> values = new Dictionary<string, int> ();

		public static bool HasKey (string key) => values.ContainsKey (key);
		public static void SetInt (string key, int value) => values [key] = value;
		public static int GetInt (string key, int defaultValue) => values.GetValueOrDefault (key, defaultValue);
	}
}
