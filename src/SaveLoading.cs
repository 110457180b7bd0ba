/*
 * Writes the current game as JSON files in the user's Saved Games folder, lists them as entries in
 * the load menu and restores a chosen one. SaveSceneSettings gathers state from GameManager and
 * the scene's managers into a SavedScene, and FillSaves rebuilds the menu from every file that
 * parses. Clicking an entry runs LoadSavedScene, which copies positions into GameManager's scene
 * list and the rest into its aux fields, then GameManager.LoadGame, whose scene-load coroutine
 * applies those fields once the Game scene is ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SaveLoading : MonoBehaviour
{
    [SerializeField] private List<SavedScene> savedGames;

    // Coloca dentro das save games da pessoa para evitar problemas
    // É agora uma função para garantir os fundamentos existem
    public static String GetSavePath()
    {
        // Also sets GameManager's static path fields, which the other methods here read;
        // LoadAllSaves calls this first so they are filled.
        GameManager.documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        GameManager.saveDirectory = Path.Combine(GameManager.documentsPath, "Saved Games/" + Application.productName);

        // Garante que o diretório existe
        if (!Directory.Exists(GameManager.saveDirectory))
        {
            Directory.CreateDirectory(GameManager.saveDirectory);
        }
        
        return GameManager.saveDirectory;
    }
    
    // Create save
    public void SaveSceneSettings()
    {
        try
        {
            // The player's position is written into currentScene before serializing, so the saved
            // CurrentScene carries it.
            GameManager.Instance.currentScene.lastSavedCoords = GameManager.Instance.currentScenesManager.playerController.transform.position;
            // The file name comes from the current time, and the full path is stored inside the
            // save so DeleteSave can find the file later.
            var path = GetSavePath() + "/" + DateTime.Now.ToString("dd-MM-yyyy HH-mm-ss") + ".derpydata";
            string json = JsonUtility.ToJson(new SavedScene
            {
                SaveName = GameManager.Instance.saveName.text,
                SaveDate = DateTime.Now.ToString("dd/MM/yyyy - HH:mm:ss"),
                Scenes = GameManager.Instance.scenes,
                CurrentScene = GameManager.Instance.currentScene,
                FetchActive = GameManager.Instance.currentScenesManager.fetchActive,
                FinishedFetching = GameManager.Instance.currentScenesManager.finishedFetching,
                OpenAttic = GameManager.Instance.currentScenesManager.atticOpen,
                CurrentGeneratedItems = GameManager.Instance.currentFetchItemsManager.generatedObjects,
                DayDuration = GameManager.Instance.currentTimeManager.dayDuration,
                CurrentTime = GameManager.Instance.currentTimeManager.currentTime,
                TotalTime = GameManager.Instance.currentTimeManager.totalTime,
                FilePath = path
            }, true);
            if (!Directory.Exists(GameManager.saveDirectory))
            {
                Directory.CreateDirectory(GameManager.saveDirectory);
            }
            File.WriteAllText(path, json);
            Debug.Log($"SceneSettings saved successfully to {GameManager.saveDirectory}");
            // The menu is rebuilt only after a successful write; any exception is logged and the
            // list stays as it was.
            FillSaves();
        }
        catch (Exception ex)
        {
            Debug.LogError($"Failed to save SceneSettings: {ex.Message}");
        }
    }

    // Initialize necessary scriptable objects
    public void LoadSavedScene(SavedScene sceneToLoad)
    {
        SceneSettings[] loadedScenes = sceneToLoad.Scenes;

        // Positions are matched by scene name; scenes absent from the save keep their current
        // coordinates.
        foreach (var scene in GameManager.Instance.scenes)
        {
            // Check if a scene with the same name exists in loadedScenes
            foreach (var loadedScene in loadedScenes)
            {
                if (scene.Name == loadedScene.Name)
                {
                    // Overwrite the coords with the loaded data
                    scene.lastSavedCoords = loadedScene.lastSavedCoords;
                }
            }

            // GameManager's load coroutine reads these aux fields after the Game scene loads. The
            // loop assigns them once per scene with the same values, so an empty scene list leaves
            // them unchanged.
            GameManager.Instance.auxDayDuration = sceneToLoad.DayDuration;
            GameManager.Instance.auxCurrentTime = sceneToLoad.CurrentTime;
            GameManager.Instance.auxTotalTime = sceneToLoad.TotalTime;
            GameManager.Instance.auxIsFetching = sceneToLoad.FetchActive;
            GameManager.Instance.auxFetchFinished = sceneToLoad.FinishedFetching;
            GameManager.Instance.auxAtticOpen = sceneToLoad.OpenAttic;
            GameManager.Instance.auxItemsSaved = sceneToLoad.CurrentGeneratedItems;

            // currentScene becomes the live entry from GameManager.scenes with the saved name, not
            // the deserialized copy; with no match it stays as before.
            if (scene.Name == sceneToLoad.CurrentScene.Name)
            {
                GameManager.Instance.currentScene = scene;
            }
        }
    }

    /// <summary>
    /// Returns null both for a missing file and for a read or parse failure, logging each case.
    /// </summary>
    public static SavedScene LoadSave(String path)
    {
        try
        {
            if (File.Exists(path))
            {
                return JsonUtility.FromJson<SavedScene>(File.ReadAllText(path));
            }

            Debug.LogWarning($"File not found: {path}");
            return null;
        }
        catch (Exception ex)
        {
            Debug.LogError($"Failed to load SceneSettings: {ex.Message}");
            return null;
        }
    }
    
    public static SavedScene[] LoadAllSaves()
    {
        GetSavePath();
        
        try
        {
            if (Directory.Exists(GameManager.saveDirectory))
            {
                // Every .derpydata file is parsed and unreadable ones are dropped;
                // Directory.GetFiles does not promise any order.
                return Directory.GetFiles(GameManager.saveDirectory, "*.derpydata")
                    .Select(LoadSave)
                    .Where(saves => saves != null)
                    .ToArray();
            }

            Debug.LogWarning($"Directory not found: {GameManager.saveDirectory}");
            return Array.Empty<SavedScene>();

        }
        catch (Exception ex)
        {
            Debug.LogError($"Failed to load all SceneSettings: {ex.Message}");
            return Array.Empty<SavedScene>();
        }
    }

    // Não apagar!! Gera UI com os saves
    public void FillSaves()
    {
        // clear list
        if (savedGames != null)
            savedGames.Clear();

        // GetComponentsInChildren includes the container itself, hence the check below. Destroy
        // takes effect at the end of the frame.
        foreach (var child in GameManager.Instance.savesContainer.GetComponentsInChildren<RectTransform>())
        {
            if (child != GameManager.Instance.savesContainer) // Avoid destroying myself
                Destroy(child.gameObject);
        }

        savedGames = new List<SavedScene>(LoadAllSaves());
        
        foreach (var item in savedGames)
        {
            // Children are found by path, so the prefab must keep HorizontalGroup/Snapshot, the
            // SaveName and SaveDate texts under HorizontalGroup/VerticalGroup, and SaveDelete,
            // plus a Button on its root.
            GameObject thisSave = Instantiate(GameManager.Instance.SavedGamePrefab, GameManager.Instance.savesContainer);
            var snapshotButton = thisSave.transform.Find("HorizontalGroup/Snapshot").transform.GetComponent<Button>();
            var nameText = thisSave.transform.Find("HorizontalGroup/VerticalGroup/SaveName").transform.GetComponent<TMPro.TMP_Text>();
            var dateText = thisSave.transform.Find("HorizontalGroup/VerticalGroup/SaveDate").transform.GetComponent<TMPro.TMP_Text>();
            var playButton = thisSave.GetComponent<Button>();
            var deleteButton = thisSave.transform.Find("SaveDelete").transform.GetComponent<Button>();
                
            // Nome e Data
            nameText.text = item.SaveName;
            dateText.text = item.SaveDate;
                
            // Adiciona o método para carregar o save
            playButton.onClick.AddListener(() => LoadGameWithSave(item));
            
            // Adiciona o método para apagar os saves
            deleteButton.onClick.AddListener(() => DeleteSave(thisSave, item));
        }
    }

    // Método que chama o load
    private void LoadGameWithSave(SavedScene thisSavedScene)
    {
        // Closes the menus and unblocks raycasts, then loads the save's data into GameManager
        // before starting the load, so the aux fields are set when the Game scene reads them.
        GameManager.Instance.loadMenu.SetActive(false);
        GameManager.Instance.optionsMenu.SetActive(false);
        GameManager.Instance.raycastBlocker.enabled = false;
        LoadSavedScene(thisSavedScene);
        GameManager.Instance.LoadGame();
    }

    // Método que apaga os saves
    private void DeleteSave(GameObject thisSave, SavedScene thisSavedScene)
    {
        // Apaga o arquivo
        File.Delete(thisSavedScene.FilePath);
        if (Directory.Exists(thisSavedScene.FilePath))
        {
            Debug.Log("Error deleting" + thisSavedScene.FilePath);
            return;
        }
        
        // Apaga da lista
        savedGames.Remove(thisSavedScene);
        
        // Apaga o game object
        Destroy(thisSave);
    }
    
    /// <summary>
    /// Plain data serialized with JsonUtility; field names become the JSON keys, so renaming one
    /// stops older files from filling it.
    /// </summary>
    public class SavedScene
    {
        public String SaveName;
        public String SaveDate;
        public SceneSettings[] Scenes;
        public SceneSettings CurrentScene;
        public FetchItem[] CurrentGeneratedItems;
        public bool FetchActive;
        public bool FinishedFetching;
        public bool OpenAttic;
        public float DayDuration;
        public float CurrentTime;
        public float TotalTime;
        public String FilePath;
    }
}
