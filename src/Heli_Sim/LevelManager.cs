/*
 * Holds a table of helicopter counts for the enemy scripts.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	public int[] number_of_helis;
}
