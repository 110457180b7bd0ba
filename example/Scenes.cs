/*
 * Builds every scene the host can load, entirely in code. Register maps each scene name to a
 * builder that the engine runs when that scene loads. Small helpers create objects and set both
 * public fields and private inspector values on the game's scripts, with positions and sizes given
 * in pixels and scaled by Unit. Boot creates the audio, language, achievement and game managers,
 * and hands the GameManager every room as SceneSettings holding prop prefabs. Game creates the
 * camera, player, HUD and managers that play those rooms. Props built without a parent are marked
 * as engine assets, so they stay out of the live world.
 */
using System;
using System.Linq;
using Cinemachine;
using Pathfinding;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static Interaction.InteractionType;
using Step = Interaction.InteractionSettings;

/// <summary>
/// The game's scenes, built in code with the objects and inspector values the scripts read. Screen and
/// world share one space centred on 0; layouts are given in pixels at 100 to the unit, so the screen is
/// 19.2 x 10.8 units. Art and sound are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer 8. Props and furniture are placed on it, and Game builds the click and hover masks as
    /// 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int Interactable = 8;
    /// <summary>
    /// 100 pixels to the unit, so an x of 650 becomes 6.5 world units.
    /// </summary>
    const float Unit = 0.01f;
    /// <summary>
    /// These names feed both the fetch-item prefabs in Boot and the gallery slots in MainMenu. Ten
    /// names give two gallery rows of five.
    /// </summary>
    public static readonly string[] Items = { "Blender", "CupMuffin", "Eclipse", "Figurine", "Joycon", "LEPlush", "Neighs", "RazNRG", "Shoes", "Toothbrush" };

    /// <summary>
    /// The names given here are the ones Engine.Load and later scene loads look up; Program loads
    /// "Boot" first.
    /// </summary>
    public static void Register()
    {
        Engine.Scene("Boot", Boot);
        Engine.Scene("MainMenu", MainMenu);
        Engine.Scene("Game", Game);
        Engine.Scene("Credits", Credits);
    }

    /// <summary>
    /// Uses reflection to reach private inspector fields that have no public setter. GetField gives
    /// null for a name the type lacks, so a misspelt field throws when the scene is built.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The parent is set before localPosition, so x and y are relative to the parent, or to the
    /// world when there is none. An object created inactive is not woken when Build finishes.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool ui = false, bool active = true)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0) * Unit;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Width and height are in pixels as well, so 1920 x 1080 becomes 19.2 x 10.8 units, the full
    /// screen.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, bool active = true)
    {
        var go = Make(name, parent, x, y, true, active);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h) * Unit;
        return go;
    }

    /// <summary>
    /// An empty sprite that carries only a name, which is what Look prints.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };
    /// <summary>
    /// One mono channel at 44100 samples a second, so a 0.5 s clip has 22050 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    /// <summary>
    /// Adds persistent listeners, like ones set in the inspector. The bool overload stores its
    /// argument, so On(onClick, go.SetActive, false) calls SetActive(false) on each click.
    /// </summary>
    static void On(UnityEventBase e, UnityAction call) => UnityEventTools.AddVoidPersistentListener(e, call);
    static void On(UnityEventBase e, UnityAction<bool> call, bool value) => UnityEventTools.AddBoolPersistentListener(e, call, value);

    /// <summary>
    /// A 300 x 50 pixel label. Given an id, it gets a UITranslator entry pointing at the label,
    /// which makes the label translatable; the text argument is only the starting value.
    /// </summary>
    static TMP_Text Text(string name, Transform parent, float x, float y, string id = null, string text = "")
    {
        var label = Ui(name, parent, x, y, 300, 50).AddComponent<TMP_Text>();
        label.text = text;
        if (id != null) label.gameObject.AddComponent<UITranslator>().uIElements = new[] { new UITranslator.UIElement { textID = id, textField = label } };
        return label;
    }

    /// <summary>
    /// Listeners are added in argument order. A null id gives no label child, which is how the
    /// Pause and PostIt buttons are made.
    /// </summary>
    static Button Button(string name, Transform parent, float x, float y, string id, params UnityAction[] calls)
    {
        var go = Ui(name, parent, x, y, 240, 60);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        foreach (var call in calls) On(button.onClick, call);
        if (id != null) Text("Label", go.transform, 0, 0, id);
        return button;
    }

    /// <summary>
    /// A full-screen Image with a CanvasGroup starting at the given alpha; Commands.Look and Faded
    /// read that alpha.
    /// </summary>
    static CanvasGroup Panel(string name, Transform parent, float alpha, string id = null)
    {
        var go = Ui(name, parent, 0, 0, 1920, 1080);
        go.AddComponent<Image>();
        var group = go.AddComponent<CanvasGroup>();
        group.alpha = alpha;
        if (id != null) Text("Text", go.transform, 0, 0, id);
        return group;
    }

    /// <summary>
    /// The controller is just a list of clips whose names stand for the states, each with a length
    /// in seconds.
    /// </summary>
    static Animator Animator(GameObject go, params (string state, float length)[] states)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = states.Select(s => new AnimationClip { name = s.state, length = s.length }).ToArray()
        };
        return animator;
    }

    static GameObject Sprite(string name, Transform parent, float x, float y, string layer = "Default")
    {
        var go = Make(name, parent, x, y);
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Art(name);
        renderer.sortingLayerName = layer;
        return go;
    }

    /// <summary>
    /// w and h are full sizes in pixels, halved into corner points. For example, Box(go, 120, 200)
    /// puts the corners at plus or minus 0.6 and 1.0 units.
    /// </summary>
    static PolygonCollider2D Box(GameObject go, float w, float h)
    {
        var box = go.AddComponent<PolygonCollider2D>();
        box.points = new[] { new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h) }.Select(p => p * (Unit / 2)).ToArray();
        return box;
    }

    // An interactable prop prefab: sprite, collider on the interactable layer, steps and waypoints.
    static Interaction Prop(string name, float x, float y, float w, float h, Transform parent, params Step[] steps)
    {
        // Props draw on the Back sorting layer, and their PropLayerController is given the Front
        // and Back layer names.
        var go = Sprite(name, parent, x, y, "Back");
        // Only a parentless prop is marked as an asset itself; TrapDoor, for example, sits under
        // the AtticHatch asset instead.
        if (parent == null) Engine.Asset(go);
        // The layer matches the masks given to the PointClicker and the MouseInteractDetector in
        // Game.
        go.layer = Interactable;
        go.tag = "Interactable";
        Box(go, w, h);
        var interaction = go.AddComponent<Interaction>();
        // Some callers replace these steps afterwards, once the prop exists, because those steps
        // need the prop's own children.
        interaction.FullInteraction = steps;
        var layers = go.AddComponent<PropLayerController>();
        Set(layers, "frontLayer", "Front");
        Set(layers, "backLayer", "Back");
        return interaction;
    }

    /// <summary>
    /// The values are read as x,y pixel pairs; integer division ignores an odd trailing value.
    /// Waypoints are children of the prop, so their positions are relative to it.
    /// </summary>
    static void Waypoints(Interaction prop, params float[] xy)
    {
        prop.propWaypoints = Enumerable.Range(0, xy.Length / 2)
            .Select(i => Make("Waypoint" + i, prop.transform, xy[2 * i], xy[2 * i + 1]).transform).ToArray();
    }

    static GameObject Door(string name, float x, ScenesManager.ScenesIds destination, Transform parent = null, float y = 50)
    {
        // Each door is a 120 x 200 prop whose single MOVE step plays the "Door" effect and names
        // the destination room.
        var door = Prop(name, x, y, 120, 200, parent, new Step { type = MOVE, soundName = "Door", destination = destination });
        // The offset places the waypoint directly under the door at world y of -1.3 units,
        // whatever the door's height. A door at y 50 has world y 0.5, so the offset is -180 px and
        // 0.5 - 1.8 = -1.3. The trapdoor under the hatch at world y 1.5 gets -280 px and also
        // lands at -1.3.
        Waypoints(door, 0, -130 - door.transform.position.y / Unit);
        return door.gameObject;
    }

    /// <summary>
    /// A speech step lasts 2 seconds unless a duration is given.
    /// </summary>
    static Step Speech(string id, float duration = 2) => new Step { type = SPEECH, interactionID = id, duration = duration };

    static Step PropSpeech(Interaction prop, string id, float duration = 2)
    {
        // An existing Bubble child is reused, so all PropSpeech steps of one prop share one
        // bubble. It starts inactive, 140 px above the prop.
        var bubble = prop.transform.Find("Bubble") ?? Make("Bubble", prop.transform, 0, 140, active: false).transform;
        // Passing true includes inactive children, which is needed because the bubble is created
        // inactive.
        var text = bubble.GetComponentsInChildren<TMP_Text>(true).FirstOrDefault() ?? Text("BubbleText", bubble, 0, 0);
        return new Step { type = PROPSPEECH, interactionID = id, duration = duration, propSpeechBox = bubble.gameObject, propSpeechTexts = text };
    }

    /// <summary>
    /// Anon_1 and Anon_2 are both built here as a 140 x 200 prop with a waypoint on each side.
    /// </summary>
    static GameObject Anon(string name, UnityAction<Interaction> onEnd)
    {
        var anon = Prop(name, 350, 20, 140, 200, null);
        Waypoints(anon, -130, -150, 130, -150);
        // The dialogue zooms to 3 at speed 0.5 on a target 40 px up, then plays a spoken line and
        // a speech-bubble line. onDialogueEnd starts empty for onEnd to fill.
        var dialogue = new Step
        {
            type = DIALOGUE, zoomTarget = Make("ZoomTarget", anon.transform, 0, 40).transform, zoomValue = 3, zoomSpeed = 0.5f,
            dialogueFlow = new[] { Speech(name + "_line1"), PropSpeech(anon, name + "_line2") }, onDialogueEnd = new UnityEvent()
        };
        // After the dialogue step, the second step is the bubble line "_repeat".
        anon.FullInteraction = new[] { dialogue, PropSpeech(anon, name + "_repeat") };
        // This must come after FullInteraction is assigned, because the callbacks reach into
        // FullInteraction[0].onDialogueEnd.
        onEnd(anon);
        var controller = anon.gameObject.AddComponent<AnonAnimController>();
        Set(controller, "thisInteraction", anon);
        // Scrolling and talking use two separate child animators, each with an Idle state and
        // states one second long.
        Set(controller, "scrollAnim", Animator(Make("Scroll", anon.transform), ("Idle", 1f), ("Scroll", 1f)));
        Set(controller, "talkAnim", Animator(Make("Talk", anon.transform), ("Idle", 1f), ("Talk", 1f)));
        Set(controller, "maxScrollRate", 6f);
        Set(controller, "minScrollRate", 3f);
        return anon.gameObject;
    }

    static Interaction Event(string name, float x, UnityAction<Interaction> wire)
    {
        // The single EVENT step starts with an empty UnityEvent, and the wire callback adds the
        // listener.
        var prop = Prop(name, x, 20, 140, 160, null, new Step { type = EVENT, onEvent = new UnityEvent() });
        wire(prop);
        return prop;
    }

    // Furniture that items are placed on: it carries the interactable layer that items take from it.
    static GameObject Furniture(string name)
    {
        // Built as a bare sprite asset, not a Prop, so it has no collider or Interaction.
        var go = Engine.Asset(Sprite(name, null, 0, -20, "Back"));
        go.layer = Interactable;
        // Two ItemPoint-tagged children sit 0.8 units either side and 0.4 units up.
        Make("ItemPoint1", go.transform, -80, 40).tag = "ItemPoint";
        Make("ItemPoint2", go.transform, 80, 40).tag = "ItemPoint";
        return go;
    }

    static SceneSettings Room(string name, params GameObject[] props)
    {
        // Each room gets its own camera confiner asset, 16 x 12 units.
        var confiner = Engine.Asset(Make("Confiner" + name));
        Box(confiner, 1600, 1200);
        // Bounds, start and saved coordinates are in world units. The y bounds match minY and
        // maxY, from -4.5 to -1, and every room starts at (0, -3).
        return new SceneSettings
        {
            Name = name, scenePathingSettings = Engine.Asset(Make("Pathing" + name)).AddComponent<AstarPath>(), camConfiner = confiner.GetComponent<PolygonCollider2D>(),
            BGImage = Art(name + "BG"), BGScale = 1, maxScaleFactor = 1.5f, minScaleFactor = 1, maxY = -1, minY = -4.5f,
            minBounds = new Vector2(-7, -4.5f), maxBounds = new Vector2(7, -1), startingCoords = new Vector2(0, -3), lastSavedCoords = new Vector2(0, -3),
            linkedObjects = props
        };
    }

    static SceneSettings[] Rooms()
    {
        // The plant speaks its line and then plays the "Rustle" effect, as two steps.
        var plant = Prop("Plant", -450, -250, 80, 120, null, Speech("plant_speech"), new Step { type = SOUND, soundName = "Rustle" });
        Waypoints(plant, 0, 80);
        var painting = Prop("Painting", -250, 120, 160, 120, null);
        var close = Sprite("PaintingClose", painting.transform, 0, 0, "Front");
        // The close-up starts fully transparent, so Look does not list it while its alpha stays at
        // 0.
        close.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        painting.FullInteraction = new[] { new Step
        {
            type = INSPECT, inspectSprite = close.GetComponent<SpriteRenderer>(), zoomTarget = painting.transform, zoomValue = 2.5f, zoomSpeed = 0.5f,
            dialogueFlow = new[] { Speech("painting_1"), Speech("painting_2") }
        } };
        // These text fields are set on the dialogue steps after the array is built, alongside
        // their ids.
        painting.FullInteraction[0].dialogueFlow[0].interactionText = "A painting of the house.";
        painting.FullInteraction[0].dialogueFlow[1].interactionText = "Someone drew a hatch on the ceiling.";
        var fridge = Prop("Fridge", 300, 50, 140, 200, null);
        fridge.FullInteraction = new[] { PropSpeech(fridge, "fridge_speech") };
        // The hatch sprite is an asset, and TrapDoor is its child at 0 px up, so the door moves
        // with it.
        var hatch = Engine.Asset(Sprite("AtticHatch", null, 350, 150));
        Door("TrapDoor", 0, ScenesManager.ScenesIds.ATTIC, hatch.transform, 0);
        // A factory, because each room needs its own Exit object. Every Exit sits at x -650 but
        // leads to a different room.
        var exit = (Func<ScenesManager.ScenesIds, GameObject>)(to => Door("Exit", -650, to));
        // The hallway's two Anons are wired differently: Anon_1's dialogue end starts the fetch,
        // and Anon_2's opens the attic. In the attic, the chest's event wins the game and the
        // telescope grants the "stargazer" achievement.
        return new[]
        {
            Room("DerpyHallway", Door("StairsUp", -650, ScenesManager.ScenesIds.UPSTAIRHALLWAY), Door("LivingRoomDoor", 0, ScenesManager.ScenesIds.LIVINGROOM),
                Door("KitchenDoor", 650, ScenesManager.ScenesIds.KITCHEN), Anon("Anon_1", a => On(a.FullInteraction[0].onDialogueEnd, a.StartFetch)),
                Anon("Anon_2", a => On(a.FullInteraction[0].onDialogueEnd, a.OpenAttic)), painting.gameObject, plant.gameObject),
            Room("DerpyHallwayUpstair", Door("StairsDown", -650, ScenesManager.ScenesIds.HALLWAY), Door("BathroomDoor", 0, ScenesManager.ScenesIds.BATHROOM),
                Door("BedroomDoor", 650, ScenesManager.ScenesIds.DERPYROOM), hatch),
            Room("DerpyKitchen", exit(ScenesManager.ScenesIds.HALLWAY), fridge.gameObject, Furniture("Counter")),
            Room("DerpyBathroom", exit(ScenesManager.ScenesIds.UPSTAIRHALLWAY), Furniture("Sink")),
            Room("DerpyAttic", Door("Hatch", -650, ScenesManager.ScenesIds.UPSTAIRHALLWAY), Event("Chest", 300, c => On(c.FullInteraction[0].onEvent, c.WinGame)).gameObject,
                Event("Telescope", 0, t => UnityEventTools.AddStringPersistentListener(t.FullInteraction[0].onEvent, t.GiveAchivement, "stargazer")).gameObject),
            Room("DerpyLivingRoom", exit(ScenesManager.ScenesIds.HALLWAY), Furniture("Sofa")),
            Room("DerpyRoom", exit(ScenesManager.ScenesIds.UPSTAIRHALLWAY), Prop("Bed", 300, 0, 200, 120, null, Speech("bed_speech")).gameObject, Furniture("Desk"))
        };
    }

    /// <summary>
    /// A 60 x 60 collectable prefab whose id is the lowercased name, so "RazNRG" becomes
    /// "item_raznrg"; the gallery descriptions use the same id.
    /// </summary>
    static GameObject Item(string name) =>
        Prop(name, 0, 0, 60, 60, null, new Step { type = COLLECT, interactionID = "item_" + name.ToLowerInvariant() }).gameObject;

    static void Boot()
    {
        Make("LanguageManager").AddComponent<LanguageManager>();
        var audio = Make("AudioManager").AddComponent<AudioManager>();
        Set(audio, "musicSource", Make("Music", audio.transform).AddComponent<AudioSource>());
        Set(audio, "effectsSource", Make("Effects", audio.transform).AddComponent<AudioSource>());
        // Music clips last 120 s and effects 0.5 s. Effect names are the ones steps request
        // through soundName, such as "Door" and "Rustle".
        Set(audio, "Music", new[] { "MenuMusic", "GameMusic" }.Select(n => new AudioManager.AudioAssets { name = n, effectSound = Clip(n, 120) }).ToArray());
        Set(audio, "Effects", new[] { "Clicking", "Walking", "Door", "Rustle" }.Select(n => new AudioManager.AudioAssets { name = n, effectSound = Clip(n, 0.5f) }).ToArray());
        audio.musicEnabled = true;
        audio.generalVolume = 1;
        audio.musicVolume = audio.effectVolume = 0.8f;
        var steam = Make("SteamManager");
        steam.AddComponent<AchievementManager>();
        steam.AddComponent<SteamIntegration>();

        var manager = Make("GameManager").AddComponent<GameManager>();
        // SaveLoading sits on the GameManager object and doubles as its SLSystem, and the save and
        // load buttons below call it.
        var saving = manager.SLSystem = manager.gameObject.AddComponent<SaveLoading>();
        var canvas = Ui("GameCanvas", manager.transform, 0, 0, 1920, 1080);
        canvas.AddComponent<Canvas>();
        var blocker = canvas.AddComponent<GraphicRaycaster>();
        // This binds a delegate to the GraphicRaycaster.enabled setter, so a persistent bool
        // listener can switch the raycaster on or off.
        var blockerEnabled = (UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), blocker, "set_enabled");
        // The fade panel starts fully opaque.
        manager.fadePanel = Panel("FadePanel", canvas.transform, 1);

        var options = manager.optionsMenu = Ui("OptionsMenu", canvas.transform, 0, 0, 800, 900, false);
        var settings = options.AddComponent<OptionsManager>();
        // Each volume slider sits at x 100, with a translated label at x -250 whose id is built
        // from the name, such as "opt_general".
        Slider Volume(string name, float y, UnityAction call)
        {
            var slider = Ui(name, options.transform, 100, y, 400, 40).AddComponent<Slider>();
            On(slider.onValueChanged, call);
            Text(name + "Label", options.transform, -250, y, "opt_" + name.ToLowerInvariant());
            return slider;
        }
        settings.generalSlider = Volume("General", 350, settings.SetGeneralVolume);
        settings.musicSlider = Volume("Music", 280, settings.SetMusicVolume);
        settings.sfxSlider = Volume("SFX", 210, settings.SetSXFVolume);
        Button("FullScreen", options.transform, -150, 120, "opt_fullscreen", settings.FullScreen);
        Button("Mute", options.transform, -150, 40, "opt_mute", audio.Mute);
        Button("UnMute", options.transform, 150, 40, "opt_unmute", audio.UnMute);
        var mainMenuButton = Button("MainMenuButton", options.transform, 0, -60, "opt_mainmenu", manager.MainMenu);
        // Listeners run in the order added: the manager's MainMenu first, then the options menu is
        // hidden.
        On(mainMenuButton.onClick, options.SetActive, false);
        manager.mainMenuButton = mainMenuButton.gameObject;
        manager.saveName = Text("SaveName", options.transform, -150, -140);
        manager.saveButton = Button("SaveButton", options.transform, 150, -140, "opt_save", saving.SaveSceneSettings).gameObject;
        var load = manager.loadMenu = Ui("LoadMenu", canvas.transform, 0, 0, 800, 900, false);
        // The load button has no direct call. It opens the load menu and then fills the saves
        // list.
        var loadButton = Button("LoadButton", options.transform, 0, -220, "opt_load");
        On(loadButton.onClick, load.SetActive, true);
        On(loadButton.onClick, saving.FillSaves);
        manager.loadButton = loadButton.gameObject;
        var close = Button("CloseOptions", options.transform, 0, -380, "opt_close");
        On(close.onClick, options.SetActive, false);
        // Closing options also switches the canvas raycaster off through the bound setter.
        On(close.onClick, blockerEnabled, false);

        Text("LoadTitle", load.transform, 0, 400, "load_title");
        manager.savesContainer = Ui("SavesContainer", load.transform, 0, 0, 700, 700).transform;
        var closeLoad = Button("CloseLoad", load.transform, 0, -400, "load_close", manager.DisableLoads);
        On(closeLoad.onClick, load.SetActive, false);

        // A save-row prefab asset: a clickable row with a snapshot button, name and date texts,
        // and a delete button.
        var row = Engine.Asset(Ui("SavedGame", null, 0, 0, 700, 100));
        row.AddComponent<Image>();
        row.AddComponent<Button>();
        var group = Make("HorizontalGroup", row.transform, ui: true);
        Ui("Snapshot", group.transform, -300, 0, 80, 80).AddComponent<Button>();
        var column = Make("VerticalGroup", group.transform, ui: true);
        Text("SaveName", column.transform, 0, 20);
        Text("SaveDate", column.transform, 0, -20);
        Ui("SaveDelete", row.transform, 300, 0, 80, 80).AddComponent<Button>();
        manager.SavedGamePrefab = row;

        manager.fadeSpeed = 0.5f;
        manager.anonItemsCount = 3;
        manager.scenes = Rooms();
        // A placeholder current scene, named EmptyScene.
        manager.currentScene = new SceneSettings { Name = "EmptyScene" };
        manager.allFetchItems = Items.Select(Item).ToArray();
    }

    static void MainMenu()
    {
        var canvas = Ui("MenuCanvas", null, 0, 0, 1920, 1080);
        canvas.AddComponent<Canvas>();
        var menu = Make("MainMenuManager", canvas.transform).AddComponent<MainMenuManager>();
        Button("NewGame", canvas.transform, -600, 200, "menu_new", menu.StartNewGame);
        Button("LoadGame", canvas.transform, -600, 120, "menu_load", menu.LoadGame);
        Button("Options", canvas.transform, -600, 40, "menu_options", menu.Options);
        Button("Credits", canvas.transform, -600, -40, "menu_credits", menu.Credits);
        Button("Exit", canvas.transform, -600, -120, "menu_exit", menu.ExitGame);
        var selector = Make("LanguageSelector", canvas.transform).AddComponent<LanguageSelector>();
        selector.languageDropdown = Ui("Language", canvas.transform, -600, -250, 240, 60).AddComponent<TMP_Dropdown>();
        selector.flagImage = Ui("Flag", canvas.transform, -420, -250, 80, 60).AddComponent<Image>();
        Text("GalleryTitle", canvas.transform, 300, 400, "menu_gallery");
        for (int i = 0; i < Items.Length; i++)
        {
            // Slots form a 5-wide grid, 160 px apart across and 250 px down. For example, i = 7
            // gives column 2 at x 420 and row 1 at y 0.
            var slot = Ui("Gallery" + Items[i], canvas.transform, 100 + i % 5 * 160, 250 - i / 5 * 250, 150, 200);
            var gallery = slot.AddComponent<GalleryItem>();
            gallery.itemName = Items[i];
            gallery.hiddenSprite = Ui("Hidden", slot.transform, 0, 0, 120, 120);
            gallery.hiddenSprite.AddComponent<Image>();
            // The revealed image starts inactive, and the count and description are its children,
            // so they stay hidden along with it.
            gallery.revealedImage = Ui("Revealed", slot.transform, 0, 0, 120, 120, false);
            gallery.revealedImage.AddComponent<Image>().sprite = Art(Items[i]);
            gallery.itemQuantity = Text("Count", gallery.revealedImage.transform, 50, -50);
            gallery.itemDescription = Text("Description", gallery.revealedImage.transform, 0, -90, "item_" + Items[i].ToLowerInvariant());
        }
    }

    static void Credits()
    {
        var canvas = Ui("CreditsCanvas", null, 0, 0, 1920, 1080);
        canvas.AddComponent<Canvas>();
        // The container is created at zero size and then resized to 1920 x 3000 px, that is 30
        // units tall.
        var container = Ui("CreditsContainer", canvas.transform, 0, 0, 0, 0);
        ((RectTransform)container.transform).sizeDelta = new Vector2(1920, 3000);
        Text("CreditsText", container.transform, 0, 0, "credits_text");
        var scroller = canvas.AddComponent<CreditScroller>();
        Set(scroller, "container", container.transform);
        Set(scroller, "scrollTime", 8f);
        var background = canvas.AddComponent<CreditsBG>();
        // Both ending panels are fully opaque with their own translated text.
        Set(background, "goodEnding", Panel("GoodEnding", canvas.transform, 1, "ending_good").gameObject);
        Set(background, "badEnding", Panel("BadEnding", canvas.transform, 1, "ending_bad").gameObject);
    }

    static void Game()
    {
        Make("MainCamera").AddComponent<Camera>().tag = "MainCamera";
        // This shape goes to the vcam's confiner and to the ScenesManager as currentCamConfiner,
        // separately from each room's confiner asset.
        var confinerShape = Box(Make("Confiner"), 1600, 1200);
        var vcam = Make("VirtualCamera").AddComponent<CinemachineVirtualCamera>();
        // An orthographic size of 5.4 is half the 10.8-unit screen height.
        vcam.m_Lens.OrthographicSize = 5.4f;
        var confiner = vcam.gameObject.AddComponent<CinemachineConfiner>();
        confiner.m_BoundingShape2D = confinerShape;
        Make("Framing", vcam.transform).AddComponent<CinemachineFramingTransposer>().m_TrackedObjectOffset = new Vector3(0, 1, 0);
        var background = Make("SceneBG").AddComponent<SpriteRenderer>();

        // The mouse point and the player start together at (0, -3) units. The mouse point is the
        // AIDestinationSetter's target, so the player paths toward wherever it is moved.
        var mousePoint = Sprite("MousePoint", null, 0, -300);
        var player = Make("Player", null, 0, -300);
        mousePoint.AddComponent<MouseZFollow>().player = player;
        var clicker = player.AddComponent<PointClicker>();
        // Engine.Frame presses these actions on each frame where Mouse0 goes down.
        player.AddComponent<PlayerInput>().actions = new InputActionAsset
        {
            actionList = new() { new InputAction { name = "LeftClick", binding = "<Mouse>/leftButton" }, new InputAction { name = "ClickPosition", binding = "<Pointer>/position" } }
        };
        // maxSpeed is in world units per second, and the player stops within 0.05 units of the
        // target.
        var path = player.AddComponent<AIPath>();
        path.maxSpeed = 4;
        path.endReachedDistance = 0.05f;
        path.radius = 0.2f;
        player.AddComponent<AIDestinationSetter>().target = mousePoint.transform;
        var sprite = Sprite("Derpy", player.transform, 0, 60);
        vcam.Follow = sprite.transform;
        var eyes = Sprite("Eyes", sprite.transform, 0.4f, 0.4f);
        // The two speech boxes sit 1.2 units to either side and 1 unit up, on the Derpy sprite so
        // they move with it.
        clicker.speechBox = Text("SpeechBox", sprite.transform, 120, 100);
        clicker.flippedSpeechBox = Text("FlippedSpeechBox", sprite.transform, -120, 100);
        clicker.speechBox.gameObject.AddComponent<Rigidbody2D>();
        clicker.speechBox.gameObject.AddComponent<TextBackPosition>();
        Set(clicker, "mousePoint", mousePoint);
        Set(clicker, "minMouseDistance", 0.2f);
        // The mask is cast from the int 256, so only the interactable layer is hit.
        Set(clicker, "layerMask", (LayerMask)(1 << Interactable));
        Set(clicker, "playerSource", player.AddComponent<AudioSource>());
        Set(clicker, "derpyAnim", Animator(sprite, ("Idle", 1f), ("Walk", 1f)));
        Set(clicker, "eyesAnim", Animator(eyes, ("Open", 1f), ("Blink", 0.2f)));
        Set(clicker, "objective", player.GetComponent<AIDestinationSetter>());
        Set(clicker, "pathing", path);
        clicker.maxBlinkRate = 4;
        clicker.minBlinkRate = 2;
        var props = Make("PropContainer");

        var hud = Ui("HUD", null, 0, 0, 1920, 1080);
        hud.AddComponent<Canvas>();
        hud.AddComponent<GraphicRaycaster>();
        hud.AddComponent<EventSystem>();
        var playerUI = hud.AddComponent<PlayerUI>();
        playerUI.player = clicker;
        Text("Clock", hud.transform, -820, 500).gameObject.AddComponent<DigitalClock>();
        Button("Pause", hud.transform, 880, 500, null, playerUI.PauseClick);
        var postIt = Ui("PostItPanel", hud.transform, 780, 300, 300, 400, false);
        postIt.AddComponent<Image>();
        var postItController = postIt.AddComponent<PostItController>();
        postItController.postItAnim = Animator(postIt, ("Deployed", 0.5f), ("ReclaimPostIt", 0.5f), ("DeployPostIt", 0.5f));
        var list = Make("ItemList", postIt.transform, 0, 50, true);
        Text("ListTitle", list.transform, 0, 120, "postit_title");
        var toggle = Button("PostIt", postIt.transform, -170, 0, null, postItController.PostItPressed);
        ((RectTransform)toggle.transform).sizeDelta = new Vector2(40, 80) * Unit;
        postItController.buttonIcon = Text("Icon", toggle.transform, 0, 0, null, ">");

        // The cinematic panels start at alpha 0, so they stay hidden until something raises their
        // alpha.
        var cinematics = Ui("CinematicCanvas", null, 0, 0, 1920, 1080);
        cinematics.AddComponent<Canvas>();
        var scenes = Make("ScenesManager").AddComponent<ScenesManager>();
        scenes.raycastBlocker = cinematics.AddComponent<GraphicRaycaster>();
        scenes.introGamePanel = Panel("IntroPanel", cinematics.transform, 0, "intro_text");
        scenes.openAtticPanel = Panel("AtticPanel", cinematics.transform, 0, "attic_text");
        scenes.gameOverPanel = Panel("GameOverPanel", cinematics.transform, 0, "gameover_text");
        scenes.SceneBG = background;
        scenes.camConfiner = confiner;
        scenes.playerController = clicker;
        scenes.playerAIPath = path;
        scenes.playerSprite = sprite;
        scenes.speechBox = clicker.speechBox.gameObject;
        scenes.flippedSpeechBox = clicker.flippedSpeechBox.gameObject;
        scenes.propContainer = props;
        scenes.currentCamConfiner = confinerShape;
        scenes.itemPostIt = postIt;
        scenes.fadeSpeed = 0.5f;

        // The fetch manager is assigned to the ScenesManager, and the reference is also set back
        // the other way.
        var fetch = scenes.itemSpawner = Make("FetchItemsManager").AddComponent<FetchItemsManager>();
        Set(fetch, "scenesManager", scenes);
        fetch.player = player.transform;
        var line = Engine.Asset(Text("ItemLine", null, 0, 0, "").gameObject);
        fetch.itemListPrefab = line;
        fetch.itemListContainer = list;
        // Fetch items can spawn only in these four rooms.
        fetch.spawnableRooms = new() { ScenesManager.ScenesIds.KITCHEN, ScenesManager.ScenesIds.BATHROOM, ScenesManager.ScenesIds.LIVINGROOM, ScenesManager.ScenesIds.DERPYROOM };

        var time = Make("TimeManager").AddComponent<TimeManager>();
        Set(time, "startingTime", 9f);
        Set(time, "lateTime", 17f);
        Set(time, "sceneManager", scenes);
        time.dayDuration = 480;
        var detector = Make("MouseInteractDetector").AddComponent<MouseInteractDetector>();
        detector.mask = 1 << Interactable;
        // The cursor texture is a 32 x 32 texture named HandCursor; Look prints the cursor's name
        // or "default".
        detector.cursorTexture = new Texture2D(32, 32) { name = "HandCursor" };
    }
}
