/*
 * Plays the Game scene the way a user would, through xUnit facts. Most facts start with NewGame,
 * act with taps, Walk and Talk, and pass command strings such as wait, click, tap, key, set and
 * point to Run. They then check game state, the current scene, HUD text, sounds, PlayerPrefs and
 * save files, and use Until to wait for conditions that take frames to come true. GoTo and Collect
 * build on Walk to cross the house's two floors. Speech and Lines read the shown speech box and
 * the fetch checklist.
 */
using System.IO;
using System.Linq;
using Steamworks.Data;
using TMPro;
using UnityEngine;
using Xunit;
using static ScenesManager.ScenesIds;

/// <summary>Jobs of the Game scene, played through the rooms, props and HUD as a user would.</summary>
public class GameTests : World
{
    /// <summary>
    /// These are the rooms on the upper floor. GoTo compares the start and the target against this
    /// list to decide whether the stairs have to be taken.
    /// </summary>
    static readonly string[] Upstairs = { "DerpyHallwayUpstair", "DerpyBathroom", "DerpyRoom", "DerpyAttic" };
    /// <summary>
    /// Names is indexed by the numeric ScenesIds value. Both GoTo and its door table depend on this
    /// order following the enum, so reordering the enum sends the walk to the wrong room.
    /// </summary>
    static readonly string[] Names = { "DerpyHallway", "DerpyHallwayUpstair", "DerpyKitchen", "DerpyBathroom", "DerpyAttic", "DerpyLivingRoom", "DerpyRoom" };

    /// <summary>
    /// Returns the flipped box whenever the plain one is disabled, even when neither box is
    /// showing.
    /// </summary>
    static Transform Speech => Player.speechBox.enabled ? Player.speechBox.transform : Player.flippedSpeechBox.transform;
    /// <summary>
    /// Includes inactive texts. It drops the first text under the container, and the facts compare
    /// what is left one for one with the generated fetch items.
    /// </summary>
    static string[] Lines => Game.currentFetchItemsManager.itemListContainer.GetComponentsInChildren<TMP_Text>(true).Skip(1).Select(t => t.text).ToArray();

    // Walks through the hallways to a room.
    static void GoTo(ScenesManager.ScenesIds room)
    {
        string name = Names[(int)room];
        if (Game.currentScene.Name == name) return;
        // From any room off a hallway the player first leaves to the hallway on the same floor.
        // The attic is left by its Hatch and every other room by its Exit.
        if (Game.currentScene.Name != "DerpyHallway" && Game.currentScene.Name != "DerpyHallwayUpstair")
            Walk(Game.currentScene.Name == "DerpyAttic" ? "Hatch" : "Exit", Upstairs.Contains(Game.currentScene.Name) ? "DerpyHallwayUpstair" : "DerpyHallway");
        // The hallway just reached may already be the target.
        if (Game.currentScene.Name == name) return;
        // The floor is changed only when the current hallway and the target are on different
        // floors. For example, going from DerpyKitchen to DerpyRoom takes Exit to DerpyHallway,
        // then StairsUp to DerpyHallwayUpstair, then BedroomDoor.
        if (Upstairs.Contains(name) != Upstairs.Contains(Game.currentScene.Name))
            Walk(Game.currentScene.Name == "DerpyHallway" ? "StairsUp" : "StairsDown", Upstairs.Contains(name) ? "DerpyHallwayUpstair" : "DerpyHallway");
        // The doors are indexed like Names. The two hallways have empty entries because the
        // earlier steps already end in them.
        var doors = new[] { "", "", "KitchenDoor", "BathroomDoor", "TrapDoor", "LivingRoomDoor", "BedroomDoor" };
        if (Game.currentScene.Name != name) Walk(doors[(int)room], name);
    }

