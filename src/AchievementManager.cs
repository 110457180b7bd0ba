/*
 * Wraps Steam achievements behind a singleton that persists across scenes. Each call builds an
 * Achievement handle from the given ID and reads or changes its State. IsAchievementUnlocked
 * serves as the guard for unlocking and clearing. CheckAllItems grants all_Items once every
 * collectible key exists in PlayerPrefs.
 */
using Steamworks.Data;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    public static AchievementManager Instance { get; private set; }

    void Awake()
    {
        if(!Instance){
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public bool IsAchievementUnlocked(string achId)
    {
        var ach = new Achievement(achId);
        Debug.Log("Achievement " + achId + " status: " + ach.State.ToString());
        return ach.State;
    }

    public void UnlockAchievement(string achId)
    {
        var ach = new Achievement(achId);
        // Trigger runs only while the achievement is still locked; passing true also asks Steam to
        // store the change at once.
        if (!IsAchievementUnlocked(achId))
            ach.Trigger(true);
        Debug.Log("Achievement " + achId + " status: " + ach.State.ToString());
    }

    public void ClearAchievement(string achId)
    {
        var ach = new Achievement(achId);
        if (IsAchievementUnlocked(achId))
            ach.Clear();
        Debug.Log("Achievement " + achId + " status: " + ach.State.ToString());
    }

    public void CheckAllItems()
    {
        // Only key presence counts, not stored values; one missing key out of the ten leaves the
        // achievement untouched.
        if(PlayerPrefs.HasKey("Blender")
        && PlayerPrefs.HasKey("CupMuffin")
        && PlayerPrefs.HasKey("Eclipse")
        && PlayerPrefs.HasKey("Figurine")
        && PlayerPrefs.HasKey("Joycon")
        && PlayerPrefs.HasKey("LEPlush")
        && PlayerPrefs.HasKey("Neighs")
        && PlayerPrefs.HasKey("RazNRG")
        && PlayerPrefs.HasKey("Shoes")
        && PlayerPrefs.HasKey("Toothbrush")
        ){
            UnlockAchievement("all_Items");
        }
    }
}
