using UnityEngine;

public class TextBackPosition : MonoBehaviour
{
    [SerializeField] private float springForce = 10f;
    [SerializeField] private float damping = 0.9f;
    [SerializeField] private float threshold = 0.01f;

    private Rigidbody2D rb;
    private Vector2 originalPosition;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // The rest point is the local position at Start.
        originalPosition = transform.localPosition;
    }

    void FixedUpdate()
    {
        // Calculate the spring force
        Vector2 difference = (Vector2)transform.localPosition - originalPosition;
        // A force pulling back toward the start, in proportion to distance: 0.5 off with
        // springForce 10 gives 5.
        Vector2 springForce = -difference * this.springForce;

        // Calculate the damping force
        Vector2 dampingForce = -rb.velocity * damping;

        // Apply the forces to the Rigidbody2D
        if (difference.magnitude > threshold)
        {
            // Forces are added only outside the threshold; inside it the object snaps back and
            // stops so it does not jitter.
            rb.AddForce(springForce + dampingForce);
        }
        else
        {
            // If the object is within the threshold distance, stop it completely
            rb.velocity = Vector2.zero;

            // Set the object's position to its original position
            transform.localPosition = originalPosition;
        }
    }
}
