/*
 * Tracks player health and triggers a reload of the save on death or drowning. Enemy contact
 * subtracts that enemy's damage amount, then further hits are ignored for invulnerability_time
 * seconds. Death and drowning only set the restart flag; Update acts on it by calling
 * event_manager.restart.
 */
using UnityEngine;
using TMPro;

public class player_health : MonoBehaviour
{
    public TextMeshProUGUI health_display;
    public float max_health = 100f;
    public float health; // make sure to use set_health instead
    public bool restart;
    public bool been_attacked;
    public double last_attacked;
    public float invulnerability_time = 1f; // in seconds
    public GameObject events;
    // Start is called before the first frame update
    void Start()
    {
        health = max_health;
        set_health(health);
        restart = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared before restarting, so each trigger reloads once.
        if (restart == true) {
            restart = false;
            events.GetComponent<event_manager>().restart();
        }

        // If the last hit was at 10.0 s with a time of 1 s, hits are ignored until 11.0 s.
        if (Time.unscaledTimeAsDouble >= invulnerability_time + last_attacked && been_attacked == true) {
            been_attacked = false; // stop being attacked after enough time has passed
        }
         
    }

    private void OnControllerColliderHit(ControllerColliderHit col) {
        if (col.gameObject.tag == "Enemy" && been_attacked == false) 
        {
            been_attacked = true;
            last_attacked = Time.unscaledTimeAsDouble;
            // Clamped to the range -1000 to 1000, so health 5 hit for 20 becomes -15 and sets
            // restart below.
            health = Mathf.Clamp(health - col.gameObject.GetComponent<damage>().damage_amount, -1000, 1000);
            health_display.text = "health " + health.ToString();
        }
        // Checked on every controller hit, not only enemy hits.
        if (health <= 0) {restart = true;}
    }

    private void OnTriggerEnter(Collider trig) {
        if (trig.gameObject.layer == LayerMask.NameToLayer("drown")) {
            restart = true;
            Debug.Log("you should have loaded?");
        }
    }

    public void set_health(float new_health) {
        health = new_health;
        health_display.text = "health " + health.ToString();
    }
}
