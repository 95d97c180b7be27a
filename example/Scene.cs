// The host's part: the scene that Unity's scene file would hold, built in code and wired as the
// scripts expect (each object named after the field that holds it; art is blank placeholders),
// and the player's input: frames, taps, clicks, the back key and the native pop-ups' answers.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the root components that Program and the tests drive after Build. In the shown code only
/// Build assigns these fields, and the input methods below act by stepping the shared Engine rather
/// than by keeping state here.
/// </summary>
public class Scene
{
    /// <summary>
    /// One frame of simulated time. Wait turns seconds into whole frames with it, so Wait(2) runs
    /// 120 steps and Wait(0.05f) runs 3.
    /// </summary>
    public const float Frame = 1f / 60f;

    public Ui_Manager ui_Manager;
    public Level_Manager level_Manager;
    public SliceManager sliceManager;
    public Camera camera;
    public InAppManager inAppManager;
    /// <summary>
    /// The parent of every panel. Screen lists only its direct children that are active as the
    /// shown panels.
    /// </summary>
    public Transform canvas;

    // Builds the scene, loads it (Awake, OnEnable) and runs its first frame.
    public static Scene Load(App_Stores store)
    {
        // Build wires every reference before Engine.Load runs Awake and OnEnable, so scripts
        // reading their fields there find the objects instead of nulls. The single Step then runs
        // the first frame before the caller sees the scene.
        Scene scene = Build(store);
        Engine.Load();
        Engine.Step(Frame);
        return scene;
    }

