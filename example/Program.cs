/*
 * Builds a game scene entirely in code and then drives it one frame per line of standard input.
 * The constructor calls Engine.reset, creates each object with the make, solid, collectable and
 * prefab helpers, and wires the components to one another and to the event_manager. Main prints
 * the save folder and every object in Engine.scene, then passes each input line to run. run splits
 * the line, gives the held words and axis values to Input and to ui_input, advances one Engine
 * frame and returns the status line. During that frame, ui_input's Update turns menu-button words
 * into SendMessage calls on the events object and turns slider words into valve changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Unity.Entities;
using TMPro;

/// <summary>
/// The start: does the engine's part for the scripts in src/. Builds the game's scene in code, as
/// the scene file would, lists its objects, then runs one frame for each line of standard input
/// and prints the game's state after it.
/// </summary>
public class game_scene
{
    public event_manager events;
    public player_movement player;
    public player_health health;
    public physics_push push;
    public pickup_putdown pickup;
    public valve_mono_component valve;
    public enemy_health enemy;
    public GameObject box, crate, cube, magic, water_emitter;
    public TextMeshProUGUI fps_text, health_text, particles_text;
    public Slider slider;
    public ui_input ui;

    public game_scene() {
        Engine.reset();
        // NameToLayer returns the index in this list, so Default is 0, ground is 1 and drown is 2.
        // The list must be filled before the layer lookups below, or they return -1.
        LayerMask.names = new List<string> { "Default", "ground", "drown" };
        // First in the scene, so the line's clicks land before the other scripts update.
        ui = make("event_system").AddComponent<ui_input>();
        ui.scene = this;

        events = make("events").AddComponent<event_manager>();
        events.title_menu = make("title_menu");
        events.title_save_menu = make("title_save_menu");
        events.player_stats = make("player_stats");
        events.pause_menu = make("pause_menu");
        events.main_menu_cam = make("menu_camera", new Vector3(0, 5, -10)).AddComponent<Camera>();
        fps_text = events.fps_text = make("fps_text").AddComponent<TextMeshProUGUI>();
        health_text = make("health_text", parent: events.player_stats.transform).AddComponent<TextMeshProUGUI>();

        // The player stands on the ground at the origin and looks along +z.
        GameObject body = events.player = make("player", new Vector3(0, 1, 0));
        CharacterController control = body.AddComponent<CharacterController>();
        control.size = new Vector3(1, 2, 1);
        player = body.AddComponent<player_movement>();
        player.events = events.gameObject;
        player.control = control;
        player.ground_check = make("ground_check", new Vector3(0, 0, 0), body.transform).transform;
        // With ground at layer 1, the mask is 1 << 1 = 2. CheckSphere keeps a collider only when
        // layerMask & (1 << layer) is nonzero, so only the ground layer matches.
        player.ground_mask = 1 << LayerMask.NameToLayer("ground");
        player.attack_distance = 3f;
        health = body.AddComponent<player_health>();
        health.health_display = health_text;
        health.events = events.gameObject;
        push = body.AddComponent<physics_push>();
        push.height = 1f;
        // force_magnitude is a private field, so it is set through reflection. If the field is
        // renamed, GetField returns null and the SetValue call throws NullReferenceException.
        typeof(physics_push).GetField("force_magnitude", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(push, 5f);

        GameObject camera = make("player_camera", new Vector3(0, 1.5f, 0), body.transform);
        events.player_cam = camera.AddComponent<Camera>();
        player.player_camera = camera.transform;
        pickup = camera.AddComponent<pickup_putdown>();
        pickup.events = events.gameObject;
        pickup.hold_parent = make("hold_point", new Vector3(0, 1.5f, 2), camera.transform).transform;

        // A collider is a box of its size centred on its position. This 200x1x200 box at y=-0.5
        // therefore has its top face at y=0, where the player's ground_check sits.
        solid(make("ground", new Vector3(0, -0.5f, 0)), new Vector3(200, 1, 200)).gameObject.layer = LayerMask.NameToLayer("ground");

        // Each thing stands in a lane of its own in front of the player: walk along x, then +z.
        GameObject moving_objects = make("moving_objects");
        pickup.moveable_objects = moving_objects.transform;
        // At (0,1,3) the unit box spans z 2.5 to 3.5, straight ahead of the player's camera.
        // pickup_putdown is told that moving_objects is the parent of things it may move.
        box = make("box", new Vector3(0, 1, 3), moving_objects.transform, "pickup");
        solid(box).gameObject.AddComponent<Rigidbody>().drag = 1;
        events.moving_objects_to_save = new List<Transform> { box.transform };

        // The enemy's 1x2x1 collider spans y 0 to 2 at x=3, the same height as the player's
        // controller.
        enemy = solid(make("enemy", new Vector3(3, 1, 3), tag: "Enemy"), new Vector3(1, 2, 1)).gameObject.AddComponent<enemy_health>();
        enemy.gameObject.AddComponent<damage>();

        valve = solid(make("valve", new Vector3(6, 1.5f, 2), tag: "rotate")).gameObject.AddComponent<valve_mono_component>();
        slider = valve.slider = make("sensitivity_slider").AddComponent<Slider>();
        slider.value = 1;

        GameObject water = make("water", new Vector3(9, 1, 4));
        water.layer = LayerMask.NameToLayer("drown");
        // Because it is a trigger, CharacterController.Move does not stop at this box. It sends
        // OnTriggerEnter once the player has moved into it.
        solid(water, new Vector3(1, 2, 2)).isTrigger = true;

        cube = collectable("cube", -3);
        magic = collectable("magic", -6);
        crate = make("crate", new Vector3(-9, 0.5f, 3));
        solid(crate).gameObject.AddComponent<Rigidbody>().drag = 1;

        // Fluid particles as entities, as many each second as the valve's rate.
        GameObject fluid_prefab = prefab("fluid");
        fluid_prefab.AddComponent<timer_componentAuthoring>().time_remaining = 3;
        fluid_emitter_dots dots = make("fluid_emitter", new Vector3(0, 5, 20)).AddComponent<fluid_emitter_dots>();
        dots.fluid_prefab = fluid_prefab;
        dots.valve_dependent = true;
        dots.valve = valve.gameObject;
        dots.display_particles_per_time = true;
        particles_text = dots.particles_per_time_text = make("particles_text").AddComponent<TextMeshProUGUI>();

        // Fluid drops as objects.
        GameObject drop = prefab("water_drop");
        drop.AddComponent<fluid_destroy>().seconds_until_destruction = 3;
        water_emitter = make("water_emitter", new Vector3(0, 5, -20));
        water_emitter.AddComponent<fluid_emitter>().water_prefab = drop;

        make("shader_runner").AddComponent<test_shader_runner>().cshader = new ComputeShader();
    }

    static GameObject make(string name, Vector3 position = default, Transform parent = null, string tag = "Untagged") {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.position = position;
        made.transform.parent = parent;
        return made;
    }

    /// <summary>
    /// With no size given, the collider is a unit cube around the owner's position.
    /// </summary>
    static Collider solid(GameObject owner, Vector3? size = null) {
        Collider collider = owner.AddComponent<Collider>();
        collider.size = size ?? new Vector3(1, 1, 1);
        return collider;
    }

    static GameObject collectable(string type, float x) {
        // Each collectable sits at y=1, z=3 in its own lane along x, for example cube at x=-3 and
        // magic at x=-6.
        GameObject made = make(type, new Vector3(x, 1, 3), tag: "collectable");
        solid(made).gameObject.AddComponent<collect>().type = type;
        return made;
    }

    // A prefab is kept out of the scene.
    static GameObject prefab(string name) {
        GameObject made = make(name);
        // Taking the object out of Engine.scene keeps it off the list Main prints. It also keeps
        // drops() from counting the water_drop template, which carries fluid_destroy.
        Engine.scene.Remove(made);
        return made;
    }

    /// <summary>
    /// Runs one frame with what the line holds: KeyCode names, Mouse0, Mouse1 and Jump held,
    /// Horizontal=V and Vertical=V, menu buttons and slider=V.
    /// </summary>
    public string run(string line) {
        // RemoveEmptyEntries drops repeated spaces. An empty line gives no words but still runs a
        // frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // For example, "Horizontal=-1 Vertical=0.5" gives {Horizontal: -1, Vertical: 0.5}, parsed
        // with '.' as the decimal point. A repeated axis makes ToDictionary throw
        // ArgumentException, and a bad number makes float.Parse throw FormatException.
        Dictionary<string, float> axes = words.Where(w => w.StartsWith("Horizontal=") || w.StartsWith("Vertical="))
            .ToDictionary(w => w.Split('=')[0], w => float.Parse(w.Split('=')[1], CultureInfo.InvariantCulture));
        Input.set(words, axes);
        // Input and the word list are set before the frame so that every script's Update sees this
        // line.
        ui.words = words;
        Engine.frame();
        return status();
    }

    public int particles() {
        // Counts the entities carrying timer_component in the default world, reported as particles
        // in the status line.
        return World.DefaultGameObjectInjectionWorld.EntityManager.CreateEntityQuery(typeof(timer_component)).CalculateEntityCount();
    }

    public int drops() {
        // Counts only objects still in Engine.scene that have fluid_destroy, that is, the drops
        // spawned from the template.
        return Engine.scene.Count(o => o.GetComponent<fluid_destroy>());
    }

    static string format(Vector3 p) {
        // "0.##" keeps at most two decimals and no trailing zeros: 2 prints as "2", 1.5 as "1.5"
        // and 0.126 as "0.13".
        return FormattableString.Invariant($"{p.x:0.##},{p.y:0.##},{p.z:0.##}");
    }

    public string status() {
        // Names the active menus in this fixed order, comma-joined. The result is empty when none
        // is active.
        string menus = string.Join(",", new[] { events.title_menu, events.title_save_menu, events.player_stats, events.pause_menu }
            .Where(m => m.activeSelf).Select(m => m.name));
        // Once the enemy has been destroyed, the enemy reference tests false, so the status shows
        // "gone" instead of a health value.
        return FormattableString.Invariant($"frame {Engine.frame_count} cam={(events.player_cam.enabled ? "player" : "menu")} menus={menus} menu={events.in_menu} paused={events.in_pause_menu} pos={format(player.transform.position)} speed={player.speed} {health_text.text} cubes={player.cubes_collected} magic={player.magic_collected} held={(pickup.held_object ? pickup.held_object.name : "none")} enemy={(enemy ? enemy.health.ToString() : "gone")} valve={valve.rate:0.##} particles={particles()} drops={drops()} fps={fps_text.text}");
    }

    public static void Main() {
        game_scene scene = new game_scene();
        // The tests point persistentDataPath at a fresh temporary folder before building the
        // scene, so each test uses its own save file.
        Console.WriteLine("save folder " + Application.persistentDataPath);
        foreach (GameObject o in Engine.scene) {
            Console.WriteLine($"{o.name} tag={o.tag} pos={format(o.transform.position)}");
        }
        string line;
        // ReadLine returns null at end of input, which ends the loop so that Engine.quit runs.
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine(scene.run(line));
        }
        Engine.quit();
    }
}

/// <summary>
/// Stands in for the engine's UI events: the menu buttons of the line call the event_manager
/// method they name, and slider=V moves the valve's slider, whose change event calls
/// change_sensitivity.
/// </summary>
public class ui_input : MonoBehaviour
{
    /// <summary>
    /// SendMessage calls by method name, so each entry must match an event_manager method exactly.
    /// </summary>
    public static string[] buttons = { "load_title_save_menu", "start_game", "continue_game", "save_game", "pause_unpause_game" };
    public game_scene scene;
    public string[] words = new string[0];

    void Update() {
        foreach (string word in words) {
            if (buttons.Contains(word)) {
                // Words are handled in line order. "load_title_save_menu start_game" therefore
                // opens the save menu before starting, within the same Update.
                scene.events.gameObject.SendMessage(word);
            }
            else if (word.StartsWith("slider=")) {
                // Substring(7) skips "slider=", so "slider=0.5" sets the value to 0.5.
                // change_sensitivity is then called directly, in the same frame.
                scene.slider.value = float.Parse(word.Substring(7), CultureInfo.InvariantCulture);
                scene.valve.change_sensitivity();
            }
        }
    }
}
