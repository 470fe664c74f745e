// Stand-in for the game engine's entity packages (Unity.Entities and the namespaces that the
// generated code imports), which are not on these machines: a plain entity store, the default world
// and its systems, conversion of authoring objects, and the chunk walk that runs a generated job.
// There is no Burst compiler and no job scheduler. Not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using Unity.Mathematics;
using Unity.Transforms;

namespace Unity.Mathematics
{
    public struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }
}

namespace Unity.Transforms
{
    public struct Translation : Unity.Entities.IComponentData
    {
        public float3 Value;
    }
}

namespace Unity.Burst
{
    public enum FloatMode { Default }
    public enum FloatPrecision { Standard }
    public class NoAliasAttribute : Attribute { }
    public class BurstDiscardAttribute : Attribute { }

    public class BurstCompileAttribute : Attribute
    {
        public FloatMode FloatMode;
        public FloatPrecision FloatPrecision;
        public bool CompileSynchronously;
    }

    // Nothing is compiled here, so there is never a function pointer.
    public static class BurstCompiler
    {
        public static IntPtr CompileILPPMethod(RuntimeMethodHandle burstMethodHandle, RuntimeMethodHandle managedMethodHandle, RuntimeTypeHandle delegateTypeHandle) => IntPtr.Zero;
        public static IntPtr GetILPPMethodFunctionPointer(IntPtr ilppMethod) => IntPtr.Zero;
    }
}

namespace Unity.Jobs
{
    public struct JobHandle { }
}

namespace Unity.Jobs.LowLevel.Unsafe
{
    public static class JobsUtility
    {
        /// <summary>
        /// Fixed false here; in the engine it reports whether Burst compilation of jobs is enabled.
        /// </summary>
        public static bool JobCompilerEnabled => false;
    }
}

namespace Unity.Collections
{
    public class ReadOnlyAttribute : Attribute { }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility { }
}

namespace AOT
{
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}

namespace Unity.Entities.Hybrid.Internal
{
    public class RegisterBindingAttribute : Attribute { public RegisterBindingAttribute(Type componentType, string fieldName) { } }

    public static class GeneratedAuthoringComponentImplementation
    {
        public static void AddReferencedPrefab(List<GameObject> referencedPrefabs, GameObject gameObject)
        {
            if (gameObject != null) referencedPrefabs.Add(gameObject);
        }
    }
}

namespace Unity.Entities
{
    public struct Entity
    {
        public int Index;
        public static Entity Null => default;
    }

    public interface IComponentData { }
    public struct Prefab : IComponentData { }
    public class GenerateAuthoringComponentAttribute : Attribute { }

