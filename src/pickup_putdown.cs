/*
 * Picks up, carries and drops rigidbodies in front of the camera. Pressing B outside menus either
 * drops the held object or raycasts forward up to pickup_range for a "pickup"-tagged one. Each
 * frame, a held object is pulled toward hold_parent by a force. Picking up parents the object to
 * hold_parent, switches off gravity and sets high drag. Dropping restores gravity and drag and
 * reparents it under moveable_objects. event_manager also calls both methods when loading a save.
 */
using UnityEngine;

public class pickup_putdown : MonoBehaviour
{
    public GameObject events;

    public Transform hold_parent;
    public Transform moveable_objects;
    /// <summary>
    /// Null means nothing is held; event_manager reads this when saving and loading.
    /// </summary>
    public GameObject held_object;
    public float pickup_range = 5.0f;
    public float move_force = 250f;
    private RigidbodyConstraints saved_constraints;
    
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (events.GetComponent<event_manager>().in_menu == false) {
            if (Input.GetKeyDown(KeyCode.B)) {
                if (held_object == null) {
                    RaycastHit hit;
                    if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, pickup_range)) {
                        if (hit.transform.gameObject.CompareTag("pickup")) {
                            pickup_object(hit.transform.gameObject);
                        }
                    }
                }
                else {
                    drop_object();
                }

            }
            if (held_object != null) {
                move_object();
            }
        }
    }

    private void move_object() {
        // Within 0.1 units of the hold point, no force is applied.
        if (Vector3.Distance(held_object.transform.position, hold_parent.position) > 0.1f) {
                Vector3 move_direction = (hold_parent.position - held_object.transform.position);
                // Force grows with distance, e.g. 2 units off at move_force 250 gives 500; given as
                // the impulse of this frame's share of it, so the pull does not grow with frame rate.
                held_object.GetComponent<Rigidbody>().AddForce(move_direction * move_force * Time.deltaTime, ForceMode.Impulse);
        }
    }

    public void pickup_object(GameObject pick_object) {
        // Objects without a Rigidbody are ignored, and held_object stays as it was.
        if (pick_object.GetComponent<Rigidbody>()) {
            Rigidbody object_rigidbody = pick_object.GetComponent<Rigidbody>();
            object_rigidbody.useGravity = false;
            // Drag of 10 damps the pull so the object slows as it nears the hold point;
            // drop_object restores drag 1 and angular drag 0.05.
            object_rigidbody.drag = 10;
            object_rigidbody.angularDrag = 10;
            object_rigidbody.transform.parent = hold_parent;
            held_object = pick_object;
        }
    }

    public void drop_object() {
        // Requires held_object to be non-null; every shown caller checks this first.
        Rigidbody object_rigidbody = held_object.GetComponent<Rigidbody>();
        object_rigidbody.useGravity = true;
        object_rigidbody.drag = 1;
        object_rigidbody.angularDrag = 0.05f;
        held_object.transform.parent = moveable_objects;
        held_object = null;
    }
}
