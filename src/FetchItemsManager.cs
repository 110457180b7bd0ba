/*
 * Builds and tracks the items of a fetch quest. On Awake it takes the objects the game manager
 * returns, and GenerateObjects creates a hidden instance of each. Each instance gets its own
 * random room and a post-it list entry wired to its Interaction. GenerateSavedObjects rebuilds the
 * same set from saved records, restoring rooms and collected flags. SpawnObjects is called for the
 * current scene to place and show that scene's uncollected items at tagged spawn points.
 * CollectItem marks an item as collected and reports when the whole set is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FetchItemsManager : MonoBehaviour
{
    [SerializeField] private ScenesManager scenesManager;
    public Transform player;
    public List<GameObject> spawnPoints;
    public GameObject[] spawnObjects;
    public FetchItem[] generatedObjects;
    public List<FetchItem> spawnedObjects;
    public GameObject itemListPrefab;
    public GameObject itemListContainer;
    public List<GameObject> collectedItems;
    public List<ScenesManager.ScenesIds> spawnableRooms;
    private void Awake()
    {
        // Registration only happens when no manager is registered yet; a second instance leaves
        // the first registered but still generates its own items.
        if (!GameManager.Instance.currentFetchItemsManager)
        {
            GameManager.Instance.currentFetchItemsManager = this;
        }

        spawnObjects = GameManager.Instance.FetchAnonItems();
        GenerateObjects();
    }
    /// <summary>
    /// Destroys every Transform under the list container except those named ListTitle or ItemList.
    /// GetComponentsInChildren includes the container's own Transform, so the container is
    /// destroyed too unless it carries one of those names.
    /// </summary>
    private void EmptyPostit()
    {
        Transform[] postChildren = itemListContainer.GetComponentsInChildren<Transform>(true);
        foreach (var item in postChildren)
        {
            if (!item.name.Equals("ListTitle") && !item.name.Equals("ItemList"))
            {
                Destroy(item.gameObject);
            }
        }
    }
    /// <summary>
    /// Each object in spawnObjects becomes a hidden instance and one post-it entry. That entry, and
    /// this manager, are handed to the instance's first interaction, so a COLLECT interaction can
    /// report back and strike the entry through.
    /// </summary>
    public void GenerateObjects()
    {
        EmptyPostit();

        // If items are already spawned, the method returns here after the list was emptied,
        // leaving generatedObjects as it was.
        if (spawnedObjects.Count > 0) return;
        generatedObjects = new FetchItem[spawnObjects.Length];
        for (int i = 0; i <= spawnObjects.Length - 1; i++)
        {
            GameObject newObject = Instantiate(spawnObjects[i]);
            newObject.SetActive(false);
            // RandomScene removes each room it returns, so spawnableRooms needs at least as many
            // entries as there are objects; once it is empty, indexing it throws.
            ScenesManager.ScenesIds scene = RandomScene();
            // Instantiate appends (Clone) to the copy's name; stripping it leaves the prefab name,
            // which GenerateSavedObjects later passes to FetchThisItem.
            string cleanName = newObject.name.Replace("(Clone)", "");
            FetchItem item = new FetchItem() { itemName = cleanName, itemGO = newObject, scene = scene, isCollected = false };

            GameObject postText = Instantiate(itemListPrefab, itemListContainer.transform);
            UITranslator thisTranslator = postText.GetComponent<UITranslator>();
            // The entry text ID is taken from the first interaction, so every item prefab needs an
            // Interaction with at least one FullInteraction element.
            thisTranslator.uIElements[0].textID = item.itemGO.GetComponent<Interaction>().FullInteraction[0].interactionID;
            thisTranslator.UpdateText(thisTranslator.uIElements[0].textID);
            item.itemGO.GetComponent<Interaction>().scenesManager = scenesManager;
            item.itemGO.GetComponent<Interaction>().FullInteraction[0].itemsManager = this;
            item.itemGO.GetComponent<Interaction>().FullInteraction[0].itemListText = postText.GetComponent<TMPro.TMP_Text>();
            // PropLayerController is optional; when present it is given the player transform.
            PropLayerController thisProp = item.itemGO.GetComponent<PropLayerController>();
            if (thisProp != null)
            {
                thisProp.player = player;
            }

            generatedObjects[i] = item;
        }
    }
    /// <summary>
    /// Replaces the current items with ones rebuilt from saved records. Each record's itemName is
    /// looked up through the game manager, and the old instances are destroyed. Both tracking lists
    /// are cleared, then new instances are created in the saved rooms rather than random ones.
    /// </summary>
    public void GenerateSavedObjects(FetchItem[] savedItems)
    {
        EmptyPostit();

        spawnObjects = new GameObject[savedItems.Length];
        for (int i = 0; i <= savedItems.Length - 1; i++)
        {
            spawnObjects[i] = GameManager.Instance.FetchThisItem(savedItems[i].itemName);
        }

        if (generatedObjects.Length != 0)
        {
            foreach (var item in generatedObjects)
            {
                Destroy(item.itemGO);
            }
        }
        spawnedObjects.Clear();
        collectedItems.Clear();

        if (spawnedObjects.Count > 0) return;
        generatedObjects = new FetchItem[spawnObjects.Length];
        for (int i = 0; i <= spawnObjects.Length - 1; i++)
        {
            GameObject newObject = Instantiate(spawnObjects[i]);
            newObject.SetActive(false);
            newObject.GetComponent<Interaction>().scenesManager = scenesManager;
            string cleanName = newObject.name.Replace("(Clone)", "");
            ScenesManager.ScenesIds scene = savedItems[i].scene;
            FetchItem item = new FetchItem() { itemName = cleanName, itemGO = newObject, scene = scene, isCollected = false };

            GameObject postText = Instantiate(itemListPrefab, itemListContainer.transform);
            UITranslator thisTranslator = postText.GetComponent<UITranslator>();
            thisTranslator.uIElements[0].textID = item.itemGO.GetComponent<Interaction>().FullInteraction[0].interactionID;
            thisTranslator.UpdateText(thisTranslator.uIElements[0].textID);
            item.itemGO.GetComponent<Interaction>().FullInteraction[0].itemsManager = this;
            item.itemGO.GetComponent<Interaction>().FullInteraction[0].itemListText = postText.GetComponent<TMPro.TMP_Text>();
            PropLayerController thisProp = item.itemGO.GetComponent<PropLayerController>();
            if (thisProp != null)
            {
                thisProp.player = player;
            }

            generatedObjects[i] = item;
            // The collected flag comes from the game manager's auxItemsSaved at the same index,
            // not from savedItems, so that array must be in the same order and at least as long.
            generatedObjects[i].isCollected = GameManager.Instance.auxItemsSaved[i].isCollected;
            if (generatedObjects[i].isCollected)
            {
                // Adding restored items to collectedItems makes SpawnObjects skip them and gives
                // CollectItem's completion count its starting value.
                collectedItems.Add(newObject);
                newObject.SetActive(false);
            }
        }

        // Collected entries are wrapped in TextMeshPro strikethrough tags, and uncollected ones
        // are written back unchanged.
        foreach (var item in generatedObjects)
        {
            string stringText = item.itemGO.GetComponent<Interaction>().FullInteraction[0].itemListText.text;
            if (!item.isCollected)
            {
                item.itemGO.GetComponent<Interaction>().FullInteraction[0].itemListText.text = stringText;
            }
            else
            {
                item.itemGO.GetComponent<Interaction>().FullInteraction[0].itemListText.text = "<s>" + stringText + "</s>";
            }
        }
    }
    /// <summary>
    /// Marks each generated entry whose instance is item as collected, records it and hides it.
    /// Returns true once collectedItems holds at least as many entries as generated items. Each
    /// matching call adds an entry without checking for an existing one, so the count is of
    /// matching calls; for example, with 4 items the fourth matching call returns true.
    /// </summary>
    public bool CollectItem(GameObject item)
    {
        for (int i = 0; i < generatedObjects.Length; i++)
        {
            FetchItem generatedItem = generatedObjects[i];
            if (generatedItem.itemGO == item)
            {
                generatedItem.isCollected = true;
                generatedObjects[i] = generatedItem;
                collectedItems.Add(item);
                item.SetActive(false);
            }
        }
        Debug.Log("Collected: " + collectedItems.Count + " / " + generatedObjects.Length);
        if (collectedItems.Count >= generatedObjects.Length)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be chosen.
    /// Removing the first equal entry keeps that room from being handed out again.
    /// </summary>
    private ScenesManager.ScenesIds RandomScene()
    {
        ScenesManager.ScenesIds newScene = spawnableRooms[UnityEngine.Random.Range(0, spawnableRooms.Count)];
        spawnableRooms.Remove(newScene);
        return newScene;
    }
    /// <summary>
    /// Refreshes spawnPoints from objects tagged ItemPoint, then handles each item in turn. Items
    /// of other scenes are hidden and collected ones are skipped. Items already placed are shown
    /// again where they were, and the rest are placed at a spawn point.
    /// </summary>
    public void SpawnObjects(ScenesManager.ScenesIds currentScene)
    {
        spawnPoints = new List<GameObject>(GameObject.FindGameObjectsWithTag("ItemPoint"));
        for (int i = 0; i < generatedObjects.Length; i++)
        {
            FetchItem thisItem = generatedObjects[i];
            Debug.Log(thisItem);

            // The scene test comes first, so an item belonging to another scene is always hidden,
            // even if it was placed earlier.
            if (thisItem.scene != currentScene)
            {
                thisItem.itemGO.SetActive(false);
                continue;
            }

            if (collectedItems.Contains(thisItem.itemGO))
            {
                continue;
            }

            // Items in spawnedObjects keep their earlier position, so re-entering a scene only
            // reactivates them instead of choosing a new point.
            if (spawnedObjects.Contains(thisItem) && thisItem.isCollected == false)
            {
                thisItem.itemGO.SetActive(true);
                continue;
            }

            GameObject newSpawn = CheckSpawnPoint(thisItem);
            thisItem.spawnPoint = newSpawn;
            if (newSpawn)
            {
                thisItem.spawnPointName = newSpawn.name;
            }
            // Removing the chosen point keeps later items in this call from taking the same one.
            spawnPoints.Remove(newSpawn);

            if (thisItem.spawnPoint)
            {
                // Instances are created without a parent, so setting the local position here
                // places them at the spawn point's world position.
                thisItem.itemGO.transform.localPosition = thisItem.spawnPoint.transform.position;
                // The spawn point's parent must have a SpriteRenderer; the item copies that
                // parent's layer and sorting layer so it shares the prop's layer and draw order.
                thisItem.itemGO.layer = thisItem.spawnPoint.transform.parent.gameObject.layer;
                thisItem.itemGO.GetComponent<SpriteRenderer>().sortingLayerName = thisItem.spawnPoint.transform.parent.GetComponent<SpriteRenderer>().sortingLayerName;
                thisItem.itemGO.SetActive(true);
                spawnedObjects.Add(thisItem);
            }
        }
    }
    /// <summary>
    /// Resolves a spawn point for the item. A stored point wins; otherwise the last point in
    /// spawnPoints whose name equals spawnPointName is used; failing that, a random one. Any
    /// exception, such as indexing an empty list, is logged and returns null, which SpawnObjects
    /// treats as no placement.
    /// </summary>
    private GameObject CheckSpawnPoint(FetchItem thisItem)
    {
        try
        {
            // After a scene change the stored point is destroyed and compares equal to null under
            // Unity's overloaded ==, so the saved name is used to find its counterpart in the new
            // scene.
            if (thisItem.spawnPoint == null)
            {
                GameObject thisSpawnPoint = null;

                if (thisItem.spawnPointName != null || thisItem.spawnPointName != "")
                {
                    thisSpawnPoint = null;
                    foreach (GameObject item in spawnPoints)
                    {
                        if (item.name.Equals(thisItem.spawnPointName))
                        {
                            thisSpawnPoint = item;
                        }
                    }
                }

                if (thisSpawnPoint == null)
                {
                    thisSpawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
                }

                return thisSpawnPoint;
            }
            else
            {
                return thisItem.spawnPoint;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return null;
        }
    }
}
