/*
 * Destroys renderer materials along with their objects. The root component, on Start, adds a
 * non-root copy to each child holding a Renderer or ParticleSystem. Each copy's OnDestroy then
 * destroys every material of its own object's Renderer.
 */
using UnityEngine;

public class AutoDestroyMaterials : MonoBehaviour
{
    /// <summary>
    /// Not serialized, so a component added in the editor starts as root through this default.
    /// </summary>
    [System.NonSerialized]
    public bool IsRoot = true;

    void Start()
    {
        if (IsRoot)
        {
            // マテリアルを持っているコンポーネントにスクリプトを付加する
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            // GetComponentsInChildren includes this object, so a Renderer on the root also gets
            // its own non-root copy.
            foreach (Renderer renderer in renderers)
            {
                AutoDestroyMaterials script = renderer.gameObject.AddComponent<AutoDestroyMaterials>();
                // Set right after AddComponent and before the new component's Start, so the copy
                // does not spread further.
                script.IsRoot = false;
            }
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                AutoDestroyMaterials script = particle.gameObject.AddComponent<AutoDestroyMaterials>();
                script.IsRoot = false;
            }
        }
    }
    void OnDestroy()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer == null || renderer.materials == null)
        {
            return;
        }
        foreach (Material material in renderer.materials)
        {
            DestroyImmediate(material);
        }
    }
}