    public interface IConvertGameObjectToEntity
    {
        void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem);
    }

    public interface IDeclareReferencedPrefabs
    {
        void DeclareReferencedPrefabs(List<GameObject> referencedPrefabs);
    }

    public class EntityManager
    {
        int next_index = 1;
        internal readonly Dictionary<int, Dictionary<Type, object>> entities = new Dictionary<int, Dictionary<Type, object>>();

        public Entity CreateEntity()
        {
            var entity = new Entity { Index = next_index++ };
            entities[entity.Index] = new Dictionary<Type, object>();
            return entity;
        }

        public void AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData => entities[entity.Index][typeof(T)] = componentData;
        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData => entities[entity.Index][typeof(T)] = componentData;
        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData => (T)entities[entity.Index][typeof(T)];
        public bool Exists(Entity entity) => entities.ContainsKey(entity.Index);
        public void DestroyEntity(Entity entity) => entities.Remove(entity.Index);

        // The copy has every component of the original but Prefab.
        public Entity Instantiate(Entity srcEntity)
        {
            var copy = CreateEntity();
            foreach (var component in entities[srcEntity.Index].Where(c => c.Key != typeof(Prefab))) entities[copy.Index].Add(component.Key, component.Value);
            return copy;
        }

        public EntityQuery CreateEntityQuery(params ComponentType[] requiredComponents) => new EntityQuery { manager = this, all = requiredComponents };
    }

    public struct ComponentType
    {
        public Type type;
        public static ComponentType ReadWrite<T>() => new ComponentType { type = typeof(T) };
        public static implicit operator ComponentType(Type type) => new ComponentType { type = type };
    }

    public enum EntityQueryOptions { Default }

    public class EntityQueryDesc
    {
        public ComponentType[] All = new ComponentType[0], Any = new ComponentType[0], None = new ComponentType[0];
        public EntityQueryOptions Options;
    }

    // Entities that have every component of All; prefabs are left out.
    public class EntityQuery
    {
        internal EntityManager manager;
        internal ComponentType[] all;

        internal Entity[] entities() => manager.entities
            .Where(e => !e.Value.ContainsKey(typeof(Prefab)) && all.All(c => e.Value.ContainsKey(c.type)))
            .Select(e => new Entity { Index = e.Key }).ToArray();

        public int CalculateEntityCount() => entities().Length;
    }

    public class World
    {
        public static World DefaultGameObjectInjectionWorld;
        public readonly string Name;
        public EntityManager EntityManager { get; } = new EntityManager();
        readonly List<SystemBase> systems = new List<SystemBase>();

        public World(string name) { Name = name; }

        public T GetOrCreateSystem<T>() where T : SystemBase => (T)get_or_create(typeof(T));

        internal SystemBase get_or_create(Type type)
        {
            var system = systems.FirstOrDefault(s => s.GetType() == type);
            if (system == null) {
                system = (SystemBase)Activator.CreateInstance(type, true);
                systems.Add(system);
                system.create(this);
            }
            return system;
        }

        // Command buffer systems run last.
        public void Update()
        {
            // Every system is updated in creation order, with command buffer systems moved to the
            // end; the engine instead updates its root system groups and orders their members by
            // group and update-order attributes.
            foreach (var system in systems.OrderBy(s => s is EntityCommandBufferSystem).ToList()) system.update();
        }
    }

    public static class DefaultWorldInitialization
    {
        // Makes the default world with every system of the assemblies built on this one.
        public static World Initialize(string defaultWorldName)
        {
            var world = World.DefaultGameObjectInjectionWorld = new World(defaultWorldName);
            var stand_in = typeof(World).Assembly;
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == stand_in || a.GetReferencedAssemblies().Any(n => n.Name == stand_in.GetName().Name))
                .SelectMany(a => a.GetTypes());
            // No player loop is set up here, so the world updates only when the host's frame loop
            // calls World.Update; types marked DisableAutoCreation are created too, which the
            // engine skips.
            foreach (var type in types.Where(t => t.IsSubclassOf(typeof(SystemBase)) && !t.IsAbstract)) world.get_or_create(type);
            return world;
        }
    }

    public struct TimeData
    {
        public float DeltaTime;
    }

    public abstract class SystemBase
    {
        public World World { get; private set; }
        public TimeData Time => new TimeData { DeltaTime = UnityEngine.Time.deltaTime };

        internal void create(World world)
        {
            World = world;
            OnCreateForCompiler();
            OnCreate();
        }

        internal void update() => OnUpdate();

        protected virtual void OnCreateForCompiler() { }
        protected virtual void OnCreate() { }
        protected abstract void OnUpdate();

        /// <summary>
        /// Only the All list of the first description is used; Any, None, Options and any further
        /// descriptions are ignored, where the engine applies them all.
        /// </summary>
        public EntityQuery GetEntityQuery(params EntityQueryDesc[] queriesDesc) => World.EntityManager.CreateEntityQuery(queriesDesc[0].All);
        /// <summary>
        /// Gives a default handle and ignores isReadOnly; in the engine the handle carries the type
        /// and read-only flag that chunk access needs.
        /// </summary>
        public ComponentTypeHandle<T> GetComponentTypeHandle<T>(bool isReadOnly = false) where T : struct, IComponentData => default;
        public EntityTypeHandle GetEntityTypeHandle() => default;
        /// <summary>
        /// Empty, as no jobs run here; in the engine it waits for the system's scheduled jobs.
        /// </summary>
        public void CompleteDependency() { }
    }

    public struct ComponentTypeHandle<T> where T : struct, IComponentData
    {
        public void Update(SystemBase system) { }
    }

    public struct EntityTypeHandle { }

    public class EntityCommandBuffer
    {
        readonly List<Entity> destroyed = new List<Entity>();
        public void DestroyEntity(Entity e) => destroyed.Add(e);

        public void Playback(EntityManager mgr)
        {
            foreach (var entity in destroyed) mgr.DestroyEntity(entity);
            destroyed.Clear();
        }
    }

    // Plays back, once, each buffer it made, at its own update.
    public abstract class EntityCommandBufferSystem : SystemBase
    {
        readonly List<EntityCommandBuffer> buffers = new List<EntityCommandBuffer>();

        public EntityCommandBuffer CreateCommandBuffer()
        {
            var buffer = new EntityCommandBuffer();
            buffers.Add(buffer);
            return buffer;
        }

        protected override void OnUpdate()
        {
            foreach (var buffer in buffers) buffer.Playback(World.EntityManager);
            buffers.Clear();
        }
    }

    public class EndSimulationEntityCommandBufferSystem : EntityCommandBufferSystem { }

    public class BlobAssetStore : IDisposable
    {
        public bool disposed;
        public void Dispose() => disposed = true;
    }

    public class GameObjectConversionSettings
    {
        internal World world;
        /// <summary>
        /// The blob asset store is ignored.
        /// </summary>
        public static GameObjectConversionSettings FromWorld(World world, BlobAssetStore blobAssetStore) => new GameObjectConversionSettings { world = world };
    }

    public static class GameObjectConversionUtility
    {
        /// <summary>
        /// Only the root object is converted, not its children, and the entity gets a Translation
        /// but none of the Rotation or LocalToWorld that the engine's conversion adds.
        /// </summary>
        public static Entity ConvertGameObjectHierarchy(GameObject root, GameObjectConversionSettings settings) =>
            new GameObjectConversionSystem { manager = settings.world.EntityManager }.GetPrimaryEntity(root);
    }

    public class GameObjectConversionSystem
    {
        internal EntityManager manager;
        readonly Dictionary<GameObject, Entity> converted = new Dictionary<GameObject, Entity>();

        // Converts an object on first use into a prefab entity with a Translation, its declared
        // prefabs, and what each of its authoring components adds.
        public Entity GetPrimaryEntity(GameObject go)
        {
            if (go == null) return Entity.Null;
            if (converted.TryGetValue(go, out var entity)) return entity;
            entity = converted[go] = manager.CreateEntity();
            var p = go.transform.position;
            manager.AddComponentData(entity, new Prefab());
            manager.AddComponentData(entity, new Translation { Value = new float3(p.x, p.y, p.z) });
            var referenced = new List<GameObject>();
            foreach (var declaring in go.components.OfType<IDeclareReferencedPrefabs>()) declaring.DeclareReferencedPrefabs(referenced);
            foreach (var prefab in referenced) GetPrimaryEntity(prefab);
            foreach (var authoring in go.components.OfType<IConvertGameObjectToEntity>()) authoring.Convert(entity, manager, this);
            return entity;
        }
    }

    // The chunk walk: a chunk is a batch of a query's entities; the component arrays handed to a
    // job are pinned copies that are written back to the entities once the chunk is done.
    public struct ArchetypeChunk
    {
        internal Entity[] entities;
        internal EntityManager manager;
        internal List<Action> after;
        public int Count => entities.Length;
    }

    public struct ArchetypeChunkIterator
    {
        internal List<ArchetypeChunk> chunks;
    }

    public interface IJobEntityBatch
    {
        void Execute(ArchetypeChunk batchInChunk, int batchIndex);
    }

    public static class JobEntityBatchExtensions
    {
        public static void RunWithoutJobsInternal<T>(ref T jobData, ref ArchetypeChunkIterator chunkIterator) where T : struct, IJobEntityBatch
        {
            for (int i = 0; i < chunkIterator.chunks.Count; i++) {
                jobData.Execute(chunkIterator.chunks[i], i);
                foreach (var done in chunkIterator.chunks[i].after) done();
            }
        }
    }

    public static unsafe class InternalCompilerInterface
    {
        public delegate void JobEntityBatchRunWithoutJobSystemDelegate(ref ArchetypeChunkIterator iterator, IntPtr job);

        public static JobEntityBatchRunWithoutJobSystemDelegate BurstCompile(JobEntityBatchRunWithoutJobSystemDelegate d) => d;

        public static ref T UnsafeAsRef<T>(IntPtr value) where T : struct => ref Unsafe.AsRef<T>((void*)value);

        // The query's entities go to the function as one chunk.
        public static void UnsafeRunJobEntityBatch<T>(ref T jobData, EntityQuery query, JobEntityBatchRunWithoutJobSystemDelegate functionPointer) where T : struct, IJobEntityBatch
        {
            var chunk = new ArchetypeChunk { entities = query.entities(), manager = query.manager, after = new List<Action>() };
            var iterator = new ArchetypeChunkIterator { chunks = new List<ArchetypeChunk> { chunk } };
            functionPointer(ref iterator, (IntPtr)Unsafe.AsPointer(ref jobData));
        }

        static IntPtr pin(ArchetypeChunk chunk, Array values)
        {
            var handle = GCHandle.Alloc(values, GCHandleType.Pinned);
            chunk.after.Add(handle.Free);
            return handle.AddrOfPinnedObject();
        }

        public static IntPtr UnsafeGetChunkEntityArrayIntPtr(ArchetypeChunk chunk, EntityTypeHandle typeHandle) => pin(chunk, chunk.entities);

        public static IntPtr UnsafeGetChunkNativeArrayIntPtr<T>(ArchetypeChunk chunk, ComponentTypeHandle<T> typeHandle) where T : struct, IComponentData
        {
            var values = chunk.entities.Select(e => chunk.manager.GetComponentData<T>(e)).ToArray();
            chunk.after.Add(() => {
                for (int i = 0; i < values.Length; i++) chunk.manager.SetComponentData(chunk.entities[i], values[i]);
            });
            return pin(chunk, values);
        }

        public static T UnsafeGetCopyOfNativeArrayPtrElement<T>(IntPtr nativeArrayPtr, int elementIndex) where T : struct =>
            UnsafeGetRefToNativeArrayPtrElement<T>(nativeArrayPtr, elementIndex);

        public static ref T UnsafeGetRefToNativeArrayPtrElement<T>(IntPtr nativeArrayPtr, int elementIndex) where T : struct =>
            ref Unsafe.Add(ref Unsafe.AsRef<T>((void*)nativeArrayPtr), elementIndex);
    }
}
