/*
 * Connects the options sliders and the fullscreen toggle to AudioManager and the screen settings.
 */
using UnityEngine;
using UnityEngine.UI;


public class OptionsManager : MonoBehaviour
{
    public Slider generalSlider;
    public Slider musicSlider;
    public Slider sfxSlider;

    #region Volume Methods

    // Everytime the menu opens, updates the volume settings
    private void OnEnable()
    {
        // The sliders are reloaded from AudioManager on each enable, so they show values changed
        // elsewhere; the Set methods push slider values back.
        generalSlider.value = AudioManager.Instance.generalVolume;

        musicSlider.value = AudioManager.Instance.musicVolume;

        sfxSlider.value = AudioManager.Instance.effectVolume;
    }

    public void SetGeneralVolume()
    {
        AudioManager.Instance.SetGeneralVolume(generalSlider.value);
    }

    public void SetMusicVolume()
    {
        AudioManager.Instance.SetMusicVolume(musicSlider.value);
    }

    public void SetSXFVolume()
    {
        AudioManager.Instance.SetSXFVolume(sfxSlider.value);
    }

    #endregion

    public void FullScreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }
}
