using UnityEngine;

/// <summary>
/// Removes its object a fixed time after it starts, e.g. 30 s after Start when
/// seconds_until_destruction is 30.
/// </summary>
public class fluid_destroy : MonoBehaviour
{
    public float seconds_until_destruction = 30;
    private float saved_time;
    // Start is called before the first frame update
    void Start()
    {
        saved_time = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (saved_time + seconds_until_destruction < Time.time) {
            Destroy(gameObject);
        }
    }
}

public class fluid_emitter : MonoBehaviour
{
    public GameObject water_prefab;
    public double seconds_per_particle = 1;
    private double saved_time;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Uses unscaled time, so emission continues while the time scale is zero; saved_time
        // begins at zero, so the first particle appears at the first frame after
        // seconds_per_particle.
        if (saved_time + seconds_per_particle < Time.unscaledTimeAsDouble) {
            create_particle();
        }
    }

    private void create_particle() {
        // Offsets each particle by 0 to 1 on every axis from the emitter and parents it to the
        // emitter.
        Instantiate(water_prefab, new Vector3(transform.position.x + UnityEngine.Random.value, transform.position.y + UnityEngine.Random.value, transform.position.z + UnityEngine.Random.value), transform.rotation, transform);
        saved_time = Time.unscaledTimeAsDouble;
    }
}
