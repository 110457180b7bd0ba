using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;
using TMPro;
using Cinemachine;

/// <summary>
/// Swaps rooms inside one Unity scene by replacing the background, camera bounds, pathfinding graph
/// and props. Only one load runs at a time, guarded by sceneLoading.
/// </summary>
public class ScenesManager : MonoBehaviour
{
    public enum ScenesIds
    {
        HALLWAY,
        UPSTAIRHALLWAY,
        KITCHEN,
        BATHROOM,
        ATTIC,
        LIVINGROOM,
        DERPYROOM
    }

    public SpriteRenderer SceneBG;
    public CinemachineConfiner camConfiner;
    public PointClicker playerController;
    public AIPath playerAIPath;
    public GameObject playerSprite;
    public GameObject speechBox;
    public GameObject flippedSpeechBox;
    public GameObject propContainer;
    public PolygonCollider2D currentCamConfiner;
    public FetchItemsManager itemSpawner;
    private float startingRadius;
    private float startingSpriteOffset;
    private float spriteToRadiusRatio;
    private AstarPath pathingSettings;
    private Coroutine newGameIntro, sceneLoading;
    
    public GameObject itemPostIt;
    public bool fetchActive;
    public bool finishedFetching;
    public bool atticOpen; 
    public CanvasGroup introGamePanel;
    public CanvasGroup openAtticPanel;
    public CanvasGroup gameOverPanel;
    public GraphicRaycaster raycastBlocker;
    public float fadeSpeed;
    private bool isFading;
    public bool introPlayed;

    private void Awake()
    {
        // Getting the parameters for the size increase/decrease
        startingSpriteOffset = playerSprite.transform.localPosition.y;
        startingRadius = playerAIPath.radius;
        spriteToRadiusRatio = startingSpriteOffset - startingRadius;
        // Only the first instance registers itself, so a later duplicate leaves the existing
        // manager in place.
        if (!GameManager.Instance.currentScenesManager)
            GameManager.Instance.currentScenesManager = this;
    }

