/*
 * Drives the title, save and pause menus, swaps between the menu and player cameras, shows an FPS
 * readout, and saves or loads the scene state. Start opens the title menu; start_game or
 * continue_game switch to the player camera, and continue_game also loads the save. Pausing sets
 * in_menu, which the pickup and movement scripts read to skip gameplay input. save_game gathers
 * the player's position, rotation and health plus each listed object's transform and held flag
 * into save_data, then writes it in a fixed binary layout. load_save reads that layout back in the
 * same order and reapplies it, matching objects to moving_objects_to_save by index.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using SerializableTypes;

using TMPro;

public class event_manager : MonoBehaviour
{
    /// <summary>
    /// True at the title screen and while paused; the pickup and movement scripts only act on
    /// gameplay input when it is false.
    /// </summary>
    public bool in_menu;
    public bool in_pause_menu;
    public Camera main_menu_cam;
    public Camera player_cam;
    public GameObject player;
    /// <summary>
    /// Saved entries are matched to this list by position, so it must have the same order and
    /// length at save time and at load time.
    /// </summary>
    public List<Transform> moving_objects_to_save;

    public GameObject title_menu;
    public GameObject title_save_menu;
    public GameObject player_stats;
    public GameObject pause_menu;

    public TextMeshProUGUI fps_text;
    public float fps_counter;

    /// <summary>
    /// Hides all four menu objects without touching the cameras or flags.
    /// </summary>
    public void deload_all_menus() {
        title_menu.SetActive(false);
        title_save_menu.SetActive(false);
        player_stats.SetActive(false);
        pause_menu.SetActive(false);
    }

    /// <summary>
    /// Sets the cameras and clears every other menu before showing the title, so it works from any
    /// state.
    /// </summary>
    public void load_title_menu() {
        main_menu_cam.enabled = true;
        player_cam.enabled = false;

        deload_all_menus();
        title_menu.SetActive(true);
    }

    public void deload_title_menu() {
        title_menu.SetActive(false);
    }

    public void load_title_save_menu() {
        deload_title_menu();
        title_save_menu.SetActive(true);
    }

    public void deload_title_save_menu() {
        title_save_menu.SetActive(false);
    }

    public void load_pause_menu() {
        pause_menu.SetActive(true);
    }

    public void deload_pause_menu() {
        pause_menu.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        // load_title_menu already sets the cameras; this also fixes the starting flags at "in
        // menu, not paused".
        load_title_menu();
    
        in_menu = true;
        in_pause_menu = false;
        main_menu_cam.enabled = true;
        player_cam.enabled = false;
    }

    void fps_count() {
        // Reciprocal of the unscaled frame time, truncated: a 0.016 s frame gives 62.5, shown as
        // 62.
        fps_counter = (int)(1.0f / Time.unscaledDeltaTime);
        fps_text.text = fps_counter.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        fps_count();
    }

    /// <summary>
    /// Leaves the scene as it is without reading the save file.
    /// </summary>
    public void start_game() {
        deload_title_save_menu();
        in_menu = false;
        player_stats.SetActive(true);
        main_menu_cam.enabled = false;
        player_cam.enabled = true;
    }

    /// <summary>
    /// Same switch into play as start_game, but from the title menu; if no save file exists,
    /// load_save only logs and the scene stays unchanged.
    /// </summary>
    public void continue_game() {
        deload_title_menu();
        in_menu = false;
        player_stats.SetActive(true);
        main_menu_cam.enabled = false;
        player_cam.enabled = true;

        load_save();
    }

    /// <summary>
    /// The first call opens the pause menu and sets both flags; the next call closes it and clears
    /// them.
    /// </summary>
    public void pause_unpause_game() {
        if (!in_pause_menu) {
            load_pause_menu();
            in_menu = true; // do this so other scripts don't move with inputs while paused
            in_pause_menu = true;
        }
        else {
            deload_pause_menu();
            in_menu = false; // go back into the game not in menu
            in_pause_menu = false;
        }
    }

    public void save_game() {
        // File.Create replaces any existing file, so it holds only this save.
        FileStream save_file = File.Create(Application.persistentDataPath + "/save_data.dat");

        save_data data = new save_data();

        // Position is stored as three floats in x, y, z order; the rotation converts implicitly to
        // SQuaternion.
        data.saved_position = new float[3] {player.transform.position.x, player.transform.position.y, player.transform.position.z};
        data.saved_rotation = player.transform.rotation;
        data.saved_health = player.GetComponent<player_health>().health;
        data.saved_moving_objects = new List<saveable_object>();
        foreach (Transform child in moving_objects_to_save) {
            float[] obj_position = {child.position.x, child.position.y, child.position.z};
            bool obj_held;

            // The held check compares GameObject names, not references.
            if (player_cam.gameObject.GetComponent<pickup_putdown>().held_object != null) {
                obj_held = player_cam.gameObject.GetComponent<pickup_putdown>().held_object.name == child.gameObject.name;
            }
            else {
                obj_held = false;
            }
            
            Debug.Log(obj_held);

            saveable_object obj = new saveable_object(obj_position, child.rotation, obj_held);
            data.saved_moving_objects.Add(obj);
        }

        // write_save_data flushes its writer but leaves the stream open, so the file is closed
        // here.
        write_save_data(save_file, data);
        save_file.Close();

        Debug.Log("Game data saved! Yeah!");
    }

    public void load_save() {
        // With no file, load_save only logs a message and nothing in the scene changes.
        if (File.Exists(Application.persistentDataPath + "/save_data.dat")) {
            using FileStream save_file = File.Open(Application.persistentDataPath + "/save_data.dat", FileMode.Open);
            save_data data = read_save_data(save_file);
            save_file.Close();

            //player collider moved
            player.GetComponent<player_movement>().control.enabled = false;

            // The CharacterController is off during the move, because an enabled controller can
            // override a transform position set directly.
            Vector3 position = new Vector3(data.saved_position[0], data.saved_position[1], data.saved_position[2]);
            player.transform.SetPositionAndRotation(position, data.saved_rotation);

            player.GetComponent<player_movement>().control.enabled = true;
            // set_health also updates the health text.
            player.GetComponent<player_health>().set_health(data.saved_health);

            // Anything currently held is dropped first, so it is unparented and regains gravity
            // before objects are repositioned. Objects saved as held are picked up again after
            // they are placed.
            if (player_cam.gameObject.GetComponent<pickup_putdown>().held_object != null) {
                player_cam.gameObject.GetComponent<pickup_putdown>().drop_object();
            }
            int child_num = 0;
            foreach (Transform child in moving_objects_to_save) {
                // Entry i of the saved list goes to transform i, so the third listed transform
                // gets saved_moving_objects[2].
                position = new Vector3(data.saved_moving_objects[child_num].obj_position[0], data.saved_moving_objects[child_num].obj_position[1], data.saved_moving_objects[child_num].obj_position[2]);
                child.SetPositionAndRotation(position, data.saved_moving_objects[child_num].obj_rotation);

                if (data.saved_moving_objects[child_num].is_held == true) {
                    player_cam.gameObject.GetComponent<pickup_putdown>().pickup_object(child.gameObject);
                }

                child_num += 1;
            }
            Debug.Log("Game data loaded! Yay!");
        }
        else {
            Debug.Log("There is no save data!");
        }

    }

    /// <summary>
    /// Restarting reloads the last save; with no save file, nothing is reset.
    /// </summary>
    public void restart() {
        load_save();
    }

    /// <summary>
    /// The layout is three position floats, four rotation floats (x, y, z, w), a float for health,
    /// an int32 count, and then three floats, four floats and one bool per object. With two objects
    /// that is 12+16+4+4 + 2×29 = 94 bytes.
    /// </summary>
    private static void write_save_data(Stream stream, save_data data) {
        BinaryWriter writer = new BinaryWriter(stream);
        write_floats(writer, data.saved_position);
        write_rotation(writer, data.saved_rotation);
        writer.Write(data.saved_health);
        writer.Write(data.saved_moving_objects.Count);
        foreach (saveable_object obj in data.saved_moving_objects) {
            write_floats(writer, obj.obj_position);
            write_rotation(writer, obj.obj_rotation);
            writer.Write(obj.is_held);
        }
        // Flushing pushes buffered bytes into the stream. The writer is not disposed, so the
        // caller still owns the stream.
        writer.Flush();
    }

    /// <summary>
    /// Reads must mirror write_save_data field by field; a file that ends early makes the reader
    /// throw EndOfStreamException.
    /// </summary>
    private static save_data read_save_data(Stream stream) {
        BinaryReader reader = new BinaryReader(stream);
        save_data data = new save_data();
        data.saved_position = read_floats(reader, 3);
        data.saved_rotation = read_rotation(reader);
        data.saved_health = reader.ReadSingle();
        int count = reader.ReadInt32();
        data.saved_moving_objects = new List<saveable_object>();
        for (int i = 0; i < count; i++) {
            float[] obj_position = read_floats(reader, 3);
            SQuaternion obj_rotation = read_rotation(reader);
            bool is_held = reader.ReadBoolean();
            data.saved_moving_objects.Add(new saveable_object(obj_position, obj_rotation, is_held));
        }
        return data;
    }

    /// <summary>
    /// Writes exactly the first three elements, matching read_floats(reader, 3); the array must
    /// hold at least three.
    /// </summary>
    private static void write_floats(BinaryWriter writer, float[] values) {
        for (int i = 0; i < 3; i++) {
            writer.Write(values[i]);
        }
    }

    private static float[] read_floats(BinaryReader reader, int count) {
        float[] values = new float[count];
        for (int i = 0; i < count; i++) {
            values[i] = reader.ReadSingle();
        }
        return values;
    }

    /// <summary>
    /// Writes the components in x, y, z, w order, the same order read_rotation reads them.
    /// </summary>
    private static void write_rotation(BinaryWriter writer, SQuaternion rotation) {
        writer.Write(rotation.x);
        writer.Write(rotation.y);
        writer.Write(rotation.z);
        writer.Write(rotation.w);
    }

    private static SQuaternion read_rotation(BinaryReader reader) {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float z = reader.ReadSingle();
        float w = reader.ReadSingle();
        return new SQuaternion(x, y, z, w);
    }
}

/// <summary>
/// In-memory snapshot passed between the scene and the file; the file is written field by field by
/// write_save_data.
/// </summary>
[Serializable]
class save_data
{
    public float[] saved_position;
    public SerializableTypes.SQuaternion saved_rotation;
    public float saved_health;
    public List<saveable_object> saved_moving_objects;
}

/// <summary>
/// One object's saved position as three floats, its rotation, and whether the player held it at
/// save time.
/// </summary>
[Serializable]
public class saveable_object
{
    public float[] obj_position { get; set; }
    public SerializableTypes.SQuaternion obj_rotation { get; set; }
    public bool is_held  { get; set; }

    public saveable_object(float[] obj_position, SerializableTypes.SQuaternion obj_rotation, bool is_held) {
        this.obj_position = obj_position;
        this.obj_rotation = obj_rotation;
        this.is_held = is_held;
    }
}
