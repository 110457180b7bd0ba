using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.InputSystem;
using Pathfinding;
using TMPro;


public class PointClicker : MonoBehaviour
{
    //these are for using the PlayerInput
    private PlayerInput playerInput;
    private InputAction leftClick;
    private InputAction clickPosition;

    [SerializeField] private GameObject mousePoint;//Object that shows where the mouse moved
    private SpriteRenderer mouseSprite;//this is the main point of making the mouse an object
    [SerializeField] private float minMouseDistance;//this is the minimum distance the mouse needs to be from the pc to move the player
    [SerializeField] private LayerMask layerMask; //the layers that will actually be hit for player 
    [SerializeField] private AudioSource playerSource;
    [SerializeField] private Animator derpyAnim;
    [SerializeField] private Animator eyesAnim;
    [SerializeField] private AIDestinationSetter objective;
    [SerializeField] private AIPath pathing;
    private Vector3 mousePosition; //the vector of where the player clicked
    public GameObject lastInteractable;
    private Transform chosenPoint;
    private Transform Player;
    public List<Interaction.InteractionSettings> hasSpeech = new List<Interaction.InteractionSettings>();
    public TMP_Text speechBox;
    public TMP_Text flippedSpeechBox;
    public float maxBlinkRate;
    public float minBlinkRate;
    [SerializeField] SpriteRenderer derpyRenderer;
    [SerializeField] SpriteRenderer eyesRenderer;
    private Vector2 lastPosition;
    [HideInInspector]public bool canClick = true;
    private bool couldMove;
    private GameManager.GameStates lastState;

    void Awake()
    {
        EnhancedTouchSupport.Enable();
        playerInput = GetComponent<PlayerInput>(); //gets the component
        // The input asset must define actions named LeftClick and ClickPosition, or this lookup
        // fails.
        leftClick = playerInput.actions["LeftClick"]; //gets the variables for each key
        clickPosition = playerInput.actions["ClickPosition"];
        // AudioManager.Instance must already exist when this Awake runs.
        AudioManager.Instance.SetPlayerSource(playerSource);
        mouseSprite = mousePoint.transform.GetComponent<SpriteRenderer>();
        // The first SpriteRenderer child is taken as the body, replacing any value set in the
        // inspector, and its first child must hold the eyes renderer.
        derpyRenderer = transform.GetComponentInChildren<SpriteRenderer>();
        eyesRenderer = derpyRenderer.transform.GetChild(0).GetComponent<SpriteRenderer>();
        lastPosition.x = transform.position.x;
    }

    void Start(){
        StartCoroutine(Blinking());
    }

    void OnEnable(){
        leftClick.performed += ClickPressed;
    }

    void OnDisable(){
        leftClick.performed -= ClickPressed;
    }

    void ClickPressed(InputAction.CallbackContext context){
        if(GameManager.Instance.GetCurrentState() != GameManager.GameStates.PLAYING) return;
        // Clicks are ignored while the raycast blocker is on, in a non-playing state, or over UI.
        if(GameManager.Instance.raycastBlocker.enabled) return;
        if(!canClick) return;//if the click detection collides with a menu ui element this wont work
        Debug.Log(playerInput.name);
        CheckInteractable();
        // With no waypoint picked, the raw click point becomes the goal.
        if(chosenPoint == null){
                SetMousePositon(Camera.main.ScreenToWorldPoint(clickPosition.ReadValue<Vector2>()));//this reads where the mouse is on the screen and converts it to world space coordinates
        }
        //this will move the player only if the distance between the mouse and the player is more than what we set up on the minMouseDistance
        if (Vector3.Distance(transform.position, mousePosition) >= minMouseDistance && pathing.enabled)
        {
             //now moves
            pathing.canMove = true;
            derpyAnim.SetBool("isMoving",true);  
            eyesAnim.SetLayerWeight(1,1); 
        }else{
            //stops moving
            pathing.canMove = false;
            derpyAnim.SetBool("isMoving",false); 
            eyesAnim.SetLayerWeight(1,0); 
            // A click too close to move counts as arriving, so the interaction plays at once.
            if(lastInteractable != null){
                PlayInteraction(lastInteractable);
            }
        }
    }
    void PausePressed(){
        GameManager.Instance.Options();
    }

    void Update()
    {
        if(GameManager.Instance.GetCurrentState() != GameManager.GameStates.PLAYING){
            derpyAnim.speed = 0;
            eyesAnim.speed = 0;
            pathing.canMove = false;
            return;
        }
        if(Input.GetKeyDown(KeyCode.Escape)){
            PausePressed();
        }

        if(derpyAnim.GetBool("isMoving")){
            AudioManager.Instance.PlayEffectPlayer("Walking");
        }else{
            AudioManager.Instance.StopEffectPlayer();
        }
        derpyAnim.speed = 1;
        eyesAnim.speed = 1;
    }

