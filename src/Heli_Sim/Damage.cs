using UnityEngine;

// C# names no member like its class: the field Damage stands here, and Damage derives from it.
public class bullet_damage : MonoBehaviour
{
	/// <summary>
	/// Subtracted from soldier health. Above 80 it also blasts other soldiers.
	/// </summary>
	public int Damage;
}

public class Damage : bullet_damage
{
}