    static void Collect(FetchItem item)
    {
        GoTo(item.scene);
        // The item has to be showing in its room before the tap. Collect then waits, with a limit
        // of 10, for the item to be hidden, which marks it as picked up.
        Assert.True(item.itemGO.activeSelf);
        Tap(item.itemGO.transform.position);
        Assert.True(Until(() => !item.itemGO.activeSelf, 10));
    }

    [Fact]
    public void NewGameResetsTheRoomsAndPlaysTheIntro()
    {
        // A non-starting position is planted in one scene first. Checking lastSavedCoords below
        // then proves that a new game resets every scene to its starting coordinates.
        Game.scenes[2].lastSavedCoords = new Vector2(5, -2);
        Run("wait 2", "click NewGame", "wait 6");
        Assert.Equal(GameManager.GameStates.CINEMATIC, State);
        Assert.Equal(1, Rooms.introGamePanel.alpha);
        Assert.Equal("DerpyHallway", Game.currentScene.Name);
        // While the intro cinematic plays, the panel is fully opaque. It is transparent once the
        // hallway is playing.
        Assert.True(Until(() => Playing("DerpyHallway")));
        Assert.Equal(0, Rooms.introGamePanel.alpha);
        Assert.All(Game.scenes, s => Assert.Equal(s.startingCoords, s.lastSavedCoords));
        Assert.True(Game.mainMenuButton.activeSelf);
        Assert.Contains("GameMusic", Sounds);
    }

    [Fact]
    public void TapsWalkThePlayerWithinTheRoomAndScaleIt()
    {
        NewGame();
        Tap(new Vector2(3, -5));
        Assert.Contains("Walking", Sounds);
        Run("wait 0.2");
        Assert.False(Find<SpriteRenderer>("Derpy").flipX);
        Assert.True(Until(() => !Player.GetComponent<Pathfinding.AIPath>().canMove, 5));
        // The marker ends at (3, -4.5) rather than the tapped (3, -5), and the player stops within
        // 0.1 of the marker.
        Assert.Equal(new Vector2(3, -4.5f), (Vector2)Find<Transform>("MousePoint").position);
        Assert.True(Vector2.Distance(Player.transform.position, new Vector2(3, -4.5f)) < 0.1f);
        // At that spot the player's scale is 1.5, checked to two decimals.
        Assert.Equal(1.5f, Find<Transform>("Derpy").localScale.x, 2);
        Tap(new Vector2(-3, -4.5f));
        Run("wait 0.2");
        Assert.True(Find<SpriteRenderer>("Derpy").flipX);
        Assert.True(Until(() => !Player.GetComponent<Pathfinding.AIPath>().canMove, 5));
        var stop = Player.transform.position;
        // A tap 0.1 beside the stopped player starts no walk, so the position stays exactly the
        // same.
        Tap(stop + new Vector3(0.1f, 0, 0));
        Run("wait 1");
        Assert.Equal(stop, Player.transform.position);
    }

    [Fact]
    public void SpeechWalksToTheOnlyWaypointAndPlaysItsSteps()
    {
        NewGame();
        // The plant's sorting layer starts as Back and becomes Front once the player has walked up
        // to it.
        Assert.Equal("Back", Find<SpriteRenderer>("Plant(Clone)").sortingLayerName);
        Run("point -4.5 -2.5");
        Assert.Equal("HandCursor", Engine.Cursor.name);
        Tap(Prop("Plant"));
        // Tapping the plant sends the player to its waypoint at (-4.5, -1.7), not to the tapped
        // point.
        Assert.Equal(new Vector2(-4.5f, -1.7f), (Vector2)Find<Transform>("MousePoint").position);
        Assert.True(Until(() => Player.hasSpeech.Count > 0, 5));
        Assert.Equal("A dusty plant.", Speech.GetComponent<TMP_Text>().text);
        // The flipped speech box is used exactly when the player's sprite is flipped.
        Assert.Equal(Find<SpriteRenderer>("Derpy").flipX, Player.flippedSpeechBox.enabled);
        Assert.Contains("Rustle", Sounds);
        Assert.Equal("Front", Find<SpriteRenderer>("Plant(Clone)").sortingLayerName);
        Run("wait 2.5", "point 0 -4");
        Assert.False(Player.speechBox.enabled || Player.flippedSpeechBox.enabled);
        // Pointing away from any prop clears the hand cursor back to null.
        Assert.Null(Engine.Cursor);
    }

