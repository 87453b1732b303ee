using System.Collections.Generic;
using System.Text;

using UnityEngine;

/// <summary>
/// Preassumed Process on managing SkinnedMeshRenderer draw calls
/// - Validate with profiling
/// - Generic MonoBehaviour instance
///     + Handles objects that have SkinnedMeshRenderers
///     + Handle costing (Have rendering queue)
/// 
/// One Class: SkinnedBakeManager
/// One Class: SkinnedBakeBatch (Group of renderers with same materials)
/// One Class: SkinnedBakeInstance (Monobehaviour that is to be attached to the Avatar/Entity)
/// </summary>
public class SkinnedBakeManager : MonoBehaviour
{
    private bool _hasDirtyBatches = false;
    private bool _isInitialized = false;

    private const string SHARED_PARENT_NAME = "skinned_renderer_batches";
    private GameObject _sharedParent = null;
    private GameObject SharedParent
    {
        get
        {
            if (_sharedParent == null)
            {
                _sharedParent = new GameObject();
                _sharedParent.transform.parent = gameObject.transform;
                _sharedParent.name = SHARED_PARENT_NAME;
            }

            return _sharedParent;
        }
    }

    private HashSet<SkinnedBakeBatch> _dirtyBatches = new HashSet<SkinnedBakeBatch>();
    private Dictionary<string, SkinnedBakeBatch> _batchDictionary = new Dictionary<string, SkinnedBakeBatch>();

    private static SkinnedBakeManager _instance = null;
    public static SkinnedBakeManager Instance { get { return _instance; } }
    /// <summary>
    /// The instance is set in the constructor so other scripts can reach it before this Awake runs.
    /// </summary>
    public SkinnedBakeManager()
    {
        // Unity calls the public constructor when instantiating
        if (GetType() == typeof(SkinnedBakeManager))
        {
            _instance = this; // Assume they haven't fallen for the Awake() trap yet
        }
    }


    void OnDestroy()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
        _instance = null; // Assume if instance is destroyed due to programmer error, this is to be nullified
    }

    void Awake()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
    }

    void LateUpdate()
    {
        // Batches gathered this frame update once, after all Update calls.
        if (_hasDirtyBatches)
        {
            foreach (SkinnedBakeBatch batch in _dirtyBatches)
            {
                batch.UpdateBatch();
            }
            _dirtyBatches.Clear();
            _hasDirtyBatches = false;
        }
    }

    private string GetHashKeyForRenderer(SkinnedMeshRenderer renderer)
    {
        // Key built from material hash codes joined by '_', e.g. hashes 3 and 4 give "3_4", not
        // "34"; material order counts.
        var materials = renderer.sharedMaterials;

        // iterate through every material, adding up a sting as we go so that '3_4' and '34' can be differentiated
        var strBuilder = new StringBuilder();
        var numMats = materials.Length;
        for (int i = 0; i < numMats; ++i)
        {
            var material = materials[i];
            strBuilder.Append(material.GetHashCode());

            if (i + 1 < numMats)
            {
                strBuilder.Append('_'); // don't add '_' to the very last entry, seems like that would be bad...
            }
        }

        return strBuilder.ToString();
    }

    private SkinnedBakeBatch GetBakeBatchForRenderer(SkinnedMeshRenderer renderer)
    {
        var key = GetHashKeyForRenderer(renderer);
        SkinnedBakeBatch bakeBatch = null;
        // A new batch object is made the first time a material set appears; batches are kept for
        // the life of the manager.
        if (!_batchDictionary.TryGetValue(key, out bakeBatch))
        {
            // Instantiate new ComputeBakeGroup GO
            var groupGO = new GameObject();
            groupGO.transform.parent = SharedParent.transform;

            // Create new bake batch object
            bakeBatch = groupGO.AddComponent<SkinnedBakeBatch>();

            // Store batch for later
            _batchDictionary.Add(key, bakeBatch);
        }

        return bakeBatch;
    }

    public void AddRenderer(SkinnedMeshRenderer renderer)
    {
        var bakeBatch = GetBakeBatchForRenderer(renderer);
        bakeBatch.Add(renderer);
        MarkDirty(bakeBatch);
    }

    public void DisableRenderer(SkinnedMeshRenderer renderer)
    {
        var bakeBatch = GetBakeBatchForRenderer(renderer);
        bakeBatch.Disable(renderer);
        MarkDirty(bakeBatch);
    }
    public void EnableRenderer(SkinnedMeshRenderer renderer)
    {
        var bakeBatch = GetBakeBatchForRenderer(renderer);
        bakeBatch.Reenable(renderer);
        MarkDirty(bakeBatch);
    }

    public void RemoveRenderer(SkinnedMeshRenderer renderer)
    {
        var bakeBatch = GetBakeBatchForRenderer(renderer);
        bakeBatch.Remove(renderer);
        MarkDirty(bakeBatch);
    }

    private void MarkDirty(SkinnedBakeBatch batch)
    {
        // Before entities finish loading, changes are only queued inside the batches; loading
        // flushes all batches at once.
        if(_isInitialized)
        {
            _dirtyBatches.Add(batch);
            _hasDirtyBatches = true;
        }
    }

    private void OnEntitiesLoaded()
    {
        foreach (var entry in _batchDictionary)
        {
            // Flushes every batch, including queued changes made before initialization.
            entry.Value.UpdateBatch();
        }

        _isInitialized = true;
    }
}
