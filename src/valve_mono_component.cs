using UnityEngine.UI;
using UnityEngine;

public class valve_mono_component : MonoBehaviour
{
    public float rate;
    public int min_particles;
    public int max_particles = 10;
    public float increase_speed = 1f;
    public Slider slider;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps rate between min_particles and max_particles every frame, e.g. with the defaults 0
        // to 10.
        rate = Mathf.Clamp(rate, min_particles, max_particles);
    }

    public void change_sensitivity() {
        // Meant for a slider event; sets how fast turning changes the rate.
        increase_speed = slider.value;
    }
}