    /// <summary>
    /// Creates an object with the given components and parents it, and a null parent leaves it at
    /// the root. The names matter: GameObject.Find, Click and the tests look objects up by these
    /// exact strings.
    /// </summary>
    static GameObject Make(string name, Transform parent, params System.Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Every UI object gets a RectTransform before its component T, as UI objects have in Unity.
    /// </summary>
    static T Ui<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Makes a placeholder mesh that has only vertex positions: a ring of sides points at y 0.5 and
    /// a second ring at y -0.5, radius 1. The tests read only its name, when they compare mesh
    /// names.
    /// </summary>
    static Mesh Shape(string name, int sides)
    {
        Mesh mesh = new Mesh { name = name, vertices = new Vector3[sides * 2] };
        for (int i = 0; i < sides * 2; i++)
        {
            // The angle keeps growing past 2π for the second ring, so that ring repeats the first
            // ring's angles: with sides 4, i 1 gives (1, 0.5, 0) and i 5 gives (1, -0.5, 0).
            float angle = i * 2f * Mathf.PI / sides;
            mesh.vertices[i] = new Vector3(Mathf.Sin(angle), i < sides ? 0.5f : -0.5f, Mathf.Cos(angle));
        }
        return mesh;
    }

    /// <summary>
    /// The bottom colour halves each channel by integer division, and the rim colour rotates the
    /// channels. Gradient(255, 200, 120) gives a bottom of (127, 100, 60) and a rim of (200, 120,
    /// 255).
    /// </summary>
    static Gradients_Info Gradient(byte r, byte g, byte b)
    {
        return new Gradients_Info
        {
            topGradient = new Color32(r, g, b, 255),
            bottomGradient = new Color32((byte)(r / 2), (byte)(g / 2), (byte)(b / 2), 255),
            rimColor = new Color32(g, b, r, 255)
        };
    }

    static Scene Build(App_Stores store)
    {
        Scene scene = new Scene();
        Mesh cube = Shape("Cube", 4);
        Mesh cylinder = Shape("Cylinder", 16);

        // Level
        Level_Manager level = Make("Level_Manager", null, typeof(Level_Manager)).GetComponent<Level_Manager>();
        // Six column parents go along x at i·3 − 7.5, from −7.5 to 7.5, at z 10. The launch test
        // reads the mesh of Column3 and the height scale of Column0Parent.
        Transform columns = Make("DefaultGOs", null).transform;
        for (int i = 0; i < 6; i++)
        {
            Transform column = Make("Column" + i + "Parent", columns).transform;
            column.localPosition = new Vector3(i * 3 - 7.5f, 0, 10);
            Make("Column" + i, column, typeof(MeshFilter), typeof(MeshRenderer));
        }
        level.ParentDefaultGOs = columns;
        level.DefaultBase = Make("DefaultBase", null, typeof(MeshFilter), typeof(MeshRenderer)).transform;
        level.Base = Make("Base", null, typeof(MeshFilter), typeof(MeshRenderer)).transform;
        // The base has the same 12 by 12 footprint as the slice template below.
        level.Base.localScale = new Vector3(12, 9, 12);
        level.Floor = Make("Floor", null, typeof(MeshFilter)).transform;
        level.Floor.GetComponent<MeshFilter>().mesh = new Mesh { name = "Quad", vertices = new Vector3[4] };
        level.DiamondParticle = Make("DiamondParticle", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Three perfect particle systems, built inactive. The perfect test reads the bursts of the
        // one at index 1 after two perfects in a row.
        level.PerfectParticles = new ParticleSystem[3];
        for (int i = 0; i < level.PerfectParticles.Length; i++)
        {
            level.PerfectParticles[i] = Make("PerfectParticle" + i, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            level.PerfectParticles[i].gameObject.SetActive(false);
        }
        // Four gradients. The launch test expects the one at defaultIndex to be applied first, and
        // the restart test expects the applied top and rim colours to come from one of these
        // entries.
        level.Gradients = new[] { Gradient(255, 200, 120), Gradient(120, 200, 255), Gradient(200, 120, 255), Gradient(120, 255, 160) };
        level.vertexRimColor = new Material("VertexRimColor");
        level.spriteGradient = new Material("SpriteGradient");
        // Named and tagged Text3D. The perfect test looks it up by name.
        Make("Text3D", null).tag = "Text3D";

        // Camera
        GameObject cameraObject = Make("Main Camera", null, typeof(Camera), typeof(CameraMovement), typeof(CameraAnimations));
        // The restart test expects the camera back at exactly (0, 8, 0) after each restart.
        cameraObject.transform.position = new Vector3(0, 8, 0);
        CameraAnimations cameraAnimations = cameraObject.GetComponent<CameraAnimations>();
        cameraAnimations.targetCamera = cameraObject.GetComponent<Camera>();
        cameraAnimations.target = level.Base;
        // startSize is the menu size and targetSize the game size: the tests expect 9 once playing
        // and 14 back on the main menu. Setting orthographicSize to startSize below makes the
        // launch begin at the menu size.
        cameraAnimations.startSize = 14;
        cameraAnimations.targetSize = 9;
        cameraAnimations.zoomOutSpeed = 30;
        cameraAnimations.targetCamera.orthographicSize = cameraAnimations.startSize;

        // Slices
        SliceManager slices = Make("SliceManager", null, typeof(SliceManager)).GetComponent<SliceManager>();
        slices.sliceParent = Make("sliceParent", null).transform;
        // The slice template stays inactive. Its height of 1.5 matches yIncr, so each placed slice
        // sits 1.5 above the last: the tests find the first placed slice at y 5.25 and the second
        // at 6.75.
        slices.slice = Make("slice", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody), typeof(SliceMovement));
        slices.slice.GetComponent<MeshFilter>().mesh = cube;
        slices.slice.transform.localScale = new Vector3(12, 1.5f, 12);
        slices.slice.SetActive(false);
        slices.yIncr = 1.5f;
        // The stack test expects one placement to raise speed by incrSpeed, so 12 becomes 12.25
        // after the first slice.
        slices.startSpeed = 12;
        slices.incrSpeed = 0.25f;
        slices.maxSpeed = 18;
        slices.colors = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.9f, 0.4f), new Color(0.3f, 0.4f, 0.9f), new Color(0.9f, 0.8f, 0.2f) };
        slices.startingSlices = 10;
        slices.cameraMovement = cameraObject.GetComponent<CameraMovement>();
        slices.cameraAnimations = cameraAnimations;

        // Services, store, audio, players, admin
        GameObject services = Make("Services", null, typeof(Chartboost_Manager), typeof(UnityAds_Manager), typeof(Admob_Manager), typeof(InAppManager), typeof(ALManager));
        PackagesManager packages = Make("PackagesManager", null, typeof(PackagesManager)).GetComponent<PackagesManager>();
        packages.whichStore = store;
        packages.GoogleUrlRate = "market://details?id=com.stack.game";
        packages.AmazonUrlRate = "amzn://apps/android?p=com.stack.game";
        packages.IOSUrlRate = "itms-apps://itunes.apple.com/app/id1000000000";
        Audio_Manager audio = Make("Audio_Manager", null, typeof(AudioSource), typeof(Audio_Manager)).GetComponent<Audio_Manager>();
        audio.audioSource = audio.GetComponent<AudioSource>();
        // These clip names are what the sound log prints, and the shop test looks for
        // PlayerCancel.
        audio.menuClick_Clip = new AudioClip { name = "MenuClick" };
        audio.playerSelect_Clip = new AudioClip { name = "PlayerSelect" };
        audio.playerBuy_Clip = new AudioClip { name = "PlayerBuy" };
        audio.playerCancel_Clip = new AudioClip { name = "PlayerCancel" };
        PlayerPrefs_Players players = Make("PlayerPrefs_Players", null, typeof(PlayerPrefs_Players)).GetComponent<PlayerPrefs_Players>();
        // The shop's buttons carry these column names (the tests click Button Cube and Button
        // Prism). Cylinder costs 0 and is the player on a fresh launch. With 60 consumables, Cube
        // at 50 leaves 10, and Prism at 200 stays out of reach.
        players.Players_SetUp = new[]
        {
            new PlayersSetUp { columnName = "Cylinder", playerMesh = cylinder, shopSprite = new Sprite { name = "Cylinder" }, price = 0 },
            new PlayersSetUp { columnName = "Cube", playerMesh = cube, shopSprite = new Sprite { name = "Cube" }, price = 50 },
            new PlayersSetUp { columnName = "Prism", playerMesh = Shape("Prism", 3), shopSprite = new Sprite { name = "Prism" }, price = 200 }
        };
        // With showID set, launching prints the device id, which the admin test checks.
        Make("AdminManager", null, typeof(AdminManager)).GetComponent<AdminManager>().showID = true;

        // User interface
        Ui_Manager ui = Make("Ui_Manager", null, typeof(Ui_Manager)).GetComponent<Ui_Manager>();
        Transform canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        Transform main = Ui<CanvasGroup>("Main_Gui", canvas).transform;
        ui.main_Gui = new Main_Gui
        {
            thisPanel = main.gameObject,
            thisCanvasGroup = main.GetComponent<CanvasGroup>(),
            play_Btn = Ui<Button>("play_Btn", main),
            noAds_Btn = Ui<Button>("noAds_Btn", main),
            leaderBoard_Btn = Ui<Button>("leaderBoard_Btn", main),
            shop_Btn = Ui<Button>("shop_Btn", main),
            tutorial_Btn = Ui<Button>("tutorial_Btn", main),
            sound_Toggle = Ui<Toggle>("sound_Toggle", main),
            soundIsOn = new Sprite { name = "soundIsOn" },
            soundIsOff = new Sprite { name = "soundIsOff" },
            no_Ads = new Sprite { name = "no_Ads" },
            pro_Ads = new Sprite { name = "pro_Ads" }
        };
        // noAds_Btn and sound_Toggle get Images because their sprite is swapped between the sprite
        // pairs above, and the tests read that sprite's name.
        ui.main_Gui.noAds_Btn.gameObject.AddComponent<Image>();
        ui.main_Gui.sound_Toggle.gameObject.AddComponent<Image>();

        Transform game = Ui<CanvasGroup>("Game_Gui", canvas).transform;
        ui.game_Gui = new Game_Gui { thisPanel = game.gameObject, thisCanvasGroup = game.GetComponent<CanvasGroup>(), score_Txt = Ui<Text>("score_Txt", game) };
        ui.game_Gui.score_Txt.text = "0";

        Transform shop = Ui<CanvasGroup>("Shop_Gui", canvas).transform;
        ui.shop_Gui = new Shop_Gui
        {
            thisPanel = shop.gameObject,
            back_Btn = Ui<Button>("back_Btn", shop),
            consumables_Txt = Ui<Text>("consumables_Txt", shop),
            scrollView = Make("scrollView", shop, typeof(RectTransform)).GetComponent<RectTransform>(),
            btn2_Row1 = Make("btn2_Row1", shop, typeof(RectTransform)).GetComponent<RectTransform>(),
            btn1_Row2 = Make("btn1_Row2", shop, typeof(RectTransform)).GetComponent<RectTransform>(),
            failBuyStart = new Color(1, 1, 1),
            failBuyTarget = new Color(1, 0, 0)
        };
        // These positions set a step of 300 between columns and between rows. The template button
        // below is the cell at (−150, −150).
        ui.shop_Gui.scrollView.rect.size = new Vector2(600, 800);
        ui.shop_Gui.btn2_Row1.localPosition = new Vector3(150, -150, 0);
        ui.shop_Gui.btn1_Row2.localPosition = new Vector3(-150, -450, 0);
        // the template shop button: [1] the player's image, [2] the lock, [4] the price
        Transform item = Ui<Button>("btn1_Row1", shop).transform;
        item.localPosition = new Vector3(-150, -150, 0);
        ((RectTransform)item).rect.size = new Vector2(250, 250);
        // Counting item itself as 0 in depth-first order, Image is 1, Lock 2, Diamond 3 and Price
        // 4, which are the indexes the note above names. Adding or moving a child here shifts
        // them.
        Ui<Image>("Image", item);
        Transform unlock = Ui<Image>("Lock", item).transform;
        Ui<Image>("Diamond", unlock);
        Ui<Text>("Price", unlock);
        ui.shop_Gui.btn1_Row1 = (RectTransform)item;

        Transform over = Ui<CanvasGroup>("GameOver_Gui", canvas).transform;
        ui.gameOver_Gui = new GameOver_Gui
        {
            thisPanel = over.gameObject,
            thisCanvasGroup = over.GetComponent<CanvasGroup>(),
            restart_Btn = Ui<Button>("restart_Btn", over),
            rate_Btn = Ui<Button>("rate_Btn", over),
            menu_Btn = Ui<Button>("menu_Btn", over),
            revive_Btn = Ui<Button>("revive_Btn", over),
            consumables_Btn = Ui<Button>("consumables_Btn", over),
            score_Txt = Ui<Text>("score_Txt", over),
            bestScore_Txt = Ui<Text>("bestScore_Txt", over),
            reward_Txt = Ui<Text>("reward_Txt", over),
            alphaAdButtons = 0.4f
        };
        // These CanvasGroups let the two ad buttons be made non-interactable, and Click then
        // refuses them. The revive and consumables tests expect a second click to fail.
        ui.gameOver_Gui.revive_Btn.gameObject.AddComponent<CanvasGroup>();
        ui.gameOver_Gui.consumables_Btn.gameObject.AddComponent<CanvasGroup>();

        Transform tutorial = Ui<CanvasGroup>("Tutorial_Gui", canvas).transform;
        ui.tutorial_Gui = new Tutorial_Gui { thisPanel = tutorial.gameObject, skip_Btn = Ui<Button>("skip_Btn", tutorial) };
        Transform animation = Ui<CanvasGroup>("Animation_Gui", canvas).transform;
        ui.animation_Gui = new Animation_Gui { thisPanel = animation.gameObject, thisCanvasGroup = animation.GetComponent<CanvasGroup>() };
        // The tests wait 2 seconds after Load, which is more than this 1.5-second delay, and
        // expect the loading panel to be gone.
        ui.loading_Gui = new Loading_Gui { thisPanel = Ui<CanvasGroup>("Loading_Gui", canvas).gameObject, Loading_Delay = 1.5f };

        // References between them
        level.sliceManager = slices;
        // Ui_Manager is handed to five scripts here: Level_Manager, SliceManager,
        // CameraAnimations, SliceMovement and InAppManager. Ui_Manager in turn gets every manager
        // and service below.
        level.ui_Manager = ui;
        slices.uimanager = ui;
        cameraAnimations.ui_Manager = ui;
        SliceMovement movement = slices.slice.GetComponent<SliceMovement>();
        movement.sliceManager = slices;
        movement.level_Manager = level;
        movement.ui_Manager = ui;
        // All five service components share the Services object, so each one is fetched from it by
        // type.
        ui.alManager = services.GetComponent<ALManager>();
        ui.inAppManager = services.GetComponent<InAppManager>();
        ui.inAppManager.ui_Manager = ui;
        ui.level_Manager = level;
        ui.audio_Manager = audio;
        ui.cameraMovement = slices.cameraMovement;
        ui.cameraAnimations = cameraAnimations;
        ui.sliceManager = slices;
        ui.packagesManager = packages;
        ui.playerPrefs_Players = players;
        ui.chartboost_Manager = services.GetComponent<Chartboost_Manager>();
        ui.unityAds_Manager = services.GetComponent<UnityAds_Manager>();
        ui.admob_Manager = services.GetComponent<Admob_Manager>();

        scene.ui_Manager = ui;
        scene.level_Manager = level;
        scene.sliceManager = slices;
        scene.camera = cameraAnimations.targetCamera;
        scene.inAppManager = ui.inAppManager;
        scene.canvas = canvas;
        return scene;
    }

