/*
 * Plays music and sound effects from named clips set in the inspector, and persists across scenes.
 * Start copies the Music and Effects arrays into name-keyed dictionaries and computes effective
 * volumes. Update pushes those volumes to the three audio sources each frame and picks menu or
 * game music from the GameManager state. Other scripts play effects by name, and the player object
 * registers its own source through SetPlayerSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;

public class AudioManager : MonoBehaviour
{
    [System.Serializable]
    public struct AudioAssets
    {
        public string name;
        public AudioClip effectSound;
    }

    public static AudioManager Instance;
    [SerializeField] AudioSource musicSource;
    [SerializeField] AudioSource effectsSource;
    [SerializeField] AudioSource playerSource;
    [SerializeField] AudioAssets[] Music;
    [SerializeField] AudioAssets[] Effects;
    private AudioClip MouseClick, MouseClicknt, CircleChose, CircleDrawing, IngredientPicked, IntgredientDrop, IngredientFail, BookChose, Summoning, SummonSuccess;
    IDictionary<string,AudioClip> MusicDictionary = new Dictionary<string,AudioClip>();
    IDictionary<string,AudioClip> EffectsDictionary = new Dictionary<string,AudioClip>();
    [HideInInspector]public bool musicEnabled;
    [Range(0f, 1f)] public float generalVolume;
    [Range(0f, 1f)] public float musicVolume;
    [Range(0f, 1f)] public float effectVolume;
    /// <summary>
    /// Effective volumes are each channel volume times generalVolume: music 0.5 with general 0.8
    /// gives 0.4. The setters recompute them and Update applies them.
    /// </summary>
    [ReadOnly] public float actualMusicVolume;
    [ReadOnly] public float actualEffectVolume;
    [ReadOnly] public bool isMuted;
    void Start()
    {
        if(Instance == null){
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        if(MusicDictionary.Count == 0){
            FillMusic();
        }
        if(EffectsDictionary.Count == 0){
            FillEffects();
        }
        actualMusicVolume = musicVolume * generalVolume;
        actualEffectVolume = effectVolume * generalVolume;
    }

    void Update()
    {
        musicSource.volume = actualMusicVolume;
        effectsSource.volume = actualEffectVolume;

        // playerSource is handed in from another object through SetPlayerSource and may be absent,
        // so it is checked before use.
        if(playerSource){
            playerSource.volume = actualEffectVolume;
        }
        // Cases are tested top to bottom, so the disabled-or-muted case wins over every game
        // state; a state not listed leaves the music as it is.
        switch(true){//decides what to play acording to the gamestate
            case true when !musicEnabled || isMuted:{
                if(musicSource != null && musicSource.isPlaying){
                    musicSource.Stop();
                }
                if(effectsSource != null && effectsSource.isPlaying){
                    effectsSource.Stop();
                }
                if(playerSource != null && playerSource.isPlaying){
                    playerSource.Stop();
                }
                
                break;
            }
            case true when GameManager.Instance.GetCurrentState() == GameManager.GameStates.MENU:{
                CheckMusic(musicSource, "MenuMusic");
                break;
            }
            case true when GameManager.Instance.GetCurrentState() == GameManager.GameStates.LOADING || 
            GameManager.Instance.GetCurrentState() == GameManager.GameStates.PAUSE || 
            GameManager.Instance.GetCurrentState() == GameManager.GameStates.PLAYING || 
            GameManager.Instance.GetCurrentState() == GameManager.GameStates.CINEMATIC || 
            GameManager.Instance.GetCurrentState() == GameManager.GameStates.DIALOGUE:{
                CheckMusic(musicSource, "GameMusic");
                break;
            }
            case true when GameManager.Instance.GetCurrentState() == GameManager.GameStates.CREDITS:{
                CheckMusic(musicSource, "MenuMusic");
                break;
            }
        }

    }

    private void FillMusic(){
        if(Music.Length == 0) return;
        foreach (AudioAssets thisMusic in Music)
        {
            // Dictionary.Add throws if two entries share a name, so names in the inspector array
            // must be unique.
            MusicDictionary.Add(thisMusic.name, thisMusic.effectSound);
        }
    }

    private void FillEffects(){
        if(Effects.Length == 0) return;
        foreach (AudioAssets thisEffect in Effects)
        {
            EffectsDictionary.Add(thisEffect.name, thisEffect.effectSound);
        }
    }

    private void CheckMusic(AudioSource thisSource, string thisMusic){
        if(!musicEnabled)return;
        if(!MusicDictionary[thisMusic] || MusicDictionary[thisMusic] == null){
            Debug.Log("Musica not found");
            return;
        }
        AudioClip audioToPlay = MusicDictionary[thisMusic];
        // This runs every frame, so returning when the same clip is already playing keeps the
        // track from restarting.
        if(thisSource.isPlaying && thisSource.clip == audioToPlay) return;
        thisSource.clip = audioToPlay;
        thisSource.Play();
    }

    public void PlayEffect(string name){
        if(isMuted)return;
        if(!EffectsDictionary[name] || EffectsDictionary[name] == null){
            Debug.Log("Effect not found");
            return;
        }
        AudioClip audioToPlay = EffectsDictionary[name];
        // PlayOneShot lets several effects overlap on the shared source without replacing its
        // clip.
        effectsSource.PlayOneShot(audioToPlay);
    }

    public void PlayEffectPlayer(string name){
        if(isMuted)return;
        // Skipping while the player source is busy lets callers request the same sound, such as
        // walking, every frame without stacking copies.
        if(playerSource.isPlaying) return;
        if(!EffectsDictionary[name] || EffectsDictionary[name] == null){
            Debug.Log("Effect not found");
            return;
        }
        AudioClip audioToPlay = EffectsDictionary[name];
        playerSource.PlayOneShot(audioToPlay);
    }

    public void StopEffectPlayer(){
        playerSource.Stop();
    }

    /// <summary>
    /// Muting only sets the flag; Update stops all three sources on its next frame, and effect
    /// calls return early.
    /// </summary>
    public void Mute(){
        isMuted = true;
    }
    public void UnMute(){
        isMuted = false;
    }

    /// <summary>
    /// Takes a 0 to 1 multiplier and rescales both effective volumes; the per-channel setters below
    /// change only their own.
    /// </summary>
    public void SetGeneralVolume(float thisMultiplier){
        this.generalVolume = thisMultiplier;
        actualMusicVolume = musicVolume * generalVolume;
        actualEffectVolume = effectVolume * generalVolume;
    }

    public void SetMusicVolume(float thisVolume){
        musicVolume = thisVolume;
        actualMusicVolume = musicVolume * generalVolume;
    }

    public void SetSXFVolume(float thisVolume){
        effectVolume = thisVolume;
        actualEffectVolume = effectVolume * generalVolume;
    }

    public void SetPlayerSource(AudioSource thisSource){
        playerSource = thisSource;
    }
}
