using UnityEngine;
using UnityEngine.UI;

using Unity.Entities;
using Unity.Transforms;
using Unity.Jobs;
using Unity.Burst; // For future optimizations.
using Unity.Mathematics; // faster c# math

// This file contains general components for ECS.

[GenerateAuthoringComponent]
public struct door_component : IComponentData {
	public int door_id; // Holds the door id.
}

[GenerateAuthoringComponent]
public struct timer_component : IComponentData {
	public float time_remaining;
}

[GenerateAuthoringComponent]
public struct prefab_entity_component : IComponentData {
	/// <summary>
	/// The generated authoring field takes a GameObject, which conversion turns into the entity
	/// used when spawning.
	/// </summary>
	public Entity prefab_entity;
}
