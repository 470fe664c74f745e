/*
 * Counts down a per-entity timer every frame and queues destruction of each entity whose timer
 * reaches zero, using a command buffer that the end-of-simulation command buffer system plays
 * back. OnUpdate takes the frame delta and a fresh command buffer and passes them to
 * fluid_destroy_system_Execute. That method builds fluid_destroy_system_Job, waits for pending
 * dependencies, and runs the job on the main thread over the query of timer_component entities.
 * The job runs through a Burst function pointer when job compilation is enabled, or a managed
 * delegate otherwise. BurstFunctionPointerCache resolves the compiled pointer lazily and falls
 * back to ExecuteBatchEntry when it gets none.
 */
using System.Runtime.CompilerServices;
using AOT;
using Unity.Burst;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.Jobs;
using Unity.Jobs.LowLevel.Unsafe;
using Unity.Mathematics;
using Unity.Transforms;

public partial class fluid_destroy_system : global::Unity.Entities.SystemBase
{
    [global::Unity.Burst.NoAliasAttribute()]
    [global::Unity.Burst.BurstCompile(FloatMode=global::Unity.Burst.FloatMode.Default, FloatPrecision=global::Unity.Burst.FloatPrecision.Standard, CompileSynchronously=false)]
    private partial struct fluid_destroy_system_Job : global::Unity.Entities.IJobEntityBatch
    {
        [global::AOT.MonoPInvokeCallback(typeof(global::Unity.Entities.InternalCompilerInterface.JobEntityBatchRunWithoutJobSystemDelegate))]
        [global::Unity.Burst.BurstCompile(FloatMode=global::Unity.Burst.FloatMode.Default, FloatPrecision=global::Unity.Burst.FloatPrecision.Standard, CompileSynchronously=false)]
        public static void RunWithoutJobSystem(ref global::Unity.Entities.ArchetypeChunkIterator archetypeChunkIterator, global::System.IntPtr jobPtr)
        {
            // Hands the batch to the cache, which uses the compiled pointer if it has one and
            // otherwise runs ExecuteBatchEntry directly.
            global::fluid_destroy_system.fluid_destroy_system_Job.BurstFunctionPointerCache.Invoke(ref archetypeChunkIterator, jobPtr);
        }

        internal static partial class BurstFunctionPointerCache
        {
            /// <summary>
            /// Stays zero until GetFunctionPointerDiscard resolves it, then is reused on every
            /// later call.
            /// </summary>
            private static global::System.IntPtr Pointer;

            /// <summary>
            /// Holds the handle from CompileILPPMethod in Constructor, which is turned into Pointer
            /// on first use.
            /// </summary>
            private static global::System.IntPtr DeferredCompilation;

            /// <summary>
            /// BurstDiscard strips this body when the caller is itself Burst-compiled, so the
            /// pointer stays zero there and Invoke takes the direct path.
            /// </summary>
            [global::Unity.Burst.BurstDiscard()]
            private unsafe static void GetFunctionPointerDiscard(ref global::System.IntPtr pointer)
            {
                if (Pointer == global::System.IntPtr.Zero)
                {
                    // Resolved only once; later calls skip this and return the stored Pointer.
                    Pointer = (global::System.IntPtr)global::Unity.Burst.BurstCompiler.GetILPPMethodFunctionPointer(DeferredCompilation);
                }
                
                pointer = Pointer;
                return;
            }

            private static global::System.IntPtr GetFunctionPointer()
            {
                // Starts at zero so a stripped discard call leaves a zero result.
                var ptr = new global::System.IntPtr(0);
                GetFunctionPointerDiscard(ref ptr);
                return ptr;
            }

            public static void Constructor()
            {
                // Registers RunWithoutJobSystem with ExecuteBatchEntry for deferred Burst
                // compilation, looking both up by name and by a parameter list of (ref
                // ArchetypeChunkIterator, IntPtr), with JobBatchRunHandler as the delegate type.
                DeferredCompilation = global::Unity.Burst.BurstCompiler.CompileILPPMethod(typeof(global::fluid_destroy_system.fluid_destroy_system_Job).GetMethod("RunWithoutJobSystem", new global::System.Type[]{typeof(global::Unity.Entities.ArchetypeChunkIterator).MakeByRefType(), typeof(global::System.IntPtr)}).MethodHandle, typeof(global::fluid_destroy_system.fluid_destroy_system_Job).GetMethod("ExecuteBatchEntry", new global::System.Type[]{typeof(global::Unity.Entities.ArchetypeChunkIterator).MakeByRefType(), typeof(global::System.IntPtr)}).MethodHandle, typeof(global::fluid_destroy_system.fluid_destroy_system_Job.JobBatchRunHandler).TypeHandle);
            }

