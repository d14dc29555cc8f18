/*
 * Holds a GUI mode and the level's rocket total for other scripts.
 */
using UnityEngine;

public class InGameGUI : MonoBehaviour
{
	public int Mode;
	public int total_level_rockets;
}
