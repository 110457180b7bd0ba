/*
 * Drives the Boot, main menu and credits screens through World's typed commands, then checks
 * manager singletons, UI state, played sounds, files on disk and Steam achievements. World's
 * constructor has already loaded Boot before each test runs. Tests that must see files at startup
 * write them into the test's home first, then call Engine.Reset and load Boot again so the boot
 * reads them. Until advances frames toward a state, while Sounds and Look report what is playing
 * and what the UI shows.
 */
using System.IO;
using System.Linq;
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using Xunit;

/// <summary>Jobs of the Boot, MainMenu and Credits scenes.</summary>
public class MenuTests : World
{
    [Fact]
    public void BootWakesTheManagersOnceAndShowsTheMainMenu()
    {
        // The managers are counted after a round trip through Credits back to MENU, so a second
        // copy created on returning would fail Assert.Single.
        Run("wait 2", "click Credits");
        Assert.True(Until(() => State == GameManager.GameStates.MENU, 30));
        Run("wait 0.5");
        Assert.Single(Object.FindObjectsOfType<LanguageManager>());
        Assert.Single(Object.FindObjectsOfType<AudioManager>());
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        // On the menu the fade panel is fully transparent and the main menu, save and load buttons
        // stay hidden.
        Assert.Equal(0, Game.fadePanel.alpha);
        Assert.False(Game.mainMenuButton.activeSelf || Game.saveButton.activeSelf || Game.loadButton.activeSelf);
        Assert.Contains("MenuMusic", Sounds);
    }

    [Fact]
    public void BootListsTheSavesAlreadyOnDisk()
    {
        Directory.CreateDirectory(SaveFolder);
        // The save is written before the reboot below, so the load list can only show it if boot
        // reads the folder from disk.
        File.WriteAllText(Path.Combine(SaveFolder, "old.derpydata"), JsonUtility.ToJson(new SaveLoading.SavedScene { SaveName = "old", SaveDate = "today" }, true));
        Engine.Reset();
        Engine.Load("Boot");
        Run("wait 2", "click LoadGame");
        Assert.Contains("text SaveName: old", Look());
    }

    [Fact]
    public void CreditsFromTheMenuShowTheGoodEndingScrollAndReturn()
    {
        Run("wait 2", "click Credits");
        Assert.True(Until(() => State == GameManager.GameStates.CREDITS));
        Run("wait 0.5");
        Assert.True(Find<Transform>("GoodEnding").gameObject.activeSelf);
        Assert.False(Find<Transform>("BadEnding").gameObject.activeSelf);
        Assert.Contains("MenuMusic", Sounds);
        var container = Find<RectTransform>("CreditsContainer");
        Run("wait 8");
        // After 8 seconds the container has scrolled to y = 3000 - 1080 = 1920 and the state is
        // still CREDITS; it returns to MENU within 8 more seconds.
        Assert.Equal(3000 - 1080, container.localPosition.y);
        Assert.Equal(GameManager.GameStates.CREDITS, State);
        Assert.True(Until(() => State == GameManager.GameStates.MENU, 8));
    }

    [Fact]
    public void OptionsSetTheVolumesScreenAndMute()
    {
        Run("wait 2", "click Options", "set General 0.5", "set Music 0.5", "set SFX 0.4", "click FullScreen");
        var audio = AudioManager.Instance;
        // The expected values equal General times each channel slider: 0.5 × 0.5 = 0.25 for music
        // and 0.5 × 0.4 = 0.2 for effects, and the Music source uses the same 0.25.
        Assert.Equal(0.25f, audio.actualMusicVolume);
        Assert.Equal(0.2f, audio.actualEffectVolume);
        Assert.Equal(0.25f, Find<AudioSource>("Music").volume);
        Assert.False(Screen.fullScreen);
        // Changing options and screen mode leaves the game state on MENU.
        Assert.Equal(GameManager.GameStates.MENU, State);
        Run("click CloseOptions");
        Assert.False(Game.optionsMenu.activeSelf);
        // Closing options both hides the menu and disables the raycast blocker, so other buttons
        // take clicks again.
        Assert.False(Game.raycastBlocker.enabled);
    }

