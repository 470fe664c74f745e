using UnityEngine.Rendering;
using UnityEngine;


public class test_shader_runner : MonoBehaviour
{
    public ComputeShader cshader;
    public RenderTexture rtexture;

    Cube[] data;

    // Start is called before the first frame update
    void Start()
    {
        rtexture = new RenderTexture(256, 256, 24);
        rtexture.enableRandomWrite = true;
        rtexture.Create();

        cshader.SetTexture(0, "Result", rtexture);
        // Threadgroups are sized for 8×8 threads: 256 / 8 gives a 32×32 dispatch, so texture sizes
        // must be multiples of 8 to be fully covered.
        cshader.Dispatch(0, rtexture.width / 8, rtexture.height / 8, 1);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnDestroy()
    {
        rtexture.Release();
    }
}


public struct Cube {
    public Vector3 position;
    public Color colour;
}
