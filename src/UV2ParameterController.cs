/*
 * Writes one parameter value into either the x or the y of every UV2 entry of the filter's mesh,
 * and notifies an FVBakeInstance on the same object when anything changed. Awake runs Initialize,
 * which caches the mesh and a UV2 array sized to its vertices. OnEnable then calls SetValues, and
 * SetValues(bool) does nothing until initialization has succeeded.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class UV2ParameterController : BaseShaderParameterController
{
    protected Mesh _mesh = null;
    protected MeshFilter _filter = null;
    protected Vector2[] _meshUv2s = null;
    protected bool _isInitialized = false;
    protected FVBakeInstance _bakeInstance = null;
    public bool UseYValue = true;

    void Awake()
    {
        _bakeInstance = GetComponent<FVBakeInstance>();

        Initialize();
    }

    void OnEnable()
    {
        SetValues();
    }

    protected virtual void Initialize()
    {
        _filter = GetComponent<MeshFilter>();

        if (_filter.sharedMesh != null)
        {
            _mesh = _filter.sharedMesh;

            // Any exception here drops the mesh and array and leaves _isInitialized false, so
            // later SetValues calls do nothing.
            try
            {
                _meshUv2s = GetMeshUv2s(_mesh);

                // refresh _mesh.uv2
                SetValues(true);
            }
            catch (System.Exception)
            {
                _mesh = null;
                _meshUv2s = null;
                return;
            }

            _isInitialized = true;
        }
    }

    protected static Vector2[] GetMeshUv2s(Mesh mesh)
    {
        // A missing or wrong-length UV2 channel is rebuilt at vertexCount. With 4 vertices and 2
        // existing entries, the first two are copied and the last two stay (0,0).
        if (mesh.uv2 == null || mesh.uv2.Length != mesh.vertexCount)
        {
            var newUv2s = new Vector2[mesh.vertexCount];

            if (mesh.uv2 != null)
            {
                for (int i = 0; i < newUv2s.Length && i < mesh.uv2.Length; ++i)
                {
                    newUv2s[i] = mesh.uv2[i];
                }
            }

            mesh.uv2 = newUv2s;
        }

        return mesh.uv2;
    }

    protected override void SetValues()
    {
        SetValues(false);
    }

    protected virtual void MarkDirty()
    {
        if (_bakeInstance != null)
        {
            _bakeInstance.MarkDirtyMesh();
        }
    }

    protected void SetValues(bool force)
    {
        if (_isInitialized)
        {
            // Set worldspace distance
            var dirty = force;
            for (int i = 0; i < _meshUv2s.Length; ++i)
            {
                if (UseYValue)
                {
                    if (_meshUv2s[i].y != ParameterValue) dirty = true;
                    _meshUv2s[i].y = ParameterValue;
                }
                else
                {
                    if (_meshUv2s[i].x != ParameterValue) dirty = true;
                    _meshUv2s[i].x = ParameterValue;
                }
            }

            // Mesh.uv2 hands out a copy, so changes to _meshUv2s reach the mesh only through this
            // assignment, which runs even when nothing changed.
            _mesh.uv2 = _meshUv2s;

            if (dirty)
            {
                MarkDirty();
            }
        }
    }
}