    [Fact]
    public void InspectZoomsRevealsAndWaitsForATapPerLine()
    {
        NewGame();
        Tap(Prop("Painting"));
        Assert.True(Until(() => State == GameManager.GameStates.DIALOGUE, 5));
        var camera = Find<Cinemachine.CinemachineVirtualCamera>("VirtualCamera");
        // There are two one-second waits, one for the zoom and one for the reveal. The lens goes
        // from 5.4 down to 2.5, and the close-up becomes fully opaque.
        Run("wait 1", "wait 1");
        Assert.Equal(2.5f, camera.m_Lens.OrthographicSize);
        Assert.Equal(1, Find<SpriteRenderer>("PaintingClose").color.a);
        Assert.Equal("A painting of the house.", Speech.GetComponent<TMP_Text>().text);
        // Each tap moves the dialogue on by one line. The tap after the last line returns to
        // PLAYING, puts the lens back to 5.4 and hides the close-up again.
        Run("tap 0 -2", "wait 1");
        Assert.Equal("Someone drew a hatch on the ceiling.", Speech.GetComponent<TMP_Text>().text);
        Run("tap 0 -2", "wait 1");
        Assert.Equal(GameManager.GameStates.PLAYING, State);
        Assert.Equal(5.4f, camera.m_Lens.OrthographicSize);
        Assert.Equal(0, Find<SpriteRenderer>("PaintingClose").color.a);
    }

    [Fact]
    public void DialogueStartsTheFetchAndLaterTapsRepeatItsLineInTheChosenLanguage()
    {
        // Language 1 is set before the new game, so the dialogue and list title below appear in
        // Portuguese.
        Run("wait 2", "set Language 1");
        NewGame();
        Talk("Anon_1");
        Assert.True(Rooms.fetchActive);
        Assert.True(Rooms.itemPostIt.activeSelf);
        Assert.Equal("Encontra:", Find<TMP_Text>("ListTitle").text);
        // Once the fetch is running, tapping Anon again repeats the reminder line as a bubble and
        // leaves the state at PLAYING.
        Tap(Prop("Anon_1"));
        Run("wait 1");
        Assert.Contains("text BubbleText: Já as encontraste?", Look());
        Assert.Equal(GameManager.GameStates.PLAYING, State);
    }

    [Fact]
    public void DoorsChangeRoomsAndEachRoomKeepsThePlayersPlace()
    {
        NewGame();
        // The player is moved off the start first, so that coming back tests the place the hallway
        // remembered.
        Tap(new Vector2(5, -2));
        Run("wait 2");
        Tap(Prop("KitchenDoor"));
        Assert.True(Until(() => State == GameManager.GameStates.LOADING, 5));
        Assert.Contains("Door", Sounds);
        Assert.True(Until(() => Playing("DerpyKitchen")));
        Assert.Equal("DerpyKitchenBG", Find<SpriteRenderer>("SceneBG").sprite.name);
        // Assert.Same shows that the camera confiner uses the kitchen's own points array rather
        // than a copy.
        Assert.Same(Game.scenes[2].camConfiner.points, Rooms.currentCamConfiner.points);
        Assert.Equal(new Vector3(0, -3, 0), Player.transform.position);
        Assert.Contains("Fridge(Clone)", Look());
        Walk("Exit", "DerpyHallway");
        // Back in the hallway the player stands within 0.1 of (6.5, -1.3), not at the kitchen's
        // spawn point (0, -3).
        Assert.True(Vector2.Distance(new Vector2(6.5f, -1.3f), Player.transform.position) < 0.1f);
        Walk("StairsUp", "DerpyHallwayUpstair");
        // The trap door stays hidden until the attic is opened.
        Assert.False(Find<Interaction>("TrapDoor").gameObject.activeSelf);
    }