            /// <summary>
            /// Has an empty body; calling it is enough to make the static constructor run
            /// Constructor.
            /// </summary>
            public static void Initialize()
            {
            }

            public static void Invoke(ref global::Unity.Entities.ArchetypeChunkIterator archetypeChunkIterator, global::System.IntPtr jobPtr)
            {
                var functionPointer = GetFunctionPointer();
                // A zero pointer means no compiled code is available, so execution falls through
                // to the managed path below.
                if (functionPointer != global::System.IntPtr.Zero)
                {
                    global::System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer<global::fluid_destroy_system.fluid_destroy_system_Job.JobBatchRunHandler>(functionPointer)(ref archetypeChunkIterator, jobPtr);
                    return;
                }

                global::fluid_destroy_system.fluid_destroy_system_Job.ExecuteBatchEntry(ref archetypeChunkIterator, jobPtr);
            }

            /// <summary>
            /// Runs Constructor once, before any static member of the cache is first used.
            /// </summary>
            static BurstFunctionPointerCache()
            {
                global::fluid_destroy_system.fluid_destroy_system_Job.BurstFunctionPointerCache.Constructor();
            }
        }

        /// <summary>
        /// Both delegates are set in OnCreateForCompiler; fluid_destroy_system_Execute picks one
        /// each update.
        /// </summary>
        internal static global::Unity.Entities.InternalCompilerInterface.JobEntityBatchRunWithoutJobSystemDelegate FunctionPtrFieldNoBurst;
        internal static global::Unity.Entities.InternalCompilerInterface.JobEntityBatchRunWithoutJobSystemDelegate FunctionPtrFieldBurst;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [AOT.MonoPInvokeCallback(typeof(global::Unity.Entities.InternalCompilerInterface.JobEntityBatchRunWithoutJobSystemDelegate))]
        public unsafe static void ExecuteBatchEntry(ref global::Unity.Entities.ArchetypeChunkIterator archetypeChunkIterator, global::System.IntPtr jobPtr)
        {
            // Reinterprets jobPtr as a reference to this job struct and iterates the chunks,
            // calling Execute for each.
            global::Unity.Entities.JobEntityBatchExtensions.RunWithoutJobsInternal<global::fluid_destroy_system.fluid_destroy_system_Job>(ref global::Unity.Entities.InternalCompilerInterface.UnsafeAsRef<global::fluid_destroy_system.fluid_destroy_system_Job>(jobPtr), ref archetypeChunkIterator);
        }

        public delegate void JobBatchRunHandler(ref global::Unity.Entities.ArchetypeChunkIterator archetypeChunkIterator, global::System.IntPtr jobPtr);

        public float delta_time;

        public global::Unity.Entities.EntityCommandBuffer ecb;

        [global::Unity.Collections.ReadOnly()]
        public global::Unity.Entities.EntityTypeHandle __particleTypeHandle;

        /// <summary>
        /// Written through, so decrements persist in the chunk from one frame to the next.
        /// </summary>
        public global::Unity.Entities.ComponentTypeHandle<global::timer_component> __timerTypeHandle;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void OriginalLambdaBody(global::Unity.Entities.Entity particle, [global::Unity.Burst.NoAliasAttribute()] ref global::timer_component timer)
        {
            // Example: 0.5 remaining with a delta of 0.016 leaves 0.484, stored back through the
            // ref.
            timer.time_remaining = timer.time_remaining - delta_time;
            // Uses <= so a timer landing exactly on zero is also destroyed.
            if (timer.time_remaining <= 0f)
            {
                // Destruction is only recorded here and happens at playback, so the chunk is not
                // changed while it is being iterated.
                ecb.DestroyEntity(particle);
            }
        }

