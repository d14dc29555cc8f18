/*
 * Static level number and kill tallies, one copy for the whole program.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	public static int level_no;
	public static int heli_destroyed;
	public static int soldier_killed;
}
