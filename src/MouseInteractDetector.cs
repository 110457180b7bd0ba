/*
 * While playing, each frame casts a zero-length 2D ray at the mouse's world point against the
 * mask. It sets the custom cursor when a collider is hit and logs its name. Otherwise it restores
 * the default cursor.
 */
using UnityEngine;

public class MouseInteractDetector : MonoBehaviour
{
    public LayerMask mask;
    public Texture2D cursorTexture;

    // Update is called once per frame
    void Update()
    {
        if(GameManager.Instance.GetCurrentState() != GameManager.GameStates.PLAYING) return;
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition),Vector2.zero,Mathf.Infinity,mask);
        if(hit){
            if(hit.transform.tag.Equals("Interactable")){
                Cursor.SetCursor(cursorTexture,Vector2.zero,CursorMode.Auto);
            }else{
                Cursor.SetCursor(cursorTexture,Vector2.zero,CursorMode.Auto);
            }
            Debug.Log(hit.transform.name);
        }else{
           Cursor.SetCursor(null,Vector2.zero,CursorMode.Auto); 
        }
    }
}
