using UnityEngine;

/// <summary>
/// How much health an "Enemy" takes from the player on contact; read by player_health.
/// </summary>
public class damage : MonoBehaviour
{
    public float damage_amount = 10f;
}
