/*
 * Lets a CharacterController shove rigidbodies it walks into. Objects not tagged "no push" and not
 * too far below the player get a horizontal impulse pointing away from it.
 */
using UnityEngine;

public class physics_push : MonoBehaviour
{
    [SerializeField] private float force_magnitude;
    public float height;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnControllerColliderHit(ControllerColliderHit hit) {
        if (!hit.gameObject.CompareTag("no push")) {
        Rigidbody body = hit.collider.attachedRigidbody;
            // A body is skipped when its origin is more than height below the player's. With
            // height 1 and the player at y 5, a body at y 3.5 is not pushed.
            if ((body != null) && (hit.transform.position.y > transform.position.y - height)) 
            {
                Vector3 push_direction = hit.gameObject.transform.position - transform.position;
                // The vertical part is removed, so pushes stay horizontal.
                push_direction.y = 0;
                push_direction.Normalize();
                
                body.AddForceAtPosition(push_direction * force_magnitude, transform.position, ForceMode.Impulse);
            }
        }
    }
}