    [Fact]
    public void TheFetchPlacesItemsInTheirRoomsAndEndsWithTheLast()
    {
        NewGame();
        var items = Game.currentFetchItemsManager.generatedObjects;
        // Every item outside the generated list is marked as found, so collecting these three
        // completes the set. The all_Items achievement is therefore still off after two items and
        // on after the third.
        foreach (var name in Scenes.Items.Except(items.Select(i => i.itemName))) PlayerPrefs.SetInt(name, 1);
        Talk("Anon_1");
        Assert.Equal(3, items.Select(i => i.itemName).Distinct().Count());
        Assert.Equal(3, items.Select(i => i.scene).Distinct().Count());
        // The checklist lines are the localized item names, in the order the items were generated.
        Assert.Equal(items.Select(i => LanguageManager.Instance.GetLocalizedText("item_" + i.itemName.ToLowerInvariant())), Lines);
        Collect(items[0]);
        Assert.Equal(1, PlayerPrefs.GetInt(items[0].itemName));
        // A collected item's line becomes struck through, starting with <s>.
        Assert.StartsWith("<s>", Lines[0]);
        Assert.True(Rooms.fetchActive);
        Collect(items[1]);
        Assert.False(new Achievement("all_Items").State);
        Collect(items[2]);
        Assert.False(Rooms.fetchActive);
        Assert.False(Rooms.itemPostIt.activeSelf);
        Assert.True(new Achievement("all_Items").State);
        GoTo(HALLWAY);
        // After the fetch, Anon_2 replaces Anon_1 in the hallway.
        Assert.True(Find<Interaction>("Anon_2(Clone)").gameObject.activeSelf);
        Assert.False(Find<Interaction>("Anon_1(Clone)").gameObject.activeSelf);
    }

    [Fact]
    public void AFetchAsksForAtMostEveryItemOnce()
    {
        Run("wait 2");
        // The fact asks for 12 items. The result is compared in order with Scenes.Items, so the
        // fact relies on that list being sorted. The result holds each name once, with no repeats.
        Game.anonItemsCount = 12;
        Assert.Equal(Scenes.Items, Game.FetchAnonItems().Select(i => i.name).OrderBy(n => n));
    }

    [Fact]
    public void TheAtticOpensAfterTheFetchAndItsEventsWinTheGame()
    {
        NewGame();
        // The flag is set directly, which skips the fetch.
        Rooms.finishedFetching = true;
        Walk("KitchenDoor", "DerpyKitchen");
        Walk("Exit", "DerpyHallway");
        Talk("Anon_2");
        // Talking to Anon_2 moves the game to the upstairs hallway and opens the attic.
        Assert.True(Until(() => Playing("DerpyHallwayUpstair")));
        Assert.True(Rooms.atticOpen);
        Walk("TrapDoor", "DerpyAttic");
        Tap(Prop("Telescope"));
        Assert.True(Until(() => new Achievement("stargazer").State, 10));
        Tap(Prop("Chest"));
        Assert.True(Until(() => State == GameManager.GameStates.CREDITS));
        Assert.True(new Achievement("EndingA").State);
        Assert.True(Find<Transform>("GoodEnding").gameObject.activeSelf);
    }

