/*
 * Runs a configurable list of interaction steps on a clickable object. Interact refreshes
 * localized texts and then either runs a DIALOGUE first entry alone, or starts one coroutine per
 * entry in array order up to the first DIALOGUE entry. InteractionTypeSolver handles scene moves,
 * timed player or prop speech, sounds, item collection with a PlayerPrefs tally, and custom
 * events. It also runs camera-driven DIALOGUE and INSPECT sequences that zoom in, advance
 * dialogueFlow one click per line, and zoom back. Many branches read FullInteraction[0] rather
 * than the entry at hand, so the first entry holds the shared settings.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using static ScenesManager;
using Cinemachine;
using TMPro;

public class Interaction : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction leftClick;
    /// <summary>
    /// PLAYERANIM, ANIMATION and MUSIC have no case in InteractionTypeSolver, so entries of those
    /// types do nothing when run.
    /// </summary>
    public enum InteractionType
    {
        MOVE,
        SPEECH,
        PLAYERANIM,
        ANIMATION,
        SOUND,
        MUSIC,
        PROPSPEECH,
        DIALOGUE,
        INSPECT,
        COLLECT,
        EVENT
    }
    /// <summary>
    /// One step of an interaction; MyBox's ConditionalField shows each field in the inspector only
    /// for the listed types.
    /// </summary>
    [System.Serializable]
    public class InteractionSettings
    {
        public string interactionID;
        public InteractionType type;
        [ConditionalField(nameof(type), inverse: false, InteractionType.SOUND, InteractionType.MOVE)]
        public string soundName;
        [ConditionalField(nameof(type), inverse: false, InteractionType.SPEECH, InteractionType.PROPSPEECH)]
        public string interactionText;
        [ConditionalField(nameof(type), inverse: false, InteractionType.DIALOGUE, InteractionType.INSPECT)]
        public SpriteRenderer inspectSprite;
        [ConditionalField(nameof(type), inverse: false, InteractionType.DIALOGUE, InteractionType.INSPECT)]
        public Transform zoomTarget;
        [ConditionalField(nameof(type), inverse: false, InteractionType.DIALOGUE, InteractionType.INSPECT)]
        public float zoomValue;
        [ConditionalField(nameof(type), inverse: false, InteractionType.DIALOGUE, InteractionType.INSPECT)]
        public float zoomSpeed;
        [ConditionalField(nameof(type), inverse: false, InteractionType.COLLECT)]
        public FetchItemsManager itemsManager;
        [ConditionalField(nameof(type), inverse: false, InteractionType.COLLECT)]
        public TMP_Text itemListText;
        [ConditionalField(nameof(type), inverse: false, InteractionType.DIALOGUE, InteractionType.INSPECT)]
        public InteractionSettings[] dialogueFlow;
        [ConditionalField(nameof(type), inverse: false, InteractionType.PROPSPEECH)]
        public GameObject propSpeechBox;
        [ConditionalField(nameof(type), inverse: false, InteractionType.PROPSPEECH)]
        public TMP_Text propSpeechTexts;
        [ConditionalField(nameof(type), inverse: false, InteractionType.MOVE)]
        public ScenesIds destination;
        [ConditionalField(nameof(type), inverse: false, InteractionType.SPEECH, InteractionType.PROPSPEECH)]
        public float duration;
        [ConditionalField(nameof(type), inverse: false, InteractionType.DIALOGUE)]
        public bool dialogueFinished;
        [ConditionalField(nameof(type), inverse: false, InteractionType.DIALOGUE, InteractionType.SPEECH, InteractionType.PROPSPEECH)]
        public UnityEvent onDialogueEnd;
        [ConditionalField(nameof(type), inverse: false, InteractionType.EVENT)]
        public UnityEvent onEvent;
    }

    [Separator("General Settings")]
    public ScenesManager scenesManager;
    public CinemachineVirtualCamera cvCam;
    public SpriteRenderer playerSprite;
    public PointClicker playerController;
    public Transform[] propWaypoints;

    [Separator("Interaction Settings")]
    public InteractionSettings[] FullInteraction;

    private GameObject lastActive;
    /// <summary>
    /// Whether the left mouse button is held, taken from the legacy Input API. Dialogue steps wait
    /// on it and reset it after each line, so one held press advances only one line.
    /// </summary>
    private bool isClicking;
    /// <summary>
    /// Handle of the repeat line started by a finished DIALOGUE, kept so repeated clicks do not
    /// stack it.
    /// </summary>
    private Coroutine propSpeechRunning;
    /// <summary>
    /// True while a prop speech box is shown; AnonAnimController reads it to drive the talk
    /// animation.
    /// </summary>
    public bool isTalking;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            isClicking = true;
        }
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            isClicking = false;
        }
    }

    public void Interact()
    {
        // Texts are reloaded on every interaction, so a language change applies the next time the
        // object is used.
        UpdateText(LanguageManager.Instance.GetLanguage());
        if (FullInteraction[0].type == InteractionType.DIALOGUE)
        {
            StartCoroutine(InteractionTypeSolver(FullInteraction[0]));
        }
        else
        {
            foreach (InteractionSettings interaction in FullInteraction)
            {
                // Returning stops the loop at the first DIALOGUE entry; coroutines already started
                // for earlier entries keep running.
                if (interaction.type == InteractionType.DIALOGUE)
                {
                    return;
                }

                StartCoroutine(InteractionTypeSolver(interaction));
            }
        }
    }
    IEnumerator InteractionTypeSolver(InteractionSettings thisInteraction)
    {
        Debug.Log(thisInteraction.type.ToString());
        switch (thisInteraction.type)
        {
            case InteractionType.MOVE:
                AudioManager.Instance.PlayEffect(thisInteraction.soundName);
                scenesManager.ChangeScene(thisInteraction.destination);
                break;
            case InteractionType.SPEECH:
                // The text goes to every TMP_Text under the player sprite, including inactive
                // ones.
                TMP_Text[] thisTexts = playerSprite.GetComponentsInChildren<TMP_Text>(true);
                foreach (TMP_Text thisText in thisTexts)
                {
                    thisText.text = thisInteraction.interactionText;
                }
                // If this entry is already in hasSpeech, the wait is skipped and the end event
                // fires at once.
                if (!playerController.hasSpeech.Contains(thisInteraction))
                {
                    playerController.hasSpeech.Add(thisInteraction);
                    yield return new WaitForSeconds(thisInteraction.duration);
                    playerController.hasSpeech.Remove(thisInteraction);
                }

                // GetPersistentEventCount only counts listeners set in the inspector, so listeners
                // added only from code never fire here.
                if (FullInteraction[0].onDialogueEnd.GetPersistentEventCount() > 0)
                    FullInteraction[0].onDialogueEnd.Invoke();
                break;
            case InteractionType.SOUND:
                AudioManager.Instance.PlayEffect(thisInteraction.soundName);
                break;
            case InteractionType.PROPSPEECH:
                thisInteraction.propSpeechTexts.text = thisInteraction.interactionText;
                thisInteraction.propSpeechBox.SetActive(true);
                isTalking = true;
                yield return new WaitForSeconds(thisInteraction.duration);
                thisInteraction.propSpeechBox.SetActive(false);
                isTalking = false;

                if (FullInteraction[0].onDialogueEnd.GetPersistentEventCount() > 0)
                    FullInteraction[0].onDialogueEnd.Invoke();

                // Clearing the handle lets the DIALOGUE branch start the repeat line again once
                // this one ends.
                propSpeechRunning = null;
                break;
            case InteractionType.DIALOGUE:
                // A finished DIALOGUE replays FullInteraction[1] as a timed line, so such objects
                // need a second entry.
                if (FullInteraction[0].dialogueFinished)
                {
                    if (propSpeechRunning == null)
                    {
                        propSpeechRunning = StartCoroutine(InteractionTypeSolver(FullInteraction[1]));
                    }
                    yield return null;
                    break;
                }


                GameManager.Instance.StartDialogue();
                cvCam.Follow = FullInteraction[0].zoomTarget;
                // Zoom and framing offset are saved before the offset is zeroed, so the camera is
                // restored to them afterwards.
                float currentZoom = cvCam.m_Lens.OrthographicSize;
                Vector3 currentOffset = cvCam.transform.GetComponentInChildren<CinemachineFramingTransposer>().m_TrackedObjectOffset;
                cvCam.transform.GetComponentInChildren<CinemachineFramingTransposer>().m_TrackedObjectOffset = Vector3.zero;
                // Yielding the enumerator runs ZoomLerp as a nested coroutine and resumes only
                // when it ends.
                yield return ZoomLerp(FullInteraction[0].zoomValue, FullInteraction[0].zoomSpeed);
                foreach (var item in FullInteraction[0].dialogueFlow)
                {
                    yield return DialogueTextSetter(item);
                    // Clearing the click flag here makes SPEECH lines, which do not reset it
                    // themselves, need a fresh press.
                    isClicking = false;
                }
                FullInteraction[0].dialogueFinished = true;
                yield return ZoomLerp(currentZoom, FullInteraction[0].zoomSpeed);

                cvCam.transform.GetComponentInChildren<CinemachineFramingTransposer>().m_TrackedObjectOffset = currentOffset;
                cvCam.Follow = playerSprite.transform;

                if (FullInteraction[0].onDialogueEnd.GetPersistentEventCount() > 0)
                    FullInteraction[0].onDialogueEnd.Invoke();

                GameManager.Instance.EndDialogue();
                break;
            // Same camera flow as DIALOGUE, but inspectSprite fades to full alpha while zooming in
            // and back to zero while zooming out. It has no finished flag and no end event.
            case InteractionType.INSPECT:
                GameManager.Instance.StartDialogue();
                float inspectCurrentZoom = cvCam.m_Lens.OrthographicSize;
                Vector3 inspectCurrentOffset = cvCam.transform.GetComponentInChildren<CinemachineFramingTransposer>().m_TrackedObjectOffset;

                cvCam.Follow = FullInteraction[0].zoomTarget;
                cvCam.transform.GetComponentInChildren<CinemachineFramingTransposer>().m_TrackedObjectOffset = Vector3.zero;
                yield return ZoomRevealLerp(FullInteraction[0].zoomValue, FullInteraction[0].zoomSpeed, 1f, FullInteraction[0].inspectSprite);
                foreach (var item in FullInteraction[0].dialogueFlow)
                {
                    yield return DialogueTextSetter(item);
                    isClicking = false;
                }
                yield return ZoomRevealLerp(inspectCurrentZoom, FullInteraction[0].zoomSpeed, 0f, FullInteraction[0].inspectSprite);

                cvCam.transform.GetComponentInChildren<CinemachineFramingTransposer>().m_TrackedObjectOffset = inspectCurrentOffset;
                cvCam.Follow = playerSprite.transform;

                GameManager.Instance.EndDialogue();
                break;
            case InteractionType.COLLECT:
                // CollectItem returns true when this pickup completes the set, which ends the
                // fetch before the entry is struck through.
                if(FullInteraction[0].itemsManager.CollectItem(gameObject))
                {
                    EndFetch();
                }
                // This is the post-it entry assigned by FetchItemsManager; the s tags draw it
                // struck through.
                string thisItemText = FullInteraction[0].itemListText.text;
                FullInteraction[0].itemListText.text = "<s>" + thisItemText + "</s>";
                string itemName = gameObject.name.Replace("(Clone)", "");
                // Per-item tally kept across sessions under the prefab name, the key GalleryItem
                // reads; a first pickup stores 1 and later ones add 1, so 2 becomes 3.
                if (PlayerPrefs.HasKey(itemName))
                {
                    PlayerPrefs.SetInt(itemName, PlayerPrefs.GetInt(itemName) + 1);
                }
                else
                {
                    PlayerPrefs.SetInt(itemName, 1);
                }
                AchievementManager.Instance.CheckAllItems();
                Debug.Log("Collected: " + itemName + " " + PlayerPrefs.GetInt(itemName));
                break;
            case InteractionType.EVENT:
                // The event comes from the first entry, not from the entry being handled.
                FullInteraction[0].onEvent.Invoke();
                break;
        }
    }

    /// <summary>
    /// Shows one line and waits for a click: SPEECH uses the player's texts, PROPSPEECH the entry's
    /// prop box, and any other type returns at once.
    /// </summary>
    IEnumerator DialogueTextSetter(InteractionSettings thisInteraction)
    {
        switch (thisInteraction.type)
        {
            case InteractionType.SPEECH:
                TMP_Text[] thisTexts = playerSprite.GetComponentsInChildren<TMP_Text>(true);
                foreach (TMP_Text thisText in thisTexts)
                {
                    thisText.text = thisInteraction.interactionText;
                }
                if (!playerController.hasSpeech.Contains(thisInteraction))
                {
                    playerController.hasSpeech.Add(thisInteraction);
                    yield return new WaitUntil(() => isClicking);
                    playerController.hasSpeech.Remove(thisInteraction);
                }
                break;
            case InteractionType.PROPSPEECH:
                thisInteraction.propSpeechTexts.text = thisInteraction.interactionText;
                thisInteraction.propSpeechBox.SetActive(true);
                isTalking = true;
                yield return new WaitUntil(() => isClicking);
                // Prop lines clear the flag themselves; the caller clears it again afterwards.
                isClicking = false;
                thisInteraction.propSpeechBox.SetActive(false);
                isTalking = false;
                break;
        }
    }

    /// <summary>
    /// Moves the orthographic size to thisZoom over thisSpeed seconds; from 5 to 3 over 2 seconds
    /// it is 4 after 1 second. A value of zero or less skips the loop and snaps straight to the
    /// target.
    /// </summary>
    IEnumerator ZoomLerp(float thisZoom, float thisSpeed)
    {
        float currentZoom = cvCam.m_Lens.OrthographicSize;
        float initialZoom = currentZoom;
        float elapsedTime = 0f;
        while (elapsedTime < thisSpeed)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / thisSpeed);

            currentZoom = Mathf.Lerp(initialZoom, thisZoom, t);
            cvCam.m_Lens.OrthographicSize = currentZoom;
            yield return null;
        }
        // The loop can stop just short of the target, so the final value is set exactly.
        cvCam.m_Lens.OrthographicSize = thisZoom;
    }

    /// <summary>
    /// Same timing as ZoomLerp, but also fades the sprite's alpha to thisAlpha while keeping its
    /// RGB unchanged.
    /// </summary>
    IEnumerator ZoomRevealLerp(float thisZoom, float thisSpeed, float thisAlpha, SpriteRenderer thisSprite)
    {
        float currentZoom = cvCam.m_Lens.OrthographicSize;
        float currentAlpha = thisSprite.color.a;
        float initialZoom = currentZoom;
        float initialAlpha = currentAlpha;
        float elapsedTime = 0f;
        while (elapsedTime < thisSpeed)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / thisSpeed);

            currentZoom = Mathf.Lerp(initialZoom, thisZoom, t);
            currentAlpha = Mathf.Lerp(initialAlpha, thisAlpha, t);
            cvCam.m_Lens.OrthographicSize = currentZoom;
            thisSprite.color = new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, currentAlpha);
            yield return null;
        }
        cvCam.m_Lens.OrthographicSize = thisZoom;
        thisSprite.color = new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, thisAlpha);
    }
    /// <summary>
    /// Reloads text from LanguageManager by interaction ID for SPEECH and PROPSPEECH entries and
    /// for each line of a DIALOGUE's dialogueFlow. INSPECT falls to the default case, so its lines
    /// keep their current text.
    /// </summary>
    public void UpdateText(string langCode)
    {
        foreach (InteractionSettings thisItem in FullInteraction)
        {
            switch (thisItem.type)
            {
                case InteractionType.SPEECH:
                case InteractionType.PROPSPEECH:
                    thisItem.interactionText = LanguageManager.Instance.GetLocalizedText(thisItem.interactionID);
                    break;
                case InteractionType.DIALOGUE:
                    for (int i = 0; i < thisItem.dialogueFlow.Length; i++)
                    {
                        thisItem.dialogueFlow[i].interactionText = LanguageManager.Instance.GetLocalizedText(thisItem.dialogueFlow[i].interactionID);
                    }
                    break;
                default: break;
            }
        }
    }
    /// <summary>
    /// Turns the fetch on in the scene manager, shows the item post-it and marks the attic closed.
    /// </summary>
    public void StartFetch()
    {
        scenesManager.fetchActive = true;
        scenesManager.finishedFetching = false;
        scenesManager.itemPostIt.SetActive(true);
        scenesManager.atticOpen = false;
    }
    /// <summary>
    /// Called by the COLLECT branch once every item is collected; it hides the post-it and marks
    /// fetching finished.
    /// </summary>
    public void EndFetch()
    {
        Debug.Log("Fetching completed");
        scenesManager.fetchActive = false;
        scenesManager.finishedFetching = true;
        scenesManager.itemPostIt.SetActive(false);
    }
    public void OpenAttic()
    {
        scenesManager.OpenAttic();
    }
    /// <summary>
    /// Sets the good-ending flag that CreditsBG reads, unlocks EndingA, then switches to the
    /// credits.
    /// </summary>
    public void WinGame()
    {
        GameManager.Instance.goodEnding = true;
        AchievementManager.Instance.UnlockAchievement("EndingA");
        GameManager.Instance.Credits();
    }
    public void GiveAchivement(string achId)
    {
        AchievementManager.Instance.UnlockAchievement(achId);
    }
}
