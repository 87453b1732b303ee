/*
 * Gives each animated part of a skinned mesh its own slot in a per-material offset table, then
 * moves those slots from animation events. On Awake it claims one slot per part from
 * AnimateUVManager for the renderer's shared material, copies the mesh, and writes each part's
 * slot number into the x of its vertices' UV2, keeping any existing y. SetKeyFrame looks up the
 * part and keyframe an event names and hands that keyframe's Vector3 to the manager for the part's
 * slot. If the shared material changes, the slots are released and rebuilt; OnDestroy releases
 * them.
 */
using UnityEngine;

public  class AnimateUV : MonoBehaviour
{
    public AnimatedPart[] animationParts;

    public SkinnedMeshRenderer rendererToAnimate; // animate a renderer's material

    /// <summary>
    /// Slots claimed on _material, in the same order as animationParts; null when nothing is held.
    /// </summary>
    private int[] _materialIndicies;

    private Material _material;

    private bool _isInitialized = false;

    void  Awake ()
    {
        InitializeUV2();
    }

    void OnDestroy()
    {
        if(_isInitialized && AnimateUVManager.Instance != null)
        {
            AnimateUVManager.Instance.UnclaimIndiciesOnMaterial(_material, _materialIndicies);
            _material = null;
            _materialIndicies = null;
        }
    }

    void InitializeUV2(bool duplicateMesh = true)
    {
        if(rendererToAnimate != null)
        {
            if(animationParts.Length == 0)
            {
                return;
            }

            Mesh mesh = rendererToAnimate.sharedMesh;
            if (duplicateMesh)
            {
                // UV2 is written to this copy, so the mesh asset it came from keeps its own UV2.
                mesh = Instantiate(mesh) as Mesh;
            }

            // Make a UV2 for the mesh, if it doesn't already exist
            int numParts = animationParts.Length;
            _material = rendererToAnimate.sharedMaterial;

            if(_material != null)
            {
                // Expects AnimateUVManager.Instance to exist here; a null result, such as when too
                // few slots are free, leaves the mesh untouched.
                _materialIndicies = AnimateUVManager.Instance.ClaimIndiciesOnMaterial(_material, numParts);
                if(_materialIndicies != null)
                {
                    

                    Vector2[] newUVs = new Vector2[mesh.vertexCount];

                    bool mesh_has_uv2 = mesh.uv2 != null && mesh.uv2.Length == mesh.vertexCount;

                    try
                    {
                        for (int i = 0; i < numParts; i++)
                        {                       
                            int[] part_vertIndices = animationParts[i].vertIndices;

                            for (int j = 0; j < part_vertIndices.Length; j++)
                            {
                                // Example: if part 1 gets slot 3, its vertices get UV2 (3, old y);
                                // vertices in no part stay (0, 0), pointing at slot 0, which the
                                // manager claims for itself when it first sees a material.
                                newUVs[part_vertIndices[j]] = new Vector2((float)_materialIndicies[i], mesh_has_uv2 ? mesh.uv2[part_vertIndices[j]].y : 0);    
                            }                   
                        }
                    }
                    catch (System.Exception )
                    {
                        AnimateUVManager.Instance.UnclaimIndiciesOnMaterial(_material, _materialIndicies);
                        _materialIndicies = null;
                        if (duplicateMesh)
                        {
                            mesh = null;
                        }
                        return;
                    }

                    mesh.uv2 = newUVs;  
                    rendererToAnimate.sharedMesh = mesh;

                    _isInitialized = true;
                }
                
            }
            
        }
    }

    void ValidateMaterial()
    {
        if(_isInitialized)
        {
            if(_material != rendererToAnimate.sharedMaterial && AnimateUVManager.Instance != null)
            {
                // Our material has changed out from underneath us
                AnimateUVManager.Instance.UnclaimIndiciesOnMaterial(_material, _materialIndicies);
                _isInitialized = false;

                // Passes false because the renderer already holds the mesh copy installed by the
                // first successful call.
                InitializeUV2(false);
            }
        }
    }
    
    public void  SetKeyFrame ( AnimationEvent e  )
    {
        ValidateMaterial();

        if(_isInitialized && AnimateUVManager.Instance != null && _materialIndicies != null)
        {
            // The low byte is the part and the higher bits the keyframe: intParameter 770 (0x302)
            // means part 2, frame 3.
            uint partIdx = (uint)e.intParameter & 0x000000FF;

            if (partIdx < _materialIndicies.Length)
            {
                int materialIndex = _materialIndicies[partIdx];

                uint frameIdx = ((uint)e.intParameter >> 8);

                AnimatedPart part = animationParts[partIdx];
                if (frameIdx < part.keyframes.Length)
                {
                    AnimateUVManager.Instance.SetOffset(_material, materialIndex, part.keyframes[frameIdx], rendererToAnimate);
                }
            }
        }  
    }            
}
