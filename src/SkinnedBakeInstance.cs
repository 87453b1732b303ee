using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Class is to be attached to prefab used by <see cref="Entity"/> to manage baking inner instance's
/// meshes into the <see cref="SkinnedMeshRenderer"/>. These instances of skinned mesh renderer's
/// are to be treated specially by <see cref="SkinnedBakeManager"/> by attempting to combine their meshes
/// into larger meshes / single draw calls. It does this by uncombing / recombining based on whether or not they're enabled.
/// </summary>
public class SkinnedBakeInstance : MonoBehaviour
{
    /// <summary>
    /// Object's Skinned Mesh Renderer that has been baked into a large mesh shared by multiple
    /// Baked Instances.
    /// </summary>
    private SkinnedMeshRenderer _renderer;

    // Track if the mesh has ever been baked by the manager.
    // The mesh isn't baked when Awake() is called because it hasn't
    // been instantiated / positioned / etc yet.
    private bool _hasBeenBaked = false;
    private bool CanPerformBakingUpdates
    {
        get
        {
            // Updates are only sent after a bake was requested and while a manager exists.
            return _hasBeenBaked && SkinnedBakeManager.Instance != null;
        }
    }

    void Awake()
    {
        _renderer = GetComponent<SkinnedMeshRenderer>();

        if (_renderer == null)
        {
            enabled = false; // Doesn't matter since we're destoying below
            Destroy(this);
        }
    }
    private void TryStartBaking()
    {
        StartCoroutine(BakeWhenVisible());
    }

    IEnumerator BakeWhenVisible()
    {
        if (_renderer != null)
        {
            // Wait until visible. If not visible when combined mesh is shown, it will show wrong mesh.
            while (!_renderer.isVisible)
            {
                yield return null;
            }
            SkinnedBakeManager.Instance.AddRenderer(_renderer);

            _hasBeenBaked = true;
        }
    }

    void OnEnable()
    {
        if (!_hasBeenBaked)
        {
            StopAllCoroutines();
            TryStartBaking();
        }
    }

    void OnDisable()
    {
        if (CanPerformBakingUpdates)
        {
            // Removing resets the flag so the next enable waits for visibility and adds again.
            SkinnedBakeManager.Instance.RemoveRenderer(_renderer);
            _hasBeenBaked = false;
        }
        else
        {
            // If not yet baked, the pending wait is cancelled so no add follows a disable.
            StopAllCoroutines();
        }
    }
}
