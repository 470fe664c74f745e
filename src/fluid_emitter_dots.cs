/*
 * Spawns copies of a prefab converted to an entity, scattered randomly around this object. Start
 * converts fluid_prefab once into the default world. Update spawns particles_per_time copies
 * whenever seconds_per_particle has passed since the last spawn. With valve_dependent set, the
 * count follows the valve's rate each frame and can be shown in a text field. OnDisable disposes
 * the blob asset store.
 */
using UnityEngine;
using Unity.Entities;
using Unity.Transforms;
using Unity.Mathematics;
using TMPro;
 
public class fluid_emitter_dots : MonoBehaviour
{
    public double seconds_per_particle = 1d;
    public int particles_per_time = 1;
    public float spread = 5f;
 
    public GameObject fluid_prefab;
 
    public bool valve_dependent = false;
    public GameObject valve;

    public TextMeshProUGUI particles_per_time_text;
    public bool display_particles_per_time = false;
    private double saved_time;
 
    private Entity _fluid_entity;
    private EntityManager _entity_manager;
    private BlobAssetStore _blob_asset_store;
    private GameObjectConversionSettings _settings;
 
    void Start()
    {
        _entity_manager = World.DefaultGameObjectInjectionWorld.EntityManager;
         
        _blob_asset_store = new BlobAssetStore();
        _settings = GameObjectConversionSettings.FromWorld(World.DefaultGameObjectInjectionWorld, _blob_asset_store);
 
        _fluid_entity = GameObjectConversionUtility.ConvertGameObjectHierarchy(fluid_prefab, _settings);
    }
 
    void Update()
    {
        if (valve_dependent)
        {
            // Rounds the valve's rate, so 2.6 gives 3.
            particles_per_time = (int)Mathf.Round(valve.GetComponent<valve_mono_component>().rate);
            if (display_particles_per_time  && particles_per_time_text.text != particles_per_time.ToString())
            {
                particles_per_time_text.text = particles_per_time.ToString();
            }
        }
        // saved_time is reset only inside create_particle, so with a count of zero this check
        // stays true each frame.
        if (saved_time + seconds_per_particle < Time.unscaledTimeAsDouble)
        {
            // Runs particles_per_time times, and not at all when it is zero or negative.
            for (int i = 0; i <= particles_per_time-1; i++)
            {
                create_particle();
            }
        }
    }
 
    private void create_particle()
    {
        Entity particle_entity = _entity_manager.Instantiate(_fluid_entity);
        // Each axis gets an independent offset in [-spread, spread].
        Translation translation = new Translation{ Value = new float3(transform.position.x + UnityEngine.Random.Range(-spread, spread), transform.position.y + UnityEngine.Random.Range(-spread, spread), transform.position.z + UnityEngine.Random.Range(-spread, spread)) };
        _entity_manager.SetComponentData(particle_entity, translation);

        saved_time = Time.unscaledTimeAsDouble;
    }
 
    private void OnDisable()
    {
        _blob_asset_store.Dispose();
    }
}