        public void Execute(global::Unity.Entities.ArchetypeChunk chunk, int batchIndex)
        {
            // Entity and timer arrays share the chunk's indexing, so index i names the same entity
            // in both.
            var dataPtr0 = global::Unity.Entities.InternalCompilerInterface.UnsafeGetChunkEntityArrayIntPtr(chunk, __particleTypeHandle);
            var dataPtr1 = global::Unity.Entities.InternalCompilerInterface.UnsafeGetChunkNativeArrayIntPtr<global::timer_component>(chunk, __timerTypeHandle);
            var count = chunk.Count;
            for (int i = 0; i < count; i++)
            {
                // The entity is passed as a copy and the timer by reference.
                OriginalLambdaBody(global::Unity.Entities.InternalCompilerInterface.UnsafeGetCopyOfNativeArrayPtrElement<global::Unity.Entities.Entity>(dataPtr0, i), ref global::Unity.Entities.InternalCompilerInterface.UnsafeGetRefToNativeArrayPtrElement<global::timer_component>(dataPtr1, i));
            }
        }
    }

    private global::Unity.Entities.EndSimulationEntityCommandBufferSystem buffer_system;

    private global::Unity.Entities.ComponentTypeHandle<global::timer_component> __timer_component_RW_ComponentTypeHandle;

    private global::Unity.Entities.EntityQuery fluid_destroy_system_Query;

    protected override void OnCreate()
    {
        base.OnCreate();
        buffer_system = this.World.GetOrCreateSystem<global::Unity.Entities.EndSimulationEntityCommandBufferSystem>();
    }

    protected override void OnUpdate()
    {
        float delta_time = this.Time.DeltaTime;
        // A new buffer is created each frame and played back by buffer_system at the end of
        // simulation.
        global::Unity.Entities.EntityCommandBuffer ecb = buffer_system.CreateCommandBuffer();
        fluid_destroy_system_Execute(ref delta_time, ref ecb);
    }

    private void fluid_destroy_system_Execute(ref float delta_time, ref global::Unity.Entities.EntityCommandBuffer ecb)
    {
        // Refreshes the handle for this update; it must run before the handle is copied into the
        // job.
        __timer_component_RW_ComponentTypeHandle.Update(this);
        var job = new global::fluid_destroy_system.fluid_destroy_system_Job{delta_time = delta_time, ecb = ecb, __particleTypeHandle = GetEntityTypeHandle(), __timerTypeHandle = __timer_component_RW_ComponentTypeHandle};

        // The job runs synchronously on the main thread, so any scheduled jobs touching these
        // components must finish first.
        this.CompleteDependency();
        var functionPointer = global::Unity.Jobs.LowLevel.Unsafe.JobsUtility.JobCompilerEnabled ? fluid_destroy_system.fluid_destroy_system_Job.FunctionPtrFieldBurst : fluid_destroy_system.fluid_destroy_system_Job.FunctionPtrFieldNoBurst; 
        global::Unity.Entities.InternalCompilerInterface.UnsafeRunJobEntityBatch(ref job, fluid_destroy_system_Query, functionPointer);

        // Copies job fields back into the ref parameters.
        delta_time = job.delta_time;
        ecb = job.ecb;
    }

    protected override void OnCreateForCompiler()
    {
        base.OnCreateForCompiler();
        // Matches every entity with a writable timer_component and applies no other filters.
        fluid_destroy_system_Query = GetEntityQuery(new global::Unity.Entities.EntityQueryDesc{All = new global::Unity.Entities.ComponentType[]{global::Unity.Entities.ComponentType.ReadWrite<global::timer_component>()}, Any = new global::Unity.Entities.ComponentType[]{}, None = new global::Unity.Entities.ComponentType[]{}, Options = global::Unity.Entities.EntityQueryOptions.Default});
        // false requests read-write access, matching the job's writes.
        __timer_component_RW_ComponentTypeHandle = GetComponentTypeHandle<global::timer_component>(false);
        {
            fluid_destroy_system.fluid_destroy_system_Job.FunctionPtrFieldNoBurst = new global::Unity.Entities.InternalCompilerInterface.JobEntityBatchRunWithoutJobSystemDelegate(fluid_destroy_system.fluid_destroy_system_Job.RunWithoutJobSystem);
            // Burst version of the managed delegate, used when JobsUtility.JobCompilerEnabled is
            // true.
            fluid_destroy_system.fluid_destroy_system_Job.FunctionPtrFieldBurst = global::Unity.Entities.InternalCompilerInterface.BurstCompile(fluid_destroy_system.fluid_destroy_system_Job.FunctionPtrFieldNoBurst);
        }
    }

    public static void InitializeJobCompilation()
    {
        // Touching the cache triggers its static constructor, which starts compilation.
        fluid_destroy_system.fluid_destroy_system_Job.BurstFunctionPointerCache.Initialize();
    }
}
