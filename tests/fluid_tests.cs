/*
 * Checks the fluid systems at ten frames a second: water drops made as game objects under the
 * emitter, ECS particles driven by the valve rate, the timer that destroys expired entities,
 * authoring-to-entity conversion and the compute shader dispatch. Most tests read counts from the
 * status string that run returns. Others work directly on the default entity world or read the
 * engine's scene.
 */
using System.Linq;
using System.Reflection;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using Xunit;

public class fluid_tests : game_test
{
    [Fact]
    public void water_drops_are_made_each_second_and_removed_after_their_time() {
        // Nine frames of 0.1 s stay under one second, so no drop exists yet. The tenth frame makes
        // the first one.
        Assert.Contains("drops=0 ", repeat("", 9));
        Assert.Contains("drops=1 ", run(""));
        // Single throws unless exactly one object carries fluid_destroy, so this also checks that
        // only one drop exists.
        GameObject drop = Engine.scene.Single(o => o.GetComponent<fluid_destroy>());
        Vector3 offset = drop.transform.position - scene.water_emitter.transform.position;
        // The drop is placed between 0 and 1 from the emitter on every axis, never on the negative
        // side.
        Assert.All(new[] { offset.x, offset.y, offset.z }, v => Assert.InRange(v, 0f, 1f));
        Assert.Equal(scene.water_emitter.transform, drop.transform.parent);
        // Frame 20 makes the second drop.
        Assert.Contains("drops=2 ", repeat("", 10));
        repeat("", 21);
        // At frame 41 the first drop, made at frame 10, still exists.
        Assert.True(drop);
        run("");
        // One frame later, at frame 42, it is destroyed, and the destroyed object tests false.
        Assert.False(drop);
    }

    [Fact]
    public void particle_entities_follow_the_valve_rate_and_expire() {
        // A rate of 2.6 still yields 3 particles after the first second and 6 after two.
        scene.valve.rate = 2.6f;
        Assert.Contains("particles=0 ", repeat("", 9));
        Assert.Contains("particles=3 ", run(""));
        Assert.Equal("3", scene.particles_text.text);
        Assert.Contains("particles=6 ", repeat("", 10));
        // No more are made at 0; the first three go 3 s after they were made.
        scene.valve.rate = 0;
        // At frame 38 all six are left. At frame 40, 30 frames after the first three were made at
        // frame 10, those three expire.
        Assert.Contains("particles=6 ", repeat("", 18));
        Assert.Contains("particles=3 ", repeat("", 2));
        Engine.quit();
        fluid_emitter_dots dots = Engine.scene.Select(o => o.GetComponent<fluid_emitter_dots>()).Single(d => d);
        // The store is private, so it is looked up by its field name; renaming the field breaks
        // this lookup.
        FieldInfo store = typeof(fluid_emitter_dots).GetField("_blob_asset_store", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True(((BlobAssetStore)store.GetValue(dots)).disposed);
    }

    [Fact]
    public void valve_at_zero_makes_no_particle() {
        // With the valve left at its starting rate, 25 frames make no particle.
        Assert.Contains("particles=0 ", repeat("", 25));
    }

    [Fact]
    public void timers_count_down_and_entities_at_zero_are_destroyed() {
        run("");
        EntityManager entities = World.DefaultGameObjectInjectionWorld.EntityManager;
        Entity ending = entities.CreateEntity(), staying = entities.CreateEntity();
        entities.AddComponentData(ending, new timer_component { time_remaining = 0.1f });
        entities.AddComponentData(staying, new timer_component { time_remaining = 0.3f });
        // One world update of 0.1 s takes the 0.1 timer to zero, which destroys its entity, and
        // leaves the 0.3 timer at 0.2.
        World.DefaultGameObjectInjectionWorld.Update();
        Assert.False(entities.Exists(ending));
        Assert.Equal(0.2f, entities.GetComponentData<timer_component>(staying).time_remaining, 0.0001f);
    }

    [Fact]
    public void authoring_components_convert_onto_the_entity() {
        run("");
        GameObject particle = new GameObject("particle");
        particle.AddComponent<timer_componentAuthoring>().time_remaining = 2;
        GameObject door = new GameObject("door");
        door.transform.position = new Vector3(1, 2, 3);
        door.AddComponent<door_componentAuthoring>().door_id = 7;
        door.AddComponent<prefab_entity_componentAuthoring>().prefab_entity = particle;

        World world = World.DefaultGameObjectInjectionWorld;
        EntityManager entities = world.EntityManager;
        // Converting the door also converts the particle object it references, as a separate
        // prefab entity.
        Entity entity = GameObjectConversionUtility.ConvertGameObjectHierarchy(door, GameObjectConversionSettings.FromWorld(world, new BlobAssetStore()));
        Assert.Equal(7, entities.GetComponentData<door_component>(entity).door_id);
        Assert.Equal(3, entities.GetComponentData<Translation>(entity).Value.z);
        Entity prefab = entities.GetComponentData<prefab_entity_component>(entity).prefab_entity;
        Assert.Equal(2, entities.GetComponentData<timer_component>(prefab).time_remaining);
        entities.GetComponentData<Prefab>(prefab); // declared as a prefab, or this throws
    }

    [Fact]
    public void shader_test_dispatches_32_by_32_groups_into_the_result_texture() {
        // logged captures the console output of one empty frame, and the shader lines must match
        // it exactly.
        string log = logged("");
        Assert.Contains("ComputeShader.SetTexture kernel 0 \"Result\" 256x256 random write True", log);
        Assert.Contains("ComputeShader.Dispatch kernel 0 32x32x1 thread groups", log);
    }
}