    void Update()
    {
        // The parent's y drives scaling, not the sprite's, so the sprite's local offset doesn't
        // feed back into its own size.
        float pPos = playerSprite.transform.parent.position.y;
        pPos = Mathf.Clamp(pPos, GameManager.Instance.currentScene.minY, GameManager.Instance.currentScene.maxY);
        // Determine the scale factor
        float scaleFactor = Mathf.Lerp(
            GameManager.Instance.currentScene.maxScaleFactor,
            GameManager.Instance.currentScene.minScaleFactor,
            (pPos - GameManager.Instance.currentScene.minY) / (GameManager.Instance.currentScene.maxY - GameManager.Instance.currentScene.minY));
        // Apply the new scale only if it is positive
        if (scaleFactor > 0)
        {
            playerSprite.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1) * GameManager.Instance.currentScene.generalScaling;
            // The path radius shrinks with the sprite, so a far-away, smaller player can pass
            // through narrower gaps.
            playerAIPath.radius = startingRadius * scaleFactor;
        }
    }

    public AstarPath GetCurrentPath()
    {
        return pathingSettings;
    }

    public void ChangeScene(ScenesIds thisScene)
    {
        // Indexes into GameManager.scenes. This mapping follows the enum's declared order, so the
        // scenes array must use the same order.
        int sceneId = 0;
        switch (thisScene)
        {
            case ScenesIds.HALLWAY:
                sceneId = 0;
                break;
            case ScenesIds.UPSTAIRHALLWAY:
                sceneId = 1;
                break;
            case ScenesIds.KITCHEN:
                sceneId = 2;
                break;
            case ScenesIds.BATHROOM:
                sceneId = 3;
                break;
            case ScenesIds.ATTIC:
                sceneId = 4;
                break;
            case ScenesIds.LIVINGROOM:
                sceneId = 5;
                break;
            case ScenesIds.DERPYROOM:
                sceneId = 6;
                break;
        }

        // A request that arrives while a load is running is dropped, not queued.
        if (sceneLoading == null)
            sceneLoading = StartCoroutine(ChangeSceneAsync(sceneId));
    }

    public ScenesIds GetSceneByID(int thisScene)
    {
        // Any number outside 0 to 6 falls back to HALLWAY.
        ScenesIds theScene = ScenesIds.HALLWAY;
        switch (thisScene)
        {
            case 0:
                theScene = ScenesIds.HALLWAY;
                break;
            case 1:
                theScene = ScenesIds.UPSTAIRHALLWAY;
                break;
            case 2:
                theScene = ScenesIds.KITCHEN;
                break;
            case 3:
                theScene = ScenesIds.BATHROOM;
                break;
            case 4:
                theScene = ScenesIds.ATTIC;
                break;
            case 5:
                theScene = ScenesIds.LIVINGROOM;
                break;
            case 6:
                theScene = ScenesIds.DERPYROOM;
                break;
        }
        return theScene;
    }

    IEnumerator ChangeSceneAsync(int sceneCode)
    {
        // Check if code exists in the list
        if (sceneCode >= GameManager.Instance.scenes.Length)
            yield return null;

        SceneSettings currentScene = GameManager.Instance.scenes[sceneCode];

        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.CINEMATIC)
            // Starting cycle
            GameManager.Instance.IsLoading();

        Debug.Log("Changing to scene: " + currentScene.Name);
        // Waiting for fade out
        yield return new WaitForSeconds(GameManager.Instance.fadeSpeed + 0.25f);

        // Saving previous scene coordinates
        if (GameManager.Instance.currentScene.Name != "EmptyScene")
        {
            // This must run before currentScene is reassigned, because it stores the position in
            // the room being left.
            GameManager.Instance.currentScene.lastSavedCoords = playerAIPath.transform.localPosition;
        }

        if (currentScene == GameManager.Instance.currentScene)
            yield return null;

        // Clearing props
        foreach (Transform child in propContainer.GetComponentsInChildren<Transform>(true))
        {
            // GetComponentsInChildren includes the container's own Transform, so it is excluded
            // here to keep the parent alive. The true argument also catches inactive props.
            if (child.gameObject != propContainer)
            {
                Destroy(child.gameObject);
            }
        }

        yield return GameManager.Instance.currentScene = currentScene; // this serves as a 1-frame wait (for some reason yield return null wasn't working here!?)

        // Destroying previous pathing if it exists
        if (pathingSettings != null)
        {
            // The old graph is destroyed a frame before the new one is instantiated, so the two
            // AstarPath objects are never live together.
            Destroy(pathingSettings.gameObject);
        }

        //Asynchronously loading things next frame
        yield return new WaitForEndOfFrame();
        // Creating new pathing
        yield return pathingSettings = Instantiate(GameManager.Instance.currentScene.scenePathingSettings);

        // Setting up the background
        SceneBG.sprite = currentScene.BGImage;
        SceneBG.transform.localScale = new Vector3(currentScene.BGScale, currentScene.BGScale, currentScene.BGScale);

        // Removing player's speech from the previous scene
        playerController.hasSpeech = new List<Interaction.InteractionSettings>();
        // Pathing stays off while the player is teleported, so it doesn't keep following a path
        // from the previous room.
        playerAIPath.enabled = false;

        // Changing player position to saved position
        if (currentScene.lastSavedCoords != currentScene.startingCoords)
        {
            playerAIPath.gameObject.transform.position = new Vector3(currentScene.lastSavedCoords.x, currentScene.lastSavedCoords.y, 0);
        }
        else
        {
            playerAIPath.gameObject.transform.position = new Vector3(currentScene.startingCoords.x, currentScene.startingCoords.y, 0);
        }

        // Changing camera confining if there is any
        if (currentScene.camConfiner != null)
        {
            // The shared collider is reshaped rather than replaced. Cinemachine caches the
            // confiner shape, so the cache is cleared after the points change.
            currentCamConfiner.points = currentScene.camConfiner.points;

            camConfiner.InvalidatePathCache();
        }

        // Adding props if there are any
        if (currentScene.linkedObjects != null && currentScene.linkedObjects.Length > 0)
        {
            // Instantiating props
            foreach (GameObject obj in currentScene.linkedObjects)
            {
                // Props are parented under propContainer so the next room change can clear them in
                // one sweep.
                GameObject inScene = Instantiate(obj, propContainer.transform);
                Interaction[] childrenInts = inScene.GetComponentsInChildren<Interaction>(true);
                if (childrenInts != null && childrenInts.Length > 0)
                {
                    foreach(var childInt in childrenInts) 
                    {
                        // Each prefab's Interaction components are given the live scene references
                        // at spawn time, including inactive children.
                        childInt.scenesManager = this;
                        childInt.cvCam = camConfiner.gameObject.GetComponent<CinemachineVirtualCamera>();
                        childInt.playerSprite = playerSprite.GetComponent<SpriteRenderer>();
                        childInt.playerController = playerSprite.transform.parent.GetComponent<PointClicker>();

                        PropLayerController thisProp = childInt.transform.GetComponent<PropLayerController>();
                        if (thisProp != null)
                        {
                            thisProp.player = childInt.playerController.transform;
                        }
                        Debug.Log(childInt.gameObject.name);
                        // This is specific for AtticTrapdoor the trapdoor opens the attic once the game restarts
                        if (childInt.gameObject.name.Equals("TrapDoor"))
                        {
                            // TrapDoor stays hidden until atticOpen is set, which CinematicCycle
                            // does before it reloads the upstairs hallway.
                            childInt.gameObject.SetActive(atticOpen);
                        }
                    }
                }
                // This is specific for Anomaly_1, that will spawn a fetch object in the scene and Anomaly_2
                if (obj.name.Equals("Anon_1"))
                {
                    inScene.GetComponent<Interaction>().FullInteraction[0].dialogueFinished = fetchActive;
                    // Anon_1 is shown until fetching is finished. After that, Anon_2 takes its
                    // place.
                    inScene.SetActive(!finishedFetching);
                }
                else if (obj.name.Equals("Anon_2"))
                {
                    inScene.GetComponent<Interaction>().FullInteraction[0].dialogueFinished = atticOpen;

                    inScene.SetActive(finishedFetching);
                }
            }
        }

        playerAIPath.enabled = true;

        // The intro runs only on the first room load of a session. introPlayed stops later loads
        // from repeating it.
        if (introPlayed == false)
        {
            GameManager.Instance.StartCinematic();
            // Just so the camera can settle a bit
            GameManager.Instance.PlayLoadedAnimation();
            yield return new WaitForSeconds(GameManager.Instance.fadeSpeed + 0.25f);
            if (newGameIntro == null)
            {
                yield return new WaitForSeconds(5.0f);
                // Fades the intro panel out to reveal the room after it has been held on screen
                // for 5 seconds.
                yield return newGameIntro = StartCoroutine(FadeCinematic(introGamePanel, 0.0f, fadeSpeed));
                introPlayed = true;
                yield return new WaitForSeconds(GameManager.Instance.fadeSpeed + 0.25f);
                GameManager.Instance.IsPlaying();
            }
        }

        yield return new WaitForSeconds(GameManager.Instance.fadeSpeed + 0.25f);
        // Ending cycle showing the scene again
        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.CINEMATIC)
            GameManager.Instance.IsPlaying();
        // Only spawns items if the fetch mode is on
        if (fetchActive)
        {
            // The spawner is keyed by the room's Name string, so names must match the cases in
            // StringToID.
            itemSpawner.SpawnObjects(StringToID(currentScene.Name));
        }
        // Releases the load guard. Any early exit that skipped this line would block all later
        // room changes.
        sceneLoading = null;
    }

    public void LoadState(SceneSettings thisScene)
    {
        if (sceneLoading == null)
            sceneLoading = StartCoroutine(LoadStateAsync(thisScene));
    }

    /// <summary>
    /// Same room swap as ChangeSceneAsync, used to restore a given SceneSettings. It doesn't save
    /// the outgoing room's position and never plays the intro, and it spawns fetch items before
    /// pathing is re-enabled.
    /// </summary>
    public IEnumerator LoadStateAsync(SceneSettings thisScene)
    {
        // get scene settings from the code
        SceneSettings currentScene = thisScene;
        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.CINEMATIC)
            // Starting cycle
            GameManager.Instance.IsLoading();

        Debug.Log("Changing to scene: " + currentScene.Name);
        // Waiting for fade out
        yield return new WaitForSeconds(GameManager.Instance.fadeSpeed + 0.25f);

        if (currentScene == GameManager.Instance.currentScene)
            yield return null;

        // Clearing props
        foreach (Transform child in propContainer.GetComponentsInChildren<Transform>(true))
        {
            if (child.gameObject != propContainer)
            {
                Destroy(child.gameObject);
            }
        }

        yield return GameManager.Instance.currentScene = currentScene; // this serves as a 1-frame wait (for some reason yield return null wasn't working here!?)

        // Destroying previous pathing if it exists
        if (pathingSettings != null)
        {
            Destroy(pathingSettings.gameObject);
        }

        //Asynchronously loading things next frame
        yield return new WaitForEndOfFrame();
        // Creating new pathing
        yield return pathingSettings = Instantiate(GameManager.Instance.currentScene.scenePathingSettings);

        // Setting up the background
        SceneBG.sprite = currentScene.BGImage;
        SceneBG.transform.localScale = new Vector3(currentScene.BGScale, currentScene.BGScale, currentScene.BGScale);

        // Removing player's speech from the previous scene
        playerController.hasSpeech = new List<Interaction.InteractionSettings>();
        playerAIPath.enabled = false;

        // Changing player position to saved position
        if (currentScene.lastSavedCoords != currentScene.startingCoords)
        {
            playerAIPath.gameObject.transform.position = new Vector3(currentScene.lastSavedCoords.x, currentScene.lastSavedCoords.y, 0);
        }
        else
        {
            playerAIPath.gameObject.transform.position = new Vector3(currentScene.startingCoords.x, currentScene.startingCoords.y, 0);
        }

        // Changing camera confining if there is any
        if (currentScene.camConfiner != null)
        {
            currentCamConfiner.points = currentScene.camConfiner.points;

            camConfiner.InvalidatePathCache();
        }

        // Adding props if there are any
        if (currentScene.linkedObjects != null && currentScene.linkedObjects.Length > 0)
        {
            // Instantiating props
            foreach (GameObject obj in currentScene.linkedObjects)
            {
                GameObject inScene = Instantiate(obj, propContainer.transform);

                Interaction[] childrenInts = inScene.GetComponentsInChildren<Interaction>(true);
                if (childrenInts != null && childrenInts.Length > 0)
                {
                    foreach(var childInt in childrenInts) 
                    {
                        childInt.scenesManager = this;
                        childInt.cvCam = camConfiner.gameObject.GetComponent<CinemachineVirtualCamera>();
                        childInt.playerSprite = playerSprite.GetComponent<SpriteRenderer>();
                        childInt.playerController = playerSprite.transform.parent.GetComponent<PointClicker>();

                        PropLayerController thisProp = childInt.transform.GetComponent<PropLayerController>();
                        if (thisProp != null)
                        {
                            thisProp.player = childInt.playerController.transform;
                        }

                        // This is specific for AtticTrapdoor the trapdoor opens the attic once the game restarts
                        if (childInt.gameObject.name.Equals("TrapDoor"))
                        {
                            childInt.gameObject.SetActive(atticOpen);
                        }
                    }
                }
                // This is specific for Anomaly_1, that will spawn a fetch object in the scene and Anomaly_2
                if (obj.name.Equals("Anon_1"))
                {
                    inScene.GetComponent<Interaction>().FullInteraction[0].dialogueFinished = fetchActive;
                    inScene.SetActive(!finishedFetching);
                }
                else if (obj.name.Equals("Anon_2"))
                {
                    inScene.GetComponent<Interaction>().FullInteraction[0].dialogueFinished = atticOpen;

                    inScene.SetActive(finishedFetching);
                }
            }
        }
        // Only spawns items if the fetch mode is on
        if (fetchActive)
        {
            itemSpawner.SpawnObjects(StringToID(currentScene.Name));
        }

        playerAIPath.enabled = true;
        yield return new WaitForSeconds(GameManager.Instance.fadeSpeed + 0.25f);
        // Ending cycle showing the scene again
        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.CINEMATIC)
            GameManager.Instance.IsPlaying();

        sceneLoading = null;
    }

    /// <summary>
    /// Names must match SceneSettings.Name exactly, including case. Any unknown name maps to
    /// HALLWAY.
    /// </summary>
    private ScenesIds StringToID(string str)
    {
        switch (str)
        {
            case "DerpyHallway":
                return ScenesIds.HALLWAY;
            case "DerpyHallwayUpstair":
                return ScenesIds.UPSTAIRHALLWAY;
            case "DerpyKitchen":
                return ScenesIds.KITCHEN;
            case "DerpyBathroom":
                return ScenesIds.BATHROOM;
            case "DerpyAttic":
                return ScenesIds.ATTIC;
            case "DerpyLivingRoom":
                return ScenesIds.LIVINGROOM;
            case "DerpyRoom":
                return ScenesIds.DERPYROOM;
            default:
                return ScenesIds.HALLWAY;
        }
    }

    public void GameOver()
    {
        GameManager.Instance.StartCinematic();
        AchievementManager.Instance.UnlockAchievement("EndingB");
        // Fades from whatever alpha the panel already has, so repeated calls don't jump back to
        // transparent.
        StartCoroutine(FadeCanvasGroup(gameOverPanel.alpha, 1.0f, fadeSpeed));
    }

    /// <summary>
    /// Fades gameOverPanel over duration seconds of scaled time, then opens the credits 5 seconds
    /// after reaching the end alpha.
    /// </summary>
    IEnumerator FadeCanvasGroup(float startAlpha, float endAlpha, float duration)
    {
        float startTime = Time.time;
        float elapsedTime = 0.0f;

        isFading = true;

        // Blocks all user inputs until the screen is completely faded
        if (endAlpha == 1.0f) raycastBlocker.enabled = true;

        // Update alpha over time
        while (elapsedTime < duration)
        {
            // Time.time is used rather than accumulated deltas, so a frame hitch shortens the fade
            // instead of stretching it. A duration of 0 skips the loop and lands straight on
            // endAlpha.
            elapsedTime = Time.time - startTime;
            float t = Mathf.Clamp01(elapsedTime / duration); // Normalize time for smooth interpolation
            gameOverPanel.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
            yield return null; // Wait for the next frame
        }

        // Set the final alpha value to ensure precision
        gameOverPanel.alpha = endAlpha;
        if (endAlpha == 0.0f) raycastBlocker.enabled = false;
        isFading = false;
        yield return new WaitForSeconds(5.0f);
        GameManager.Instance.Credits();
    }

    /// <summary>
    /// Fades any cinematic panel from its current alpha to endAlpha over duration seconds.
    /// </summary>
    IEnumerator FadeCinematic(CanvasGroup cinematic, float endAlpha, float duration)
    {
        float startAlpha = cinematic.alpha;
        float startTime = Time.time;
        float elapsedTime = 0.0f;

        isFading = true;

        // Blocks all user inputs until the screen is completely faded
        if (endAlpha == 1.0f) raycastBlocker.enabled = true;

        // Update alpha over time
        while (elapsedTime < duration)
        {
            elapsedTime = Time.time - startTime;
            float t = Mathf.Clamp01(elapsedTime / duration); // Normalize time for smooth interpolation
            cinematic.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
            yield return null; // Wait for the next frame
        }

        // Set the final alpha value to ensure precision
        cinematic.alpha = endAlpha;

        // And also blocks raycast only after the screen is completely faded out
        if (endAlpha == 0.0f) raycastBlocker.enabled = false;

        isFading = false;
        yield return null;
    }

    public void OpenAttic()
    {
        // Holds the attic panel for 5 seconds between fading it in and fading it out.
        StartCoroutine(CinematicCycle(openAtticPanel, 5.0f, fadeSpeed));
    }

    private IEnumerator CinematicCycle(CanvasGroup cinematic, float duration, float fadeSpeed)
    {
        yield return new WaitForEndOfFrame();

        // Entering CINEMATIC first makes the nested scene load skip its own IsLoading and
        // IsPlaying calls.
        GameManager.Instance.StartCinematic();

        // Show cinematic scene
        yield return StartCoroutine(FadeCinematic(cinematic, 1.0f, fadeSpeed));

        // Set before the reload so the rebuilt upstairs hallway spawns TrapDoor active.
        atticOpen = true;

        // Show scene for a given duration
        yield return new WaitForSeconds(duration);

        // Load scene change
        yield return ChangeSceneAsync((int)ScenesIds.UPSTAIRHALLWAY);

        // Hide cinematic scene
        yield return StartCoroutine(FadeCinematic(cinematic, 0.0f, fadeSpeed));

        yield return new WaitForSeconds(0.5f);

        // Restart game
        GameManager.Instance.IsPlaying();
    }
}