    public void Wait(float seconds)
    {
        // The loop also stops once the engine unloads, as when the back key quits from the main
        // menu, so no step runs on an unloaded engine.
        for (int i = 0; i < System.Math.Round(seconds / Frame) && Engine.loaded; i++)
        {
            Engine.Step(Frame);
        }
    }

    public void Tap()
    {
        // One step follows the press, so the scripts handle it before Tap returns. Back does the
        // same with the Escape key.
        Input.PressMouseButton(0);
        Engine.Step(Frame);
    }

    public void Back()
    {
        Input.Press(KeyCode.Escape);
        Engine.Step(Frame);
    }

    // A click reaches a button or toggle only where a person could: active, under no CanvasGroup that is not interactable.
    public bool Click(string name)
    {
        // When the name finds nothing, the loop is skipped and the final else returns false.
        GameObject go = GameObject.Find(name);
        // The walk starts at the object itself and goes up to the root, so a CanvasGroup on the
        // button, as on revive_Btn, blocks it just as one on its panel does.
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            if (t.GetComponent<CanvasGroup>() != null && !t.GetComponent<CanvasGroup>().interactable)
            {
                return false;
            }
        }
        // A Button is checked first, so an object with both a Button and a Toggle only clicks. A
        // Toggle flips isOn, and that raises onValueChanged because the value changes.
        if (go != null && go.GetComponent<Button>() != null)
        {
            go.GetComponent<Button>().onClick.Invoke();
        }
        else if (go != null && go.GetComponent<Toggle>() != null)
        {
            go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
        }
        else
        {
            return false;
        }
        return true;
    }

    // The moving slice, else the last one placed.
    public Transform Slice()
    {
        // Takes the SliceMovement under sliceParent with the greatest y. It returns null when
        // there is none, and Screen then leaves out the slice line.
        return sliceManager.sliceParent.GetComponentsInChildren<SliceMovement>().Select(s => s.transform).OrderBy(t => t.position.y).LastOrDefault();
    }

    public string Screen()
    {
        StringBuilder screen = new StringBuilder("  panels:");
        for (int i = 0; i < canvas.childCount; i++)
        {
            // Uses activeSelf, not activeInHierarchy: a panel counts as shown by its own flag.
            if (canvas.GetChild(i).gameObject.activeSelf)
            {
                screen.Append(" " + canvas.GetChild(i).name);
            }
        }
        // Text names repeat across panels (score_Txt is on both Game_Gui and GameOver_Gui), so a
        // line shows the text's name but not its panel.
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            screen.Append("\n  " + text.name + ": " + text.text);
        }
        // Both values are printed with two decimals in the current culture.
        screen.AppendFormat("\n  camera: height {0:0.00}, size {1:0.00}", camera.transform.position.y, camera.orthographicSize);
        Transform slice = Slice();
        if (slice != null)
        {
            screen.Append("\n  slice: position " + slice.position + ", scale " + slice.localScale);
        }
        return screen.ToString();
    }
}
