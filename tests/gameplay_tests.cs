/*
 * Drives a started game through input lines and checks movement, combat, the valve, collectables,
 * damage, restarts, carrying and pushing. It reads the status string and the scene objects. The
 * constructor starts a new game, so every test begins in play at the origin.
 */
using UnityEngine;
using Xunit;

public class gameplay_tests : game_test
{
    public gameplay_tests() {
        new_game();
    }

    // Lanes from the start: the enemy at x=3, the valve at 6, the water at 9, the cube at -3,
    // the magic at -6 and the crate at -9; 1.5 a frame at walk speed.

    [Fact]
    public void walk_run_jump_and_reset_position() {
        // 1.5 per frame at ten frames a second matches the speed of 15.
        Assert.Contains("pos=0,1,-1.5 speed=15", run("Vertical=-1"));
        // After LeftShift the speed reads 20, so the next step covers 2, from -1.5 to -3.5.
        run("LeftShift");
        Assert.Contains("pos=0,1,-3.5 speed=20", run("Vertical=-1"));
        run("Jump");
        Assert.True(scene.player.transform.position.y > 1.5f);
        // Twenty frames after the jump the player is back on the ground at y 1, with x and z
        // unchanged.
        Assert.Contains("pos=0,1,-3.5 ", repeat("", 20));
        // F puts the player at (0,10,0), and 20 frames of falling bring it back to y 1.
        run("F");
        Assert.Equal(new Vector3(0, 10, 0), scene.player.transform.position);
        Assert.Contains("pos=0,1,0 ", repeat("", 20));
    }

    [Fact]
    public void jump_only_when_grounded() {
        // Jumping right after F, while still in the air, must not lift the player.
        run("F", "Jump");
        Assert.True(scene.player.transform.position.y < 10);
    }

    [Fact]
    public void attacks_lower_the_enemy_health_until_it_is_gone() {
        // Two frames right reach the enemy lane at x=3.
        repeat("Horizontal=1", 2);
        // Each hit takes 25, so 100 drops to 75.
        Assert.Contains("enemy=75 ", run("Mouse0"));
        // Three more hits, each after an empty frame, bring the enemy to zero and remove it from
        // the scene.
        Assert.Contains("enemy=gone ", run("", "Mouse0", "", "Mouse0", "", "Mouse0"));
        Assert.DoesNotContain(scene.enemy.gameObject, Engine.scene);
    }

    [Fact]
    public void valve_turns_raise_and_lower_rate_within_its_clamp() {
        // Four frames right reach the valve. Five frames of Mouse0 at the starting speed add 0.1
        // each, 0.5 in all.
        repeat("Horizontal=1", 4);
        Assert.Contains("valve=0.5 ", repeat("Mouse0", 5));
        run("slider=5");
        Assert.Equal(5, scene.valve.increase_speed);
        // At speed 5, 30 frames would add 15, but the rate stops at the clamp of 10. Then 25
        // frames of Mouse1 would take 12.5, and it stops at 0.
        Assert.Contains("valve=10 ", repeat("Mouse0", 30));
        Assert.Contains("valve=0 ", repeat("Mouse1", 25));
    }

    [Fact]
    public void collectables_are_counted_by_type_and_hidden() {
        // The cube lane is two frames to the left. After stepping back to z 0, two more frames
        // reach the magic lane at -6, which takes three steps forward.
        repeat("Horizontal=-1", 2);
        Assert.Contains("cubes=1 magic=0 ", repeat("Vertical=1", 2));
        repeat("Vertical=-1", 2);
        repeat("Horizontal=-1", 2);
        Assert.Contains("cubes=1 magic=1 ", repeat("Vertical=1", 3));
        Assert.False(scene.cube.activeSelf);
        Assert.False(scene.magic.activeSelf);
    }