    void LateUpdate()
    {
        if(GameManager.Instance.GetCurrentState() == GameManager.GameStates.DIALOGUE){
            SpeechBoxDir(derpyRenderer.flipX);
            return;
        }
        if(GameManager.Instance.GetCurrentState() != GameManager.GameStates.PLAYING) return;
        // Pathing can change z; it is pinned to 0 so the sprite keeps a fixed depth.
        transform.position = new Vector3(transform.position.x,transform.position.y,0);//just making sure the player never goes away from 0 of z
        // On arrival, or with pathing off, the pending interactable fires once and is then
        // cleared.
        if(!pathing.enabled || (pathing.reachedEndOfPath && !pathing.pathPending)){
            pathing.canMove = false;
            derpyAnim.SetBool("isMoving",false); 
            eyesAnim.SetLayerWeight(1,0); 
            if(lastInteractable != null){
                PlayInteraction(lastInteractable);
            }
        }
        CheckPlayerDir();
    }
    //Checks if the point clicked on the screen is close or on a valid interactable object defined by its layer mask
    private void CheckInteractable()
    {
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(clickPosition.ReadValue<Vector2>()),Vector2.zero,Mathf.Infinity,layerMask); //Physics2D.Raycast fires a line from where the mouse is, doesnt have direction not distance
        if (hit.collider != null)
        {
            // Clicking the same object again keeps the current target and waypoint.
            if(lastInteractable != null && lastInteractable == hit.collider.gameObject){
                return;
            }
            lastInteractable = hit.collider.gameObject; //if the collider is not null it was stricken, this will save the first object struck
            Interaction thisInteractable = lastInteractable.GetComponent<Interaction>();
            // Objects without waypoints keep the target but do not redirect movement.
            if(thisInteractable.propWaypoints == null || thisInteractable.propWaypoints.Length == 0){
                return;
            }
            if(thisInteractable.propWaypoints.Length > 1){
                // Waypoints 100 units or more away are never chosen; if all are that far,
                // chosenPoint stays null and the call below fails.
                float dist = 100;
                foreach (Transform newPos in thisInteractable.propWaypoints)
                {
                    if(Vector3.Distance(newPos.position, transform.position) < dist){
                        dist = Vector3.Distance(newPos.position, transform.position);
                        chosenPoint = newPos;
                    }
                }
                SetMousePositon(chosenPoint.position);
            }else{
                chosenPoint = thisInteractable.propWaypoints[0];
                SetMousePositon(thisInteractable.propWaypoints[0].position); //sets the waypoint to move, only if the closest waypoint 
            }
        }else{
            lastInteractable = null;
            chosenPoint = null;
        }
    }
    /// <summary>
    /// Only the current target runs, and afterwards both the target and waypoint are cleared so it
    /// plays once.
    /// </summary>
    private void PlayInteraction(GameObject InteractRequest){
        //if the character requested a different interrof object, dont play the interraction, else play, this might be for background characters
        if(lastInteractable != null){
            if(InteractRequest != lastInteractable)
                return;
        }

        InteractRequest.GetComponent<Interaction>().Interact();
        lastInteractable = null;
        chosenPoint = null;
    }
    private void CheckPlayerDir(){
        // Facing changes only while moving, so the sprite keeps its last direction when stopped.
        bool goneLeft = lastPosition.x > transform.position.x;
        if(pathing.canMove){
            derpyRenderer.flipX = goneLeft;
            eyesRenderer.flipX = derpyRenderer.flipX;
            if(goneLeft == false){
                Vector3 newPos = new Vector3(0.004f,0.004f,0);
                eyesRenderer.transform.localPosition = newPos;
            }else{
                Vector3 newPos = new Vector3(-0.004f,0.004f,0);
                eyesRenderer.transform.localPosition = newPos;
            }
            lastPosition.x = transform.position.x;
        }
        SpeechBoxDir(derpyRenderer.flipX);
    }

    private void SpeechBoxDir(bool flip){
        // Both bubbles stay hidden while there is no speech queued.
        if(hasSpeech.Count < 1){
            speechBox.enabled = false;
            flippedSpeechBox.enabled = false;
            return;
        }
        if(!flip){
            speechBox.enabled = true;
            flippedSpeechBox.enabled = false;
        }else{
            speechBox.enabled = false;
            flippedSpeechBox.enabled = true;
        }
    }

    public void enableClick(){canClick = true;}
    public void disableClick(){canClick = false;}

    IEnumerator Blinking(){
        while(true){
            eyesAnim.SetTrigger("Blink");
            // Random.Range swaps its bounds if they are reversed, so either order of the two rates
            // works.
            yield return new WaitForSeconds(UnityEngine.Random.Range(maxBlinkRate,minBlinkRate));
            eyesAnim.ResetTrigger("Blink");
        }
    }

    private void SetMousePositon(Vector3 newPos){
        mousePosition = newPos;
        // The goal is clamped to the current scene bounds; currentScene must be set.
        mousePosition.x = Mathf.Clamp(mousePosition.x,GameManager.Instance.currentScene.minBounds.x,GameManager.Instance.currentScene.maxBounds.x);
        mousePosition.y = Mathf.Clamp(mousePosition.y,GameManager.Instance.currentScene.minBounds.y,GameManager.Instance.currentScene.maxBounds.y);
        mousePosition.z = transform.position.z;
        mousePoint.transform.position = mousePosition;
    }
}
