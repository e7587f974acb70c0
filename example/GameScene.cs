/*
 * Assembles the game's objects, components and firework prefabs in code and fills their serialized
 * fields by reflection, so the game scripts start from the values an editor scene would give them.
 * Load resets the engine, then hands Build to Host.Load, which holds back every Awake until Build
 * has returned, and then runs two frames so Start and the first Updates happen before anything is
 * read. Build wires the camera rig, ground, controller object and prefabs, then BuildUI builds the
 * canvas. The public fields and Buttons expose the pieces the command loop presses and inspects,
 * and Prefabs collects each firework's Pyrotechnics in build order.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene and prefab files would hold, with serialized fields set
/// as the Unity editor would. Art is blank: no meshes or textures.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Root object holding MainController, PyrotechnicsController, PyroSpawner, UIController and
    /// Admob; set by Build.
    /// </summary>
    public GameObject Controller;
    /// <summary>
    /// The menu's grid object; Program's pick command presses its Nth child, counted from 1.
    /// </summary>
    public GameObject Grid;
    public GameObject Ground;
    public Light SpotLight;
    /// <summary>
    /// Button objects keyed by the command word that Program's press accepts, such as "night", not
    /// by object name.
    /// </summary>
    public readonly Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();
    /// <summary>
    /// Each firework's Pyrotechnics in build order, ids 1 to 9; Build hands PyrotechnicsController
    /// a copy of this list, so later changes here do not reach it.
    /// </summary>
    public readonly List<Pyrotechnics> Prefabs = new List<Pyrotechnics>();

    /// <summary>Clears the engine, loads the scene and runs the first frames, up to the menu.</summary>
    public static GameScene Load()
    {
        // Clear runs first so the objects and frame state of an earlier load do not leak into this
        // one.
        Host.Clear();
        // Host.Clear does not touch this static, so it is put back to the menu here.
        MainController.state = GameState.InMenu;
        var scene = new GameScene();
        // Build runs with Awake held back; Host.Load then wakes the objects, so each Awake already
        // sees the fields that Set wrote.
        Host.Load(scene.Build);
        // Two frames of 1/30 s: the first runs Start for each active behaviour and then Update,
        // the second runs Update again, leaving the menu ready.
        Device.Wait(2 * Device.Step);
        return scene;
    }

    /// <summary>A field of the type or its bases, private and static ones too.</summary>
    public static FieldInfo Field(System.Type type, string name)
    {
        // Each level is asked with DeclaredOnly, because reflection does not return a base class's
        // private fields through a derived type; walking BaseType finds them.
        for (; type != null; type = type.BaseType)
        {
            FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
        }
        // A misspelled or renamed field stops the build at once instead of leaving a default
        // value.
        throw new System.MissingFieldException(name);
    }

    /// <summary>Sets a field, private ones too, as the inspector does.</summary>
    public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

    /// <summary>
    /// SetParent with false keeps the local values, and localPosition defaults to the origin, so a
    /// child sits at its parent's pivot unless given a position.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// One clip per name, in the given order, in a new list.
    /// </summary>
    static List<AudioClip> Clips(params string[] names) => new List<AudioClip>(System.Array.ConvertAll(names, Clip));

    /// <summary>
    /// A loose effect prefab, kept out of the scene for Instantiate to copy; the tag defaults to
    /// Untagged.
    /// </summary>
    static ParticleSystem Effect(string name, string tag = "Untagged") => Effect(Host.Prefab(name), tag);

    /// <summary>
    /// Tags the object and adds its ParticleSystem; also used for effects that live as children of
    /// a firework.
    /// </summary>
    static ParticleSystem Effect(GameObject go, string tag = "Untagged")
    {
        go.tag = tag;
        return go.AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// Without a clip name the source gets no clip.
    /// </summary>
    static AudioSource Sound(GameObject go, string clip = null)
    {
        var audio = go.AddComponent<AudioSource>();
        audio.clip = clip == null ? null : Clip(clip);
        return audio;
    }

    void Build()
    {
        // A portrait screen of 667 by 1125 pixels; Device.Pinch centres on half of it, 333.5 by
        // 562.5.
        Screen.width = 667;
        Screen.height = 1125;

        // Tagged MainCamera so that Camera.main, which Program's status reads, finds it.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        SpotLight = new GameObject("Spot Light").AddComponent<Light>();

        var camRig = new GameObject("CamController");
        var camController = camRig.AddComponent<CamController>();
        // From 10 up and 10 back, pitched 50 degrees: SetStartAngle then leaves the camera a little
        // above the spawn point, looking at it.
        Set(camController, "_startPosition", new Vector3(0, 10, -10));
        Set(camController, "_startAngle", new Vector3(50, 0, 0));
        var touch = camRig.AddComponent<CamTouchHandler>();
        touch.touchRotateSpeed = 0.3f;
        touch.touchZoomSpeed = 0.05f;
        touch.moveSpeed = 1;

        // The ground box spans y from -1 to 0 and -200 to 200 in x and z, so its top face is the
        // plane y = 0.
        Ground = new GameObject("Ground") { tag = "Polygon" };
        var groundBox = Ground.AddComponent<Collider>();
        groundBox.center = new Vector3(0, -0.5f, 0);
        groundBox.size = new Vector3(400, 1, 400);

        // An empty object handed to PyrotechnicsController as its Quad.
        var quad = new GameObject("Quad");

        // Host.Wake calls Awake in the order of an object's component list, so the adding order
        // here decides which controller wakes first.
        Controller = new GameObject("GameController");
        Set(Controller.AddComponent<MainController>(), "spotLight", SpotLight);
        var pyroController = Controller.AddComponent<PyrotechnicsController>();
        Controller.AddComponent<PyroSpawner>();
        var ui = Controller.AddComponent<UIController>();
        Controller.AddComponent<Admob>();

        // The prefabs must exist before their list is copied into PyrotechnicsController, or it
        // would get an empty list.
        BuildPrefabs();
        Set(pyroController, "_pyroPrefList", new List<Pyrotechnics>(Prefabs));
        Set(pyroController, "CamContr", camRig);
        Set(pyroController, "Quad", quad);
        Set(pyroController, "_spawnPoint", Vector3.zero);

        BuildUI(ui, pyroController);
    }

    void BuildUI(UIController ui, PyrotechnicsController pyroController)
    {
        var canvas = new GameObject("Canvas");
        var menu = Child(canvas, "panel_menu");
        var game = Child(canvas, "panel_game");
        // The grid is a child of the menu, so while the menu is hidden its entries cannot be
        // pressed: Host.Press needs activeInHierarchy.
        Grid = Child(menu, "grid");
        Set(ui, "pyroListParent", Grid.AddComponent<RectTransform>());
        Set(ui, "panel_menu", menu);
        Set(ui, "panel_game", game);

        // Registers the button under its command word; a repeated word would replace the earlier
        // entry.
        Button Add(GameObject panel, string name, string command, System.Action onClick)
        {
            var go = Child(panel, name);
            var button = go.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            Buttons[command] = go;
            return button;
        }

        // MainController.Instance is read on click, not now, so it can be set during Awake.
        Add(menu, "btn_exit", "exit", () => MainController.Instance.Exit());
        // Back returns to the menu first, then removes the spawned fireworks.
        Add(game, "btn_back", "back", () => { ui.ToMenu(); pyroController.DestroySpawnedPyro(); });
        Set(ui, "btn_camModeView", Add(game, "btn_camModeView", "view", ui.SetCamViewMode));
        Set(ui, "btn_camModeObj", Add(game, "btn_camModeObj", "object", ui.SetCamObjectMode));
        Set(ui, "btn_skyboxToNight", Add(game, "btn_skyboxToNight", "night", ui.ChangleSkyboxToNight));
        Set(ui, "btn_skyboxToDay", Add(game, "btn_skyboxToDay", "day", ui.ChangleSkyboxToDay));
        // The object-mode and day buttons start hidden, so "press object" at first prints "object
        // is not shown now", while view and night can be pressed.
        Buttons["object"].SetActive(false);
        Buttons["day"].SetActive(false);
        var selected = Add(game, "btn_selectedPyro", "selected", ui.UpdatePyroSelection);
        Set(ui, "btn_selectedPyro", selected);
        Set(ui, "img_selectedPyro", Child(selected.gameObject, "img_selectedPyro").AddComponent<Image>());
        // The layout button's own listener does nothing; its PointerHandler, with id 1, receives
        // the pointer down, up and click that Host.Press sends.
        var layout = Add(game, "btn_layout", "layout", () => { });
        Set(layout.gameObject.AddComponent<PointerHandler>(), "_objectId", 1);

        // A prefab for one grid entry; Instantiate copies it with its child and points
        // _img_selected at the copy's own selected image.
        var element = Host.Prefab("ui_pyro");
        element.AddComponent<Button>();
        element.AddComponent<Image>();
        var uiElement = element.AddComponent<UIelement_pyrotechnics>();
        Set(uiElement, "_img_selected", Child(element, "selected").AddComponent<Image>());
        Set(ui, "ui_pyroPref", uiElement);
    }

    /// <summary>
    /// A firework prefab: Pyrotechnics, a renderer, a box collider tagged Pyro standing on the
    /// ground, and its script. The grid's page order is 1, 3, 5, 2, 4, 6, then 7, 8, 9 on the
    /// second page.
    /// </summary>
    T Firework<T>(string name, int id, params string[] materials) where T : MonoBehaviour, new()
    {
        // Tagged Pyro, which is how Program's status finds fireworks in the scene.
        var go = Host.Prefab(name);
        go.tag = "Pyro";
        var pyro = go.AddComponent<Pyrotechnics>();
        Set(pyro, "_id", id);
        Set(pyro, "_sprite", new Sprite { name = name + "_icon" });
        Set(pyro, "_height", 0f);
        // Without material names the renderer gets one named after the prefab: rocket gets
        // rocket_body, while sparkler keeps its three given ones.
        go.AddComponent<Renderer>().materials = System.Array.ConvertAll(materials.Length > 0 ? materials : new[] { name + "_body" }, m => new Material(m));
        var box = go.AddComponent<Collider>();
        // The box spans y from 0 to 1 and is 0.6 wide, so its base lies on the ground's top face.
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(0.6f, 1, 0.6f);
        Prefabs.Add(pyro);
        // The firework script is added after its Pyrotechnics and is returned so the caller can
        // fill its fields.
        return go.AddComponent<T>();
    }

    /// <summary>Child 0, child 1 with an AudioSource, and the fuse FIT.</summary>
    static void Parts(GameObject go, bool soundOnChild0 = false)
    {
        // Child order is fixed: stand first, sound second, FIT third.
        var stand = Child(go, "stand");
        // Only the rocket asks for this extra source, which has no clip.
        if (soundOnChild0)
            Sound(stand);
        Sound(Child(go, "sound"));
        // The fuse sits 0.6 up, inside the 1-high box; its sparks and smoke are loose prefabs, not
        // children.
        var fuse = Child(go, "FIT", new Vector3(0, 0.6f, 0));
        var fitil = fuse.AddComponent<fitil>();
        Sound(fuse, "fuse_hiss");
        Set(fitil, "fit_fire", Effect("fuse_sparks"));
        Set(fitil, "fit_smoke", Effect("fuse_smoke"));
        Set(fitil, "fit_speed", new Vector3(0, -0.3f, 0));
        Set(fitil, "Wait", 2f);
        Set(fitil, "iskr_stop", 1f);
    }

    void BuildPrefabs()
    {
        // One smoke prefab is shared by the rocket, the cake's shell and the spinner; burn_mark,
        // tagged Exp with no component, is shared by the firecracker and the korsar.
        var burstSmoke = Effect("burst_smoke", "Exp");
        var burnMark = Host.Prefab("burn_mark");
        burnMark.tag = "Exp";

        var rocket = Firework<rocket>("rocket", 1);
        Parts(rocket.gameObject, soundOnChild0: true);
        // The flame prefab carries a child core effect, so instantiating the flame copies both.
        var flame = Effect("rocket_flame");
        Effect(Child(flame.gameObject, "rocket_flame_core"));
        Set(rocket, "fire", flame);
        Set(rocket, "boom", Effect("rocket_burst", "Exp"));
        Set(rocket, "smoke", burstSmoke);
        Set(rocket, "max_speed", 20f);
        Set(rocket, "forward", 0.5f);
        Set(rocket, "veterMin", -5f);
        Set(rocket, "veterMax", 5f);
        Set(rocket, "LifeTimeMin", 2f);
        Set(rocket, "LifeTimeMax", 3f);
        Set(rocket, "FIRE_COLOR", new Gradient());
        rocket.VzletSound = Clips("launch_whistle");
        rocket.BoomSound = Clips("boom");
        rocket.TreskSound = Clips("crackle");

        var cake = Firework<bs>("cake", 2);
        Parts(cake.gameObject);
        cake.gameObject.AddComponent<RAND_ANGLE>();
        // The shell is its own prefab with snarad and a clipless sound; the cake gets the
        // ParticleSystem added on it, and instantiating that component copies the whole shell
        // object.
        var shell = Host.Prefab("shell");
        var snarad = shell.AddComponent<snarad>();
        Sound(shell);
        Set(snarad, "smoke", burstSmoke);
        Set(snarad, "AngleMin", -5f);
        Set(snarad, "AngleMax", 5f);
        Set(snarad, "SpeedMin", 14f);
        Set(snarad, "SpeedMax", 16f);
        Set(snarad, "LifeTimeMin", 1.2f);
        Set(snarad, "LifeTimeMax", 1.5f);
        Set(snarad, "waitDestr", 4f);
        Set(cake, "zalp", Effect("cake_tube_flash"));
        Set(cake, "snarad", Effect(shell));
        Set(cake, "z_size", 2);
        Set(cake, "x_size", 2);
        Set(cake, "start_x", 0.3f);
        Set(cake, "start_z", -0.3f);
        Set(cake, "y", 0.5f);
        Set(cake, "WaitMin", 0.2f);
        Set(cake, "WaitMax", 0.3f);
        Set(cake, "EndPart", true);
        cake.EndMin = 0.3f;
        cake.EndMax = 0.5f;
        // Four charge effects, tagged Untagged, Tresk, Shell and Untagged in that order.
        cake.Zaradi = new List<ParticleSystem> { Effect("charge_peony"), Effect("charge_crackle", "Tresk"), Effect("charge_shell", "Shell"), Effect("charge_finale") };
        cake.ShotSound = Clips("shot");
        cake.ZaradSound = Clips("burst");
        cake.TreskSound = Clips("crackle");
        cake.ShellkSound = Clips("shell_report");

        var firecracker = Firework<DYNAMIT>("firecracker", 3);
        Parts(firecracker.gameObject);
        Set(firecracker, "boom_part", Effect("firecracker_flash", "Exp"));
        Set(firecracker, "boom_part2", Effect("firecracker_debris", "Exp"));
        Set(firecracker, "boom_sled", burnMark);
        Set(firecracker, "Expl", Clips("bang"));

        // korsar takes no Parts: two named materials, its own hissing source, a stand, and three
        // effects as children one unit up, so every copy carries them.
        var korsar = Firework<korsar>("korsar", 4, "korsar_body", "korsar_fuse_end");
        Sound(korsar.gameObject, "korsar_hiss");
        Child(korsar.gameObject, "stand");
        Set(korsar, "boomd", Effect("korsar_blast", "Exp"));
        Set(korsar, "boom_sled", burnMark);
        Set(korsar, "flame_part", Effect(Child(korsar.gameObject, "korsar_flame", new Vector3(0, 1, 0))));
        Set(korsar, "smoke_part", Effect(Child(korsar.gameObject, "korsar_smoke", new Vector3(0, 1, 0))));
        Set(korsar, "iskr_part", Effect(Child(korsar.gameObject, "korsar_sparks", new Vector3(0, 1, 0))));
        Set(korsar, "mat_id", 1);
        Set(korsar, "Expl", Clips("bang"));
        Set(korsar, "boomSledSize", 1.5f);
        Set(korsar, "Wait", 4f);
        Set(korsar, "Wait_smoke", 2f);
        Set(korsar, "Wait_iskr", 1f);

        var spinner = Firework<BUG>("spinner", 5);
        Parts(spinner.gameObject);
        Set(spinner, "fire", Effect(Child(spinner.gameObject, "spinner_fire")));
        Set(spinner, "boom", Effect("spinner_burst", "Exp"));
        Set(spinner, "smoke", burstSmoke);
        Set(spinner, "bugsound", Clips("whirl_1", "whirl_2", "whirl_3", "pop"));

        // smoke takes a single clip, not a list.
        var smoke = Firework<SMOKE>("smoke", 6);
        Parts(smoke.gameObject);
        Set(smoke, "part", Effect(Child(smoke.gameObject, "smoke_cloud", new Vector3(0, 1, 0))));
        Set(smoke, "sound", Clip("smoke_hiss"));
        Set(smoke, "volume", 0.8f);
        Set(smoke, "LifeTimeMin", 4f);
        Set(smoke, "LifeTimeMax", 5f);

        // The last three scripts take their effect through a public field rather than through Set.
        var volley = Firework<RIMSV>("volley_tube", 7);
        Parts(volley.gameObject);
        volley.zalp = Effect(Child(volley.gameObject, "volley", new Vector3(0, 1, 0)));

        // confetti and sparkler have no fuse: neither calls Parts.
        var confetti = Firework<CONFETI>("confetti", 8);
        Sound(confetti.gameObject, "confetti_pop");
        Child(confetti.gameObject, "stand");
        Child(confetti.gameObject, "cap");
        confetti.zalp = Effect(Child(confetti.gameObject, "confetti_shower", new Vector3(0, 1, 0)));

        var sparkler = Firework<BENGAL>("sparkler", 9, "sparkler_handle", "sparkler_wire", "sparkler_coating");
        Sound(sparkler.gameObject, "sizzle");
        sparkler.fire = Effect(Child(sparkler.gameObject, "sparkler_fire", new Vector3(0, 1, 0)));
    }
}
