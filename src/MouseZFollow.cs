using UnityEngine;

public class MouseZFollow : MonoBehaviour
{
    public GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps x and y and follows only the player's depth.
        transform.position = new Vector3(transform.position.x,transform.position.y,player.transform.position.z);
    }
}