    [Fact]
    public void TheClockRunsOutIntoTheBadEnding()
    {
        NewGame();
        // The clock starts at 09:0x in 24-hour format. It switches to AM/PM after the flag is
        // cleared and one frame has passed.
        Assert.Matches("^09:0[0-9]$", Find<TMP_Text>("Clock").text);
        Find<DigitalClock>("Clock")._24HourClock = false;
        Run("wait 0.1");
        Assert.Matches("^09:0[0-9] AM$", Find<TMP_Text>("Clock").text);
        // The time is set 0.5 short of 17 × 60 = 1020. A one-second wait then crosses 05:00 PM and
        // starts the bad ending.
        Game.currentTimeManager.totalTime = 17 * 60 - 0.5f;
        Run("wait 1");
        Assert.Equal("05:00 PM", Find<TMP_Text>("Clock").text);
        Assert.Equal(GameManager.GameStates.CINEMATIC, State);
        Assert.True(new Achievement("EndingB").State);
        Run("wait 1");
        Assert.Equal(1, Rooms.gameOverPanel.alpha);
        Assert.True(Until(() => State == GameManager.GameStates.CREDITS, 10));
        Assert.True(Find<Transform>("BadEnding").gameObject.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndClosingLetsTheWorldTakeTapsAgain()
    {
        NewGame();
        Run("key Escape");
        Assert.Equal(GameManager.GameStates.PAUSE, State);
        // The time is read while paused. Two seconds of waiting must leave it unchanged.
        var clock = Game.currentTimeManager.currentTime;
        Run("wait 2");
        Assert.Equal(clock, Game.currentTimeManager.currentTime);
        Run("click CloseOptions", "wait 0.1");
        Assert.Equal(GameManager.GameStates.PLAYING, State);
        // After the options close, a tap to the left walks the player past x = -0.5 within half a
        // second.
        Tap(new Vector2(-3, -3));
        Run("wait 0.5");
        Assert.True(Player.transform.position.x < -0.5f);
        Run("click Pause");
        Assert.Equal(GameManager.GameStates.PAUSE, State);
        Run("click CloseOptions", "wait 0.1");
        var place = Player.transform.position;
        // A tap on the clock HUD is caught by the UI, so the player does not move.
        Tap(Find<TMP_Text>("Clock").transform.position);
        Run("wait 0.5");
        Assert.Equal(place, Player.transform.position);
    }

    [Fact]
    public void SaveWritesTheNamedFileAndListsItAtOnce()
    {
        NewGame();
        Run("key Escape", "set SaveName my save", "click SaveButton");
        // The save produces exactly one .derpydata file, and its text holds the chosen name.
        var file = Assert.Single(Directory.GetFiles(SaveFolder, "*.derpydata"));
        Assert.Contains("\"SaveName\": \"my save\"", File.ReadAllText(file));
        Run("click LoadButton");
        // The load list shows the new save straight away.
        Assert.Contains("my save", Game.savesContainer.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
    }

    [Fact]
    public void LoadingAFetchInGameRestoresItAndShowsThePostIt()
    {
        NewGame();
        Talk("Anon_1");
        // The items and their rooms are recorded before one of them is collected, so they can be
        // compared after the load.
        var items = Game.currentFetchItemsManager.generatedObjects.Select(i => (i.itemName, i.scene)).ToArray();
        Collect(Game.currentFetchItemsManager.generatedObjects[0]);
        var place = Player.transform.position;
        var room = Game.currentScene.Name;
        Run("key Escape", "set SaveName fetch", "click SaveButton", "click CloseOptions");
        // The player walks to the hallway so that the load has to bring the saved room back.
        GoTo(HALLWAY);
        Run("key Escape", "click LoadButton", "click SavedGame(Clone)");
        // The condition waits both for the saved room and for the fetch items to be generated
        // again.
        Assert.True(Until(() => Playing(room) && Game.currentFetchItemsManager.generatedObjects.Length > 0));
        Run("wait 2");
        Assert.True(Vector2.Distance(place, Player.transform.position) < 0.01f);
        Assert.True(Rooms.fetchActive);
        Assert.True(Rooms.itemPostIt.activeSelf);
        // After the load, the same items are in the same rooms. The collected first line is struck
        // through and the second is not.
        Assert.Equal(items, Game.currentFetchItemsManager.generatedObjects.Select(i => (i.itemName, i.scene)));
        Assert.Equal(3, Lines.Length);
        Assert.StartsWith("<s>", Lines[0]);
        Assert.False(Lines[1].StartsWith("<s>"));
    }

    [Fact]
    public void LoadingASaveFromBeforeTheFetchKeepsOneChecklist()
    {
        NewGame();
        // The save is made before any dialogue, then loaded from the main menu.
        Run("key Escape", "set SaveName early", "click SaveButton", "click MainMenuButton", "wait 3", "click LoadGame", "click SavedGame(Clone)");
        Assert.True(Until(() => Playing("DerpyHallway") && Rooms.introPlayed));
        Assert.False(Rooms.itemPostIt.activeSelf);
        Run("wait 2");
        Talk("Anon_1");
        // Starting the fetch after that load yields three lines, not a second checklist on top of
        // the first.
        Assert.Equal(3, Lines.Length);
    }

    [Fact]
    public void TheMainMenuListsDeletesAndClosesSaves()
    {
        NewGame();
        Run("key Escape", "set SaveName gone", "click SaveButton", "click MainMenuButton", "wait 3");
        Assert.Equal(GameManager.GameStates.MENU, State);
        // In the menu none of the in-game buttons or panels are showing.
        Assert.False(Game.optionsMenu.activeSelf || Game.mainMenuButton.activeSelf || Game.saveButton.activeSelf || Game.loadButton.activeSelf);
        Run("click LoadGame");
        // The date is shown as digits and slashes, and the time as digits and colons.
        Assert.Matches("text SaveDate: [0-9/]+ - [0-9:]+", Look());
        Run("click SaveDelete", "wait 0.1");
        // Deleting the save removes the file and its row in the same step.
        Assert.Empty(Directory.GetFiles(SaveFolder, "*.derpydata"));
        Assert.DoesNotContain("SaveName: gone", Look());
        Run("click CloseLoad");
        Assert.False(Game.loadMenu.activeSelf);
        // Closing the load menu also releases the raycast blocker.
        Assert.False(Game.raycastBlocker.enabled);
    }

    [Fact]
    public void ThePostItSlidesAwayAndBackIgnoringPressesMidSlide()
    {
        NewGame();
        Talk("Anon_1");
        var icon = Find<TMP_Text>("Icon");
        // The second click lands mid-slide and is ignored. After one second the icon therefore
        // shows "<" instead of going back to ">".
        Run("click PostIt", "click PostIt", "wait 1");
        Assert.Equal("<", icon.text);
        Run("click PostIt", "wait 1");
        Assert.Equal(">", icon.text);
    }

    [Fact]
    public void AnonScrollsAndTalksOnlyWhileTalkingInADialogue()
    {
        NewGame();
        var talk = Find<Animator>("Talk");
        // Anon scrolls from the start of a new game.
        Assert.True(Find<Animator>("Scroll").GetBool("Scroll"));
        Tap(Prop("Anon_1"));
        Assert.True(Until(() => State == GameManager.GameStates.DIALOGUE, 5));
        Run("wait 1");
        // Talk is off on the dialogue's first line, on after one tap, and off again once the last
        // tap ends the dialogue.
        Assert.False(talk.GetBool("Talk"));
        Run("tap 0 -2", "wait 0.5");
        Assert.True(talk.GetBool("Talk"));
        Run("tap 0 -2", "wait 1");
        Assert.False(talk.GetBool("Talk"));
    }

    [Fact]
    public void ADisplacedSpeechTextSpringsBackHome()
    {
        NewGame();
        var text = Find<TextBackPosition>("SpeechBox").transform;
        var home = text.localPosition;
        // The offset (0.5, 0.2) puts the text about 0.54 from home, since √(0.25 + 0.04) ≈ 0.539.
        // After 0.3 seconds it must be within 0.4, and with a limit of 10 it must settle exactly
        // at home.
        text.localPosition = home + new Vector3(0.5f, 0.2f, 0);
        Run("wait 0.3");
        Assert.True(Vector3.Distance(home, text.localPosition) < 0.4f);
        Assert.True(Until(() => text.localPosition == home, 10));
    }
}
