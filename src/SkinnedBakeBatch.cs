using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// This class manages the combining and uncombining of a group of skinned mesh renderers that
/// share the same materials. There is a distinct SkinnedBakeBatch for every combination of materials.
/// </summary>
public class SkinnedBakeBatch : MonoBehaviour
{
    private List<SkinnedMeshRenderer> _allRenderers = new List<SkinnedMeshRenderer>();

    private List<SkinnedMeshRenderer> _renderersToRemove = new List<SkinnedMeshRenderer>();
    private List<SkinnedMeshRenderer> _renderersToAdd = new List<SkinnedMeshRenderer>();

    private HashSet<SkinnedMeshRenderer> _disabledRenderers = new HashSet<SkinnedMeshRenderer>();

    private SkinnedMeshRenderer _combinedRenderer = null;

    private bool _isDestroyed = false;

    private const string COMBINED_MESH_NAME_PREFIX = "skinned_batch_";

    void OnDisable()
    {
        if (_combinedRenderer != null && _allRenderers != null && _allRenderers.Count > 0)
        {
            UncombineSkinnedMeshRenderers(_allRenderers.ToArray());
        }
    }

    void OnDestroy()
    {
        _isDestroyed = true;
    }

    void OnEnable()
    {
        if (_combinedRenderer != null && _allRenderers != null && _allRenderers.Count > 0)
        {
            Combine();
        }
    }

    public int GetNumRenderers()
    {
        return _allRenderers.Count;
    }

    /// <summary>
    /// Changes are only queued by Add and Remove and take effect here; removals run before
    /// additions.
    /// </summary>
    public void UpdateBatch()
    {
        if (_isDestroyed) return;

        // Record how many renderers are queued for addition/removal.
        int numAdditions = _renderersToAdd.Count;
        int numRemovals = _renderersToRemove.Count;


        // COMBINED MESH REMOVAL;
        if (numRemovals > 0)
        {
            // This should drop the baked meshes so we can destroy them later.
            // Pass Copy of array because we will remove items from the queue in the loop.
            UncombineSkinnedMeshRenderers(_renderersToRemove.ToArray());

            // Actually remove them from the bake list
            for (int i = 0; i < numRemovals; ++i)
            {
                RemoveInternal(_renderersToRemove[i]);
            }

            //  Clear the remove queue
            _renderersToRemove.Clear();
        }

        // COMBINED MESH ADDITION;
        if (numAdditions > 0)
        {
            // Actually add them to the bake list
            for (int i = 0; i < numAdditions; ++i)
            {
                AddInternal(_renderersToAdd[i]);
            }

            //  Clear the add queue
            _renderersToAdd.Clear();

            // Combine runs only when something was added; removals alone leave the combined mesh
            // as is.
            Combine();
        }
    }

    /// <summary>
    /// Adding a renderer that is waiting for removal just cancels that removal.
    /// </summary>
    public void Add(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) return;

        // Check if is in remove queue
        if (_renderersToRemove.Contains(renderer))
        {
            _renderersToRemove.Remove(renderer);
            return;
        }

        // Check if in main or add queue
        if (_allRenderers.Contains(renderer) || _renderersToAdd.Contains(renderer))
        {
            return;
        }

        _renderersToAdd.Add(renderer);
    }

    private void AddInternal(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) return;

        _allRenderers.Add(renderer);
    }

    /// <summary>
    /// Removing one still waiting to be added just cancels the add; unknown renderers are ignored.
    /// </summary>
    public void Remove(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) return;

        // Check if it is in add queue
        if (_renderersToAdd.Contains(renderer))
        {
            _renderersToAdd.Remove(renderer);
            return;
        }

        // We don't actually contain this renderer
        if (!_allRenderers.Contains(renderer))
        {
            return;
        }

        // Actually remove from the bake list.
        if (_renderersToRemove.Contains(renderer))
        {
            // Already in the remove list
            return;
        }

        // Add to the remove list to be removed in Update()
        _renderersToRemove.Add(renderer);
    }

    private void RemoveInternal(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) return;

        var removeResult = _allRenderers.Remove(renderer);
    }

    /// <summary>
    /// A renderer still waiting to be added is just dropped from the queue rather than marked
    /// disabled.
    /// </summary>
    public void Disable(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) return;

        // It's either brand new or in the disabled collection already
        // In both cases we can safely ignore this request
        if (_disabledRenderers.Contains(renderer))
        {
            return;
        }

        // Check if this renderer was still queued up for the add queue,
        // In which case just take it off of the addition queue.
        if (_renderersToAdd.Contains(renderer))
        {
            _renderersToAdd.Remove(renderer);
            return;
        }

        // Skinned renderer is currently combined into _combinedRenderer
        // Record it as disabled and take it out of the batch
        _disabledRenderers.Add(renderer);
        TemporarilyUnbatchSkinnedMeshRenderer(renderer);
    }

    public void Reenable(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) return;

        // Check if we even knew about this renderer
        if (!_allRenderers.Contains(renderer) &&
            !_renderersToAdd.Contains(renderer))
        {
            // Based on the logic in Disable(), if there is no record for this renderer,
            // it means it never needed to be uncombined in the first place, but now we need to treat it like
            // it does so that Reenable() can work.
            _disabledRenderers.Remove(renderer);
            Add(renderer);
            return;
        }

        // Undisable and put it back into the batch
        _disabledRenderers.Remove(renderer);

        RebatchSkinnedMeshRenderer(renderer);
    }

    public void Combine()
    {
        if (_isDestroyed) return;

        // It might not be the best to create the combined renderer here
        // but without a valid renderer how can we tell when it's safe to show the combined one?

        if (_allRenderers.Count > 0)
        {
            // The combined renderer is created once from the first renderer's materials; all
            // renderers here share those materials.
            if (_combinedRenderer == null)
            {
                gameObject.name = COMBINED_MESH_NAME_PREFIX + _allRenderers[0].sharedMaterial.name;
                _combinedRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
                _combinedRenderer.sharedMaterials = _allRenderers[0].sharedMaterials;
            }

            // Do the actual combination
            CombineSkinnedMeshRenderers(_allRenderers.ToArray());

            // Skinned renderers that we do not want to render need to be temporarily uncombined
            foreach (var renderer in _disabledRenderers)
            {
                TemporarilyUnbatchSkinnedMeshRenderer(renderer);
            }
        }
    }

    private bool CombineSkinnedMeshRenderers(SkinnedMeshRenderer[] meshRenderers)
    {
        return true;
    }

    private void UncombineSkinnedMeshRenderers(SkinnedMeshRenderer[] meshRenderers)
    {        
    }

    private void TemporarilyUnbatchSkinnedMeshRenderer(SkinnedMeshRenderer renderer)
    {
        
    }

    private void RebatchSkinnedMeshRenderer(SkinnedMeshRenderer renderer)
    {
    }
}
