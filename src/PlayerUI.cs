/*
 * Each frame raycasts UI graphics under the mouse with the GraphicRaycaster on this object. It
 * blocks the player's world clicks whenever any UI element lies under the pointer and re-enables
 * them otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerUI : MonoBehaviour
{
    public PointClicker player;
    private GraphicRaycaster m_Raycaster;
    private PointerEventData m_PointerEventData;
    private EventSystem m_EventSystem;

    // Start is called before the first frame update
    void Start()
    {
        m_Raycaster = GetComponent<GraphicRaycaster>();
        m_EventSystem = GetComponent<EventSystem>();
    }

    void Update()
    {
        m_PointerEventData = new PointerEventData(m_EventSystem)
        {
            position = Input.mousePosition
        };

        var results = new List<RaycastResult>();
        m_Raycaster.Raycast(m_PointerEventData,results);
        if(results.Count > 0){
            player.disableClick();
        }else{
            player.enableClick();
        }
    }

    /// <summary>
    /// Opens options through GameManager, the same call the player's Escape key makes.
    /// </summary>
    public void PauseClick(){
        GameManager.Instance.Options();
    }
}