    [Fact]
    public void enemy_contact_damages_once_per_invulnerability_time() {
        repeat("Horizontal=1", 2);
        // The first contact costs 10. Eight more frames of contact cost nothing, and within three
        // more frames a second hit lands.
        Assert.Contains("health 90 ", repeat("Vertical=1", 2));
        Assert.Contains("health 90 ", repeat("Vertical=1", 8));
        Assert.Contains("health 80 ", repeat("Vertical=1", 3));
    }

    [Fact]
    public void health_at_zero_restarts_from_the_save() {
        run("save_game");
        // With health at 10, a single enemy hit brings it to zero, and the player returns to the
        // saved spot with full health.
        scene.health.set_health(10);
        repeat("Horizontal=1", 2);
        repeat("Vertical=1", 2);
        Assert.Contains("pos=0,1,0 speed=15 health 100 ", run(""));
    }

    [Fact]
    public void drowning_restarts_from_the_save() {
        run("save_game");
        // Six frames right reach the water lane at x=9. One step forward, at z 1.5, stays dry, and
        // the next enters the water.
        repeat("Horizontal=1", 6);
        Assert.Contains("pos=9,1,1.5 ", run("Vertical=1"));
        Assert.Contains("pos=0,1,0 ", run("Vertical=1"));
    }

    [Fact]
    public void pick_up_pulls_the_box_to_the_hold_point_and_drop_lets_go() {
        Assert.Contains("held=box ", run("B"));
        Rigidbody body = scene.box.GetComponent<Rigidbody>();
        // While held, the box has no gravity and a drag of 10. Dropping it restores gravity and a
        // drag of 1 and puts it back under moveable_objects.
        Assert.Equal((false, 10f), (body.useGravity, body.drag));
        repeat("", 10);
        Assert.True(Vector3.Distance(scene.box.transform.position, scene.pickup.hold_parent.position) < 0.2f);
        Assert.Contains("held=none ", run("B"));
        Assert.Equal((true, 1f), (body.useGravity, body.drag));
        Assert.Equal(scene.pickup.moveable_objects, scene.box.transform.parent);
    }

    [Fact]
    public void the_pull_on_a_held_box_does_not_grow_with_the_frame_rate() {
        run("B");
        // The velocity after one frame at the default step is the reference.
        Vector3 one_frame_a_step = scene.box.GetComponent<Rigidbody>().velocity;
        // A fresh scene and game make the second run start from the same place. The engine step
        // settings are changed only after that.
        scene = new game_scene();
        new_game();
        Engine.step = 0.05f;
        // Two frames of 0.05 s share one physics step, and the pull after them must match the
        // one-frame reference.
        Engine.frames_per_physics_step = 2;
        run("B", "");
        Assert.True(Vector3.Distance(one_frame_a_step, scene.box.GetComponent<Rigidbody>().velocity) < 0.001f);
    }

    [Fact]
    public void object_without_rigidbody_is_not_picked_up() {
        // Once the Rigidbody is taken out of its component list, B finds nothing to hold.
        scene.box.components.Remove(scene.box.GetComponent<Rigidbody>());
        Assert.Contains("held=none ", run("B"));
    }

    [Fact]
    public void walking_into_a_body_pushes_it_away_along_the_ground() {
        // Six frames left reach the crate lane at -9. Two steps forward walk into the crate, which
        // starts at z 3.
        repeat("Horizontal=-1", 6);
        repeat("Vertical=1", 2);
        Vector3 crate = scene.crate.transform.position;
        Assert.Equal((-9f, 0.5f), (crate.x, crate.y));
        // Only z changes, so the push stays along the ground.
        Assert.True(crate.z > 3.2f);
    }

    [Fact]
    public void body_tagged_no_push_or_below_the_height_stays() {
        repeat("Horizontal=-1", 6);
        // Tagged no push, the crate stays put. The tag is then reset so that only the height stops
        // the second try.
        scene.crate.tag = "no push";
        repeat("Vertical=1", 2);
        scene.crate.tag = "Untagged";
        scene.push.height = 0;
        repeat("Vertical=1", 2);
        Assert.Equal(new Vector3(-9, 0.5f, 3), scene.crate.transform.position);
    }
}
