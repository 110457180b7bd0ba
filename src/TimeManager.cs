/*
 * Runs the in-game clock and ends the game once it passes the late hour. Start converts the
 * inspector hours into Time.deltaTime units so the span from startingTime to lateTime lasts
 * dayDuration. While playing, Update advances totalTime and wraps it into currentTime, which the
 * getters and clock strings turn back into hours and minutes. The first instance registers itself
 * on GameManager in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeManager : MonoBehaviour
{
    [Tooltip("Use the 24 hour format (0 to 23)")]
    [SerializeField] private float startingTime;
    [SerializeField] private float lateTime;
    public float dayDuration = 30f;//A full day in minutes
    public float totalTime;
    public float currentTime;
    [SerializeField] private ScenesManager sceneManager;
    public const int hoursInDay = 24;
    public const int minutesInHour = 60;

    private void Awake()
    {
        if(!GameManager.Instance.currentTimeManager){
            GameManager.Instance.currentTimeManager = this;
        }
    }
    void Start()
    {
        // With starting 8, late 20 and duration 30, boundary is 720 and dayDuration becomes 60.
        // totalTime starts at 20 (8:00) and lateTime becomes 50, so 30 seconds pass before game
        // over.
        float boundary = (lateTime - startingTime) * minutesInHour;
        dayDuration = (dayDuration / boundary) * (minutesInHour*hoursInDay);
        totalTime = startingTime / hoursInDay * dayDuration;//The actual time you hace to wait
        lateTime = lateTime/hoursInDay * dayDuration;
    }

    void Update()
    {
        if(GameManager.Instance.GetCurrentState() == GameManager.GameStates.PLAYING){
            if(currentTime > lateTime){
                GameManager.Instance.goodEnding = false;
                sceneManager.GameOver();
                return;
            }
            totalTime += Time.deltaTime;
            currentTime = totalTime % dayDuration;
        }
    }

    public float GetHour()
    {
        float hourPerCent = currentTime * hoursInDay / dayDuration;
        return hourPerCent;
    }

    public float GetMinutes()
    {
        float minPerCent = (currentTime  * hoursInDay * minutesInHour / dayDuration) % minutesInHour;
        return minPerCent;
    }

    public string Clock24Hour(){
        return Mathf.FloorToInt(GetHour()).ToString("00") + ":" + Mathf.FloorToInt(GetMinutes()).ToString("00");
    }
    public string Clock12Hour(){
        int hour = Mathf.FloorToInt(GetHour());
        string sufix = "AM";
        // Hour 13 becomes 01 PM, hour 0 becomes 12 AM, and hour 12 stays 12 PM.
        if(hour >= 12){
            sufix = "PM";
            hour -= 12;
        }
        if(hour == 0){
            hour = 12;
        }
        return hour.ToString("00") + ":" + Mathf.FloorToInt(GetMinutes()).ToString("00") + " " + sufix;
    }

}
