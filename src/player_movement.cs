/*
 * Reads player input each frame for walking, jumping, running, pausing, attacking, turning valves
 * and counting collectables. Movement goes through the required CharacterController and runs only
 * while event_manager's in_menu is false; the pause key works during play and while paused. A
 * forward raycast from player_camera, up to attack_distance, picks the target of mouse actions.
 * Left click on an Enemy attacks it, and holding a button on a "rotate" object spins it and
 * changes its valve rate. Walking into collectables counts them by type and hides them.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class player_movement : MonoBehaviour {
    public GameObject events;

    /// <summary>
    /// event_manager.load_save turns this off while teleporting the player.
    /// </summary>
    public CharacterController control;

    /// <summary>
    /// The current move speed: it starts at walk_speed and Left Shift toggles it with run_speed.
    /// </summary>
    public float speed; 
    public float walk_speed = 15f;
    public float run_speed = 20f;
    public float super_speed = 50; // if want super speed as powerup or something

    public float jump_height = 3f;
    public float gravity = -9.810f;

    public Transform ground_check;
    public float ground_distance = 0.4f;
    public LayerMask ground_mask;

    private bool is_grounded;
    private float x_move;
    private float z_move;
    private Vector3 move;
    /// <summary>
    /// Only the y part is used; gravity builds it up frame by frame, and Move applies it.
    /// </summary>
    private Vector3 velocity;

    private bool is_running;

    // things we're collecting
    public int cubes_collected;
    public int magic_collected;

    public string collectable_type;
    public float confusion_time;

    // general mechanics
    public bool can_attack;
    public float attack_distance = 1f;
    public Transform player_camera;
    public float rotation_speed = 100f;

    // Start is called before the first frame update
    void Start() {
        speed = walk_speed;
    }

    // Update is called once per frame
    void Update() {
        // Grounded when any collider on ground_mask overlaps a sphere of radius ground_distance at
        // ground_check.
        is_grounded = Physics.CheckSphere(ground_check.position, ground_distance, ground_mask);

        // raycast for inspecting
        RaycastHit hit;
        // This raycast and the mouse actions below run whatever the menu state is.
        can_attack = Physics.Raycast (player_camera.position, player_camera.forward, out hit, attack_distance);

        if (can_attack) {
            Debug.DrawRay(player_camera.position, player_camera.forward * hit.distance, Color.blue);
            if (Input.GetMouseButtonDown(0) && hit.collider.gameObject.tag == "Enemy") { // left click on enemy
                // this part is for attacking. 
                Debug.Log(hit.collider.gameObject, hit.collider); 
                hit.collider.gameObject.GetComponent<enemy_health>().attack_enemy();
            }
            else if (Input.GetMouseButton(0) && hit.collider.gameObject.CompareTag("rotate") ) {
                hit.transform.eulerAngles += new Vector3(0,0, rotation_speed * Time.deltaTime);
                // The rate changes by increase_speed per second of holding; with increase_speed 1
                // at 60 fps, that is about 0.0167 per frame. valve_mono_component clamps it in its
                // own Update.
                hit.transform.gameObject.GetComponent<valve_mono_component>().rate
                 += hit.transform.gameObject.GetComponent<valve_mono_component>().increase_speed * Time.deltaTime;
            }
            else if (Input.GetMouseButton(1) && hit.collider.gameObject.CompareTag("rotate") ) {
                hit.transform.eulerAngles += new Vector3(0,0, -rotation_speed * Time.deltaTime);
                hit.transform.gameObject.GetComponent<valve_mono_component>().rate 
                -= hit.transform.gameObject.GetComponent<valve_mono_component>().increase_speed * Time.deltaTime;
            }
        }
        else {
            Debug.DrawRay(player_camera.position, player_camera.forward * attack_distance, Color.red);
        }

        if (is_grounded && velocity.y < 0) {
            // Keeps a small downward speed while grounded, so the controller stays pressed to the
            // floor and fall speed does not build up while standing.
            velocity.y = -2f;
        }

        // The pause key is accepted during play or while paused, but not at the title screen,
        // where in_menu is true and in_pause_menu is false.
        if (events.GetComponent<event_manager>().in_pause_menu == true || events.GetComponent<event_manager>().in_menu == false) {
            if (Input.GetKeyDown(KeyCode.E)) {
                events.GetComponent<event_manager>().pause_unpause_game();
            }
        }
        if (events.GetComponent<event_manager>().in_menu == false) {
            x_move = Input.GetAxis("Horizontal");
            z_move = Input.GetAxis("Vertical");

            move = transform.right * x_move + transform.forward * z_move;

            if (Input.GetButtonDown("Jump") && is_grounded) {
                // Uses v = sqrt(-2gh): jump_height 3 with gravity -9.81 gives sqrt(58.86), about
                // 7.67 upward.
                velocity.y = Mathf.Sqrt(jump_height * -2f * gravity);
            }
            
            // Gravity is added per second to the velocity, which Move then scales by deltaTime, so
            // the fall speeds up over time.
            velocity.y += gravity * Time.deltaTime;

            // Horizontal and vertical motion are two separate Move calls, and both get the
            // controller's collision handling.
            control.Move(move * speed * Time.deltaTime);
            control.Move(velocity * Time.deltaTime);

            // Each press switches between running and walking, rather than running only while
            // held.
            if (Input.GetKeyDown(KeyCode.LeftShift)) {
                if (is_running) {
                    is_running = false;
                    speed = walk_speed;
                }
                else {
                    is_running = true;
                    speed = run_speed;
                }
            }

            if (Input.GetKeyDown(KeyCode.F)) {
                // F sets the position directly to (0, 10, 0).
                transform.position = new Vector3(0f, 10f, 0f);
            }

        }
    }

    private void OnControllerColliderHit(ControllerColliderHit col) {
        // The Time.time guard counts several hits in the same frame only once, because
        // confusion_time keeps the time of the last counted pickup.
        if (col.gameObject.tag == "collectable" && Time.time != confusion_time)
        {
            confusion_time = Time.time;
            Debug.Log(col.gameObject.tag);
            Debug.Log(col.gameObject.GetComponent<collect>().type);
            Debug.Log(Time.time);
            collectable_type = col.gameObject.GetComponent<collect>().type;

            // Types other than "cube" and "magic" are not counted but are still hidden.
            switch (collectable_type)
            {
                case "cube":
                    cubes_collected++;
                    break;

                case "magic":
                    magic_collected++;
                    break;
            }
            col.gameObject.SetActive(false);
        }
    }
}
