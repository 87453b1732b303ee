/*
 * Gives each distinct parameter value its own mesh. At the value seen during initialization the
 * controller keeps the original mesh. For any other value it swaps the filter to a clone from
 * SharedInstanceManager, keyed by the original mesh, the axis and the value, so objects with equal
 * settings share one clone. The base SetValues(bool) then writes the value into that mesh's UV2s.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class InstancedUV2ParameterController : UV2ParameterController
{
    private Mesh _originalMesh = null;
    private float _baseValue = 0f;

    protected override void Initialize()
    {
        base.Initialize();
        if (_isInitialized)
        {
            _originalMesh = _mesh;
            _baseValue = ParameterValue;
        }
    }

    private string BuildInstanceManagerKey()
    {
        // With UseYValue true and a value of 2 the key is UV2Y_2.
        return "UV2" + (UseYValue ? "Y" : "X") + "_" + ParameterValue;
    }

    private Mesh GetSharedMeshForCurrentValue()
    {
        if (ParameterValue == _baseValue)
        {
            return _originalMesh;
        }
        else
        {
            return SharedInstanceManager.Instance.GetSharedInstanceForObjectAndKey(_originalMesh, BuildInstanceManagerKey());
        }
    }

    protected override void MarkDirty()
    {
        if (_bakeInstance != null)
        {
            _bakeInstance.MarkDirtyMesh();
        }
    }

    protected override void SetValues()
    {
        if (!_isInitialized)
        {
            return;
        }

        var mesh = GetSharedMeshForCurrentValue();

        // If the instance mesh is different than our current mesh,
        // update the filter mesh, mesh, and mesh uv2s
        var dirty = false;
        if (_mesh != mesh)
        {
            _filter.sharedMesh = mesh;
            _mesh = mesh;
            _meshUv2s = GetMeshUv2s(_mesh);
            dirty = true;
        }

        SetValues(dirty);
    }
}
