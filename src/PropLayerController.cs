using UnityEngine;

public class PropLayerController : MonoBehaviour
{
    public Transform player;
    [SerializeField]
    float offSetPos;
    [SerializeField]
    string frontLayer;
    [SerializeField]
    string backLayer;

    SpriteRenderer spriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Front layer only when the player is above prop y plus offSetPos; e.g. prop y 2, offset
        // 0.5: player y 2.6 is front, 2.5 is back.
        if (player.position.y > transform.position.y + offSetPos)
        {
            spriteRenderer.sortingLayerName = frontLayer;
        } else
        {
            spriteRenderer.sortingLayerName = backLayer;
        }
    }
}