    [Fact]
    public void ButtonsClickOnceAndMuteSilencesEverythingUntilUnmuted()
    {
        Run("wait 2", "click Credits");
        Assert.True(Until(() => State == GameManager.GameStates.MENU));
        Run("wait 1", "click Options", "click CloseOptions");
        // Two button clicks yield exactly two Clicking sounds, one for each click.
        Assert.Equal(2, Sounds.Count(s => s == "Clicking"));
        Run("click Options", "click Mute", "wait 1");
        // PlayEffect is called directly, so the empty Sounds list shows that mute also silences
        // code-triggered effects and the music.
        AudioManager.Instance.PlayEffect("Clicking");
        Assert.Empty(Sounds);
        Run("click UnMute", "wait 1");
        // After unmuting, only the menu music is playing again.
        Assert.Equal(new[] { "MenuMusic" }, Sounds);
    }

    [Fact]
    public void LanguageRelocalisesTheMenuAndShowsItsFlag()
    {
        Run("wait 2");
        var dropdown = Find<TMPro.TMP_Dropdown>("Language");
        // The option order sets the indices, so "set Language 1" picks Portuguese.
        Assert.Equal(new[] { "English", "Portuguese" }, dropdown.options.Select(o => o.text));
        Run("set Language 1");
        var look = Look();
        Assert.Contains("text Label: Novo Jogo", look);
        // GalleryTitle stays "Gallery" in Portuguese while the new-game label changes, so the test
        // expects both texts exactly as written.
        Assert.Contains("text GalleryTitle: Gallery", look);
        Assert.Equal("Portuguese_Flag", Find<UnityEngine.UI.Image>("Flag").sprite.name);
        // An unknown key returns a bracketed placeholder that contains the key, not an empty
        // string.
        Assert.Equal("[MISSING TEXT: nope]", LanguageManager.Instance.GetLocalizedText("nope"));
        Assert.True(File.Exists(LanguageManager.GetLocalizationPath()));
    }

    [Fact]
    public void ANewerBundledLocalisationReplacesAnOlderOrUnreadableFileOnly()
    {
        var path = LanguageManager.GetLocalizationPath();
        // First boot: an unparsable file is replaced with the bundled localisation, which carries
        // "version": 1.
        File.WriteAllText(path, "not json");
        Engine.Reset();
        Engine.Load("Boot");
        Run("wait 2");
        Assert.Contains("text Label: New Game", Look());
        Assert.Contains("\"version\": 1", File.ReadAllText(path));
        // Second boot: the file is downgraded to version 0 with altered text, and the bundled
        // version 1 replaces it, so "New Game" returns.
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"version\": 1", "\"version\": 0").Replace("New Game", "Old Game"));
        Engine.Reset();
        Engine.Load("Boot");
        Run("wait 2");
        Assert.Contains("text Label: New Game", Look());
        // Third boot: a file at version 2 is newer than the bundle and is kept, so its "Newer
        // Game" text shows.
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"version\": 1", "\"version\": 2").Replace("New Game", "Newer Game"));
        Engine.Reset();
        Engine.Load("Boot");
        Run("wait 2");
        Assert.Contains("text Label: Newer Game", Look());
    }

    [Fact]
    public void SteamStartsAndAchievementsUnlockOnceAndClear()
    {
        Run("wait 1");
        // One second of frames is enough for the Steam client to be running.
        Assert.True(SteamClient.IsValid);
        var achievements = AchievementManager.Instance;
        achievements.UnlockAchievement("EndingA");
        // Unlocking the same achievement twice still leaves it simply unlocked.
        achievements.UnlockAchievement("EndingA");
        Assert.True(achievements.IsAchievementUnlocked("EndingA"));
        achievements.ClearAchievement("EndingA");
        Assert.False(new Achievement("EndingA").State);
        Run("quit");
        // The quit command shuts the Steam client down.
        Assert.False(SteamClient.IsValid);
    }

    [Fact]
    public void GalleryRevealsOnlyItemsEverCollected()
    {
        // The preference is set before the two seconds of frames run; the count shows 2, exactly
        // one item is revealed and nine stay hidden.
        PlayerPrefs.SetInt("Blender", 2);
        Run("wait 2");
        var look = Look();
        Assert.Contains("text Count: 2", look);
        Assert.Single(Object.FindObjectsOfType<GalleryItem>(), g => g.revealedImage.activeSelf);
        Assert.Equal(9, Object.FindObjectsOfType<GalleryItem>().Count(g => g.hiddenSprite.activeSelf));
    }

    [Fact]
    public void ExitQuitsOnlyFromTheMainMenu()
    {
        // Exit is clicked after starting a new game, and there it must not quit; after a reboot it
        // quits from the main menu.
        Run("wait 2", "click NewGame", "click Exit");
        Assert.False(Engine.quit);
        Engine.Reset();
        Engine.Load("Boot");
        Run("wait 2", "click Exit");
        Assert.True(Engine.quit);
    }
}
