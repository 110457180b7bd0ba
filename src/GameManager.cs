/*
 * Keeps one persistent object that owns the game's state machine, the screen fade and every scene
 * change. Menu and game code call the public methods, which go through ChangeGameState to set the
 * state, the time scale and the in-game menu buttons. LoadScene is the single path for switching
 * scenes: it enters LOADING, waits for the fade to opaque, loads the scene, then, depending on the
 * scene, fades back in, resets currentScene or pushes saved values into the new scene's managers.
 * The aux fields carry a chosen save's values across that load, and isFading is the flag the
 * coroutines poll to order fades and loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;

public class GameManager : MonoBehaviour
{
    public SaveLoading SLSystem;

    /// <summary>
    /// Filled by SaveLoading.GetSavePath each time it runs, and read by the save and load code.
    /// </summary>
    public static string documentsPath;
    public static string saveDirectory;
    #region Singleton Setup
    /// <summary>
    /// Set by the first GameManager to wake; later instances leave it unchanged.
    /// </summary>
    public static GameManager Instance { get; private set; }
    #endregion

    #region Sistema de Estados
    public enum GameStates
    {
        LOADING,
        MENU, 
        PAUSE,
        PLAYING,
        CINEMATIC,
        DIALOGUE,
        CREDITS
    }

    /// <summary>
    /// Only ChangeGameState writes this; Update, Options, DisableLoads and the menu buttons branch
    /// on it.
    /// </summary>
    [SerializeField] private GameStates currentGameState;
    public CanvasGroup fadePanel;
    public GraphicRaycaster raycastBlocker;
    
    #endregion

    #region Menu References
    public GameObject optionsMenu;
        public GameObject loadMenu;
        public GameObject mainMenuButton;
        public GameObject saveButton;
        public GameObject loadButton;
        public Transform savesContainer;
        public TMP_Text saveName;
        public GameObject SavedGamePrefab;
    #endregion

    #region Transições
    public float fadeSpeed;
    /// <summary>
    /// True while a FadeCanvasGroup coroutine runs; LoadScene and IsPlaying poll it so a scene load
    /// never starts before the screen is opaque.
    /// </summary>
    private bool isFading;
    #endregion

    #region Scene
    public TimeManager currentTimeManager;
    public ScenesManager currentScenesManager;
    public SceneSettings[] scenes;
    public SceneSettings currentScene;
    public FetchItemsManager currentFetchItemsManager;
    public GameObject[] allFetchItems;
    public int anonItemsCount;

    /// <summary>
    /// The aux fields hold a save's values from the moment it is picked in the menu until the Game
    /// scene has loaded, when LoadScene copies them into that scene's managers.
    /// </summary>
    public float auxDayDuration;
    public float auxCurrentTime;
    public float auxTotalTime;

    public bool auxIsFetching;
    public bool auxFetchFinished;
    public bool auxAtticOpen;
    
    public FetchItem[] auxItemsSaved;
    #endregion
    
    public bool goodEnding;
    
    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
        
        // The blocker is taken from the fade panel's parent canvas, so fadePanel must have a
        // parent carrying a GraphicRaycaster.
        raycastBlocker = fadePanel.transform.parent.GetComponent<GraphicRaycaster>();
        
        // Builds the load menu's save entries at startup.
        SLSystem.FillSaves();
    }

    private void Start()
    {
        // Keep on Main Menu (Coroutine)
        MainMenu();
    }
    
    #region [Itens de Fetch]

    /// <summary>
    /// Returns anonItemsCount distinct entries picked at random, or every entry when there are
    /// fewer. The HashSet rejects repeated picks, so with 5 items and anonItemsCount 3 the loop
    /// runs until 3 different items are drawn, and with anonItemsCount 8 it stops at 5. An empty
    /// array yields an empty result.
    /// </summary>
    public GameObject[] FetchAnonItems()
    {
        var itemsFetch = new List<GameObject>();
        var selectedItems = new HashSet<GameObject>();

        while (itemsFetch.Count < anonItemsCount && itemsFetch.Count < allFetchItems.Length)
        {
            var randomItem = allFetchItems[UnityEngine.Random.Range(0, allFetchItems.Length)];

            if (selectedItems.Add(randomItem))
            {
                itemsFetch.Add(randomItem);
            }
        }

        return itemsFetch.ToArray();
    }

    /// <summary>
    /// Matches by GameObject name and returns the first hit; when no name matches it falls back to
    /// the first item in the array.
    /// </summary>
    public GameObject FetchThisItem(String itemName)
    {
        foreach (var item in allFetchItems)
        {
            if (itemName.Equals(item.name))
            {
                return item;
            }
        }
        
        return allFetchItems[0];
    }
    #endregion
    
    #region Menu Methods

    public GameStates GetCurrentState()
    {
        return currentGameState;
    }
    /// <summary>
    /// Only MENU and PLAYING touch the blocker: off in the menu so its buttons take clicks, on in
    /// play. Other states leave it as it is.
    /// </summary>
    public void DisableLoads()
    {
        switch (currentGameState)
        {
            case GameStates.MENU:
                raycastBlocker.enabled = false;
                break;
            case GameStates.PLAYING:
                raycastBlocker.enabled = true;
                break;
        }
    }
    

    // Simplified State Switch
    private void ChangeGameState(GameStates state)
    {
        switch(state)
        {
            // Used to Load new scene
            case GameStates.LOADING:
                currentGameState = GameStates.LOADING;
                // Time.time stops advancing when timeScale is 0, so without this the fade started
                // next would never finish if loading began from PAUSE.
                Time.timeScale = 1;
                // Load Scene Animation
                PlayLoadAnimation();
                break;
            // In Main Menu
            case GameStates.MENU:
                currentGameState = GameStates.MENU;
                // The in-game menu buttons are hidden in the main menu and shown again on entering
                // PLAYING.
                mainMenuButton.SetActive(false);
                saveButton.SetActive(false);
                loadButton.SetActive(false);
                break;
            // Stop Game
            case GameStates.PAUSE:
                Time.timeScale = 0;
                currentGameState = GameStates.PAUSE;
                break;
            // Playing the Game Normally
            case GameStates.PLAYING:
                currentGameState = GameStates.PLAYING;
                mainMenuButton.SetActive(true);
                saveButton.SetActive(true);
                loadButton.SetActive(true);
                Time.timeScale = 1;
                break;
            // Playing Cinematic
            case GameStates.CINEMATIC:
                // CINEMATIC, DIALOGUE and CREDITS only record the state; the time scale and
                // buttons stay as they were.
                currentGameState = GameStates.CINEMATIC;
                break;
            // Playing Dialogue
            case GameStates.DIALOGUE:
                currentGameState = GameStates.DIALOGUE;
                break;
            case GameStates.CREDITS:
                currentGameState = GameStates.CREDITS;
                break;
        }
    }
    #endregion

    #region Technical Methods

        /// <summary>
        /// Entering LOADING also starts the fade to opaque.
        /// </summary>
        public void IsLoading()
        {
            ChangeGameState(GameStates.LOADING);
        }
        
        public void IsPlaying()
        {
            // Because of the pause, it could never properly fade in
            if(!isFading || currentGameState == GameStates.CINEMATIC)
            {
                PlayLoadedAnimation();
            }
            // The state becomes PLAYING whether or not a fade was started.
            ChangeGameState(GameStates.PLAYING);
        }

        #endregion

    #region Load Scenes

        public void MainMenu()
        {
            StartCoroutine(LoadScene("MainMenu"));
        }

        /// <summary>
        /// Every scene's saved position is reset to its starting point before the Game scene loads,
        /// so a new game ignores positions left from an earlier run or a loaded save.
        /// </summary>
        public void StartNewGame()
        {
            foreach (var scene in scenes)
            {
                scene.lastSavedCoords = scene.startingCoords;
            }
            StartCoroutine(LoadScene("Game"));
        }

        /// <summary>
        /// LoadScene treats this name as Game with the saved-state branch; LoadSavedScene must have
        /// filled the aux fields first.
        /// </summary>
        public void LoadGame()
        {
            StartCoroutine(LoadScene("LoadGame"));
        }

        public void Credits()
        {
            StartCoroutine(LoadScene("Credits"));
        }
        #endregion

    public void Options()
    {
        optionsMenu.SetActive(true);
        raycastBlocker.enabled = true;
        // Only PLAYING and DIALOGUE pause; opening options from the menu or during a load leaves
        // time running. Update resumes play once the menu is closed.
        if (currentGameState == GameStates.PLAYING || currentGameState == GameStates.DIALOGUE)
        {
            ChangeGameState(GameStates.PAUSE);
        }
    }

    #region Estados para momentos específicos de jogo

        public void StartDialogue()
        {
            ChangeGameState(GameStates.DIALOGUE);
        }

        public void EndDialogue()
        {
            ChangeGameState(GameStates.PLAYING);
        }

        public void StartCinematic()
        {
            ChangeGameState(GameStates.CINEMATIC);
        }

        public void EndCinematic()
        {
            ChangeGameState(GameStates.PLAYING);
        }

        #endregion

    #region Transições de Cena

        // Play Fade Out Effect
        public void PlayLoadAnimation()
        {
            // Starts from the panel's current alpha, so an interrupted fade carries on from where
            // it stopped.
            StartCoroutine(FadeCanvasGroup(fadePanel, fadePanel.alpha, 1, fadeSpeed));
        }

        // Play Fade In Effect
        public void PlayLoadedAnimation()
        {
            StartCoroutine(FadeCanvasGroup(fadePanel, fadePanel.alpha, 0, fadeSpeed));
        }

        /// <summary>
        /// Moves alpha linearly over duration seconds of scaled time: with duration 2 and alpha 0
        /// to 1, after 0.5 s t is 0.25 and alpha is 0.25. A duration of 0 or less skips the loop
        /// and sets the end alpha at once. The blocker turns on when the target is exactly 1 and
        /// off only when a fade to exactly 0 completes, so clicks stay blocked from the start of a
        /// fade out to the end of the next fade in.
        /// </summary>
        IEnumerator FadeCanvasGroup(CanvasGroup fadePanel, float startAlpha, float endAlpha, float duration)
        {
            float startTime = Time.time;
            float elapsedTime = 0f;
            isFading = true;

            if (endAlpha == 1)
            {
                raycastBlocker.enabled = true;   
            }

            while (elapsedTime < duration)
            {
                elapsedTime = Time.time - startTime;
                float t = Mathf.Clamp01(elapsedTime / duration);
                fadePanel.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
                yield return null;
            }

            fadePanel.alpha = endAlpha;
            if (endAlpha == 0)
            {
                raycastBlocker.enabled = false;
            }

            isFading = false;
        }
    #endregion

    #region Coroutine Load Scene

        IEnumerator LoadScene(String sceneName)
        {
            var isLoadGame = false;

            // LoadGame is not a real scene; it loads Game and sets isLoadGame so the saved-state
            // branch runs.
            if (sceneName.Equals("LoadGame"))
            {
                Debug.Log("Check " + sceneName);
                sceneName = "Game";
                isLoadGame = true;
            }
            
            // Muda para State de Load
            IsLoading();
            
            // Dá Fade Out
            while (isFading)
            {
                // StartCoroutine runs the fade up to its first yield at once, so isFading is
                // already true here and this waits until the screen is fully opaque.
                yield return null;
            }

            // Cria variável que faz o load
            var asyncLoadLevel = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
            
            // Fica a fazer wait até terminar
            while (!asyncLoadLevel.isDone)
            {
                yield return null;
            }

            // Causa que só termine na próxima frame, evitando problemas
            yield return new WaitForEndOfFrame();
            
            // Assim que acaba de dar load, faz processamento

            if (sceneName == "MainMenu")
            {
                // Dá Fade In
                PlayLoadedAnimation();
                // A placeholder SceneSettings stands in for currentScene while in the menu;
                // Credits instead clears it to null.
                currentScene = new SceneSettings { Name = "EmptyScene" };

                while (isFading)
                {
                    yield return null;
                }
                
                // Depois Acaba para em Menu State
                ChangeGameState(GameStates.MENU);
            }

            if (sceneName == "Credits")
            {
                // Dá Fade In
                PlayLoadedAnimation();
                currentScene = null;

                while (isFading)
                {
                    yield return null;
                }
                
                // Depois Acaba para em Credits State
                ChangeGameState(GameStates.CREDITS);
            }

            if (sceneName == "Game")
            {
                // Polls each frame until currentScenesManager is non-null. currentTimeManager and
                // currentFetchItemsManager get no wait of their own, so they must be set by the
                // time currentScenesManager is.
                while (currentScenesManager == null)
                {
                    yield return null;
                }
                
                Debug.Log("Check " + isLoadGame);
                // Checks scenes than decides what to do next
                if (isLoadGame)
                {
                    // A restored game skips the intro: introPlayed is set and the intro panel
                    // hidden, then the saved time, fetch flags and items are copied in from the
                    // aux fields.
                    currentScenesManager.introPlayed = true;
                    currentScenesManager.introGamePanel.alpha = 0;
                    currentTimeManager.dayDuration = auxDayDuration;
                    currentTimeManager.currentTime = auxCurrentTime;
                    currentTimeManager.totalTime = auxTotalTime;
                    currentScenesManager.fetchActive = auxIsFetching;
                    currentScenesManager.itemPostIt.SetActive(auxIsFetching);
                    currentScenesManager.finishedFetching = auxFetchFinished;
                    currentScenesManager.atticOpen = auxAtticOpen;
                    currentFetchItemsManager.generatedObjects = auxItemsSaved;
                    
                    // generatedObjects is assigned first, so the same saved array is the one
                    // passed to GenerateSavedObjects after LoadState.
                    currentScenesManager.LoadState(currentScene);
                    
                    currentFetchItemsManager.GenerateSavedObjects(currentFetchItemsManager.generatedObjects);
                }
                else
                {
                    // A new game shows the intro panel and starts in the hallway. Neither branch
                    // changes the state or fades in, so the game stays in LOADING with the screen
                    // opaque until IsPlaying is called.
                    currentScenesManager.introGamePanel.alpha = 1;
                    currentScenesManager.introPlayed = false;
                    currentScenesManager.ChangeScene(ScenesManager.ScenesIds.HALLWAY);
                }
            }
            
            // Listeners are added every time a scene loads. Buttons that survive the load, such as
            // those under this persistent object, drop the one added before so each click sounds once.
            Button[] allButtonsInScene = FindObjectsOfType<Button>(true);

            // Percorrer todos os botões e fazer um som ao clicar neles
            foreach (var button in allButtonsInScene)
            {
                button.onClick.RemoveListener(ButtonSound);
                button.onClick.AddListener(ButtonSound);
            }
        }
    #endregion
    #region Sons Interação c/ Menu

    /// <summary>
    /// LoadScene wires this to every Button; it plays the effect named Clicking through
    /// AudioManager.
    /// </summary>
    public void ButtonSound()
    {
        AudioManager.Instance.PlayEffect("Clicking");
    }
    
    #endregion

    // Sai da pausa quando o menu de opções é fechado
    private void Update()
    {
        // Any close of the options menu while paused returns to PLAYING, including a pause entered
        // from DIALOGUE.
        if (currentGameState == GameStates.PAUSE)
        {
            if (!optionsMenu.activeInHierarchy)
            {
                ChangeGameState(GameStates.PLAYING);
            }
        }
    }
}
