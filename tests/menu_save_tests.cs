/*
 * Checks the menu flow and the save file. It covers which camera and menus are active, how menus
 * and pause block gameplay input, the byte layout save_game writes and what continue_game
 * restores. Tests that need play call new_game first; the others begin on the title menu.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class menu_save_tests : game_test
{
    [Fact]
    public void starts_on_the_title_menu_with_the_fps_shown() {
        Assert.Contains("cam=menu menus=title_menu menu=True", run(""));
        Assert.False(scene.events.player_cam.enabled);
        // The fps text shows 10, the rate the frames run at.
        Assert.Equal("10", scene.fps_text.text);
    }

    [Fact]
    public void new_game_goes_from_the_save_menu_into_play() {
        Assert.Contains("cam=menu menus=title_save_menu menu=True", run("load_title_save_menu"));
        Assert.Contains("cam=player menus=player_stats menu=False", run("start_game"));
        Assert.False(scene.events.main_menu_cam.enabled);
    }

    [Fact]
    public void title_menu_takes_no_gameplay_input() {
        // One line can carry several inputs separated by spaces. On the title menu none of them
        // move, jump, pause or pick up.
        Assert.Contains("menu=True paused=False pos=0,1,0 speed=15 health 100 cubes=0 magic=0 held=none", run("E Vertical=1 Jump B"));
    }

    [Fact]
    public void pause_stops_movement_and_pickup_until_resumed() {
        new_game();
        Assert.Contains("menus=player_stats,pause_menu menu=True paused=True", run("E"));
        // While paused, stepping back and pressing B in the same frame neither moves the player
        // nor picks up the box.
        string paused = run("Vertical=-1 B");
        Assert.Contains("pos=0,1,0 ", paused);
        Assert.Contains("held=none", paused);
        Assert.Contains("menus=player_stats menu=False paused=False", run("E"));
        Assert.Contains("pos=0,1,-1.5 ", run("Vertical=-1"));
    }

    [Fact]
    public void save_writes_the_player_and_the_moving_objects() {
        new_game();
        run("Vertical=-1", "B");
        // The save button is handled before the held box moves in the frame.
        Vector3 box = scene.box.transform.position;
        run("save_game");
        using BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(Application.persistentDataPath, "save_data.dat")));
        float[] read(int count) => Enumerable.Range(0, count).Select(_ => reader.ReadSingle()).ToArray();
        // The player's position, then four values that form an identity rotation, then a health of
        // 100.
        Assert.Equal(new[] { 0f, 1f, -1.5f, 0f, 0f, 0f, 1f, 100f }, read(8));
        // The 1 matches the one moving object, the box.
        Assert.Equal(1, reader.ReadInt32());
        // The box's position and rotation, followed by a flag that it was held.
        Assert.Equal(new[] { box.x, box.y, box.z, 0f, 0f, 0f, 1f }, read(7));
        Assert.True(reader.ReadBoolean());
        // Reading must end exactly at the end of the file.
        Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
    }

    [Fact]
    public void continue_restores_the_save_and_what_was_held() {
        new_game();
        // The save is taken at z -1.5 with nothing held. Picking up, moving and the lowered health
        // afterwards are all undone by continue.
        run("Vertical=-1", "save_game", "B", "Vertical=-1");
        scene.health.set_health(40);
        Assert.Contains("pos=0,1,-1.5 speed=15 health 100 cubes=0 magic=0 held=none", run("continue_game"));
        Assert.Equal(scene.pickup.moveable_objects, scene.box.transform.parent);

        // The box is dropped after a save made while holding it, yet continue puts it back under
        // hold_parent.
        run("B", "save_game", "B");
        Assert.Contains("held=box", run("continue_game"));
        Assert.Equal(scene.pickup.hold_parent, scene.box.transform.parent);
    }

    [Fact]
    public void continue_without_a_save_leaves_the_scene_as_placed() {
        new_game();
        run("Vertical=-1");
        // Each test has its own empty data folder, so there is no save. The message is logged and
        // the player stays where it walked.
        Assert.Contains("There is no save data!", logged("continue_game"));
        Assert.Contains("pos=0,1,-1.5 ", scene.status());
    }
}
