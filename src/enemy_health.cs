using UnityEngine;

public class enemy_health : MonoBehaviour
{
    public float health = 100f;
    public float damage_per_attack = 25f;

    // Called by player_movement on a left click at this enemy within reach.
    public void attack_enemy() {
        health -= damage_per_attack;
        if (health <= 0) {
            Destroy(gameObject);
        }
    }
}
