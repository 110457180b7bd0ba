/*
 * Writes the TimeManager's clock string into this object's text every frame, in the 24-hour or
 * 12-hour form chosen by the public toggle.
 */
using UnityEngine;
using TMPro;

public class DigitalClock : MonoBehaviour
{
    public bool _24HourClock = true;
    private TimeManager tm;
    private TMP_Text display;
    private void Start()
    {
        tm = FindObjectOfType<TimeManager>();
        display = GetComponent<TMP_Text>();
    }
    private void Update()
    {
        if (_24HourClock)
            display.text = tm.Clock24Hour();
        else
            display.text = tm.Clock12Hour();
    }
}
