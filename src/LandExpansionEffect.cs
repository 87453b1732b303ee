/*
 * Builds a flat grid mesh over the world's expansion area, in tiles of cellsPerTile cells, and
 * sets vertex alpha per tile. Setup computes the bounds; CreateMesh lays out four vertices per
 * tile plus one shared vertex at each interior tile corner; NormalizeUvs maps positions to
 * isometric UVs; Initialize fills a pending color array. PaintVerts edits that array by tile key,
 * and DoUpdate pushes it to the mesh and clears it, so paints made between updates are batched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LandExpansionEffect : MonoBehaviour
{
    /// <summary>
    /// Fraction of a tile that each inner tile's quad covers; 0.8 leaves a 0.2-tile strip between
    /// neighbours, which the connecting triangles fill.
    /// </summary>
    public float Tightness = 0.8f;
    /// <summary>
    /// Half-extent used on the outer sides of the border tiles instead; 0.5 reaches exactly the
    /// tile boundary.
    /// </summary>
    public float EdgeWidth = 0.5f;
    /// <summary>
    /// When set, the next DoUpdate clears it and rebuilds the mesh, UVs and colors.
    /// </summary>
    public bool r;
    
    /// <summary>
    /// Index of the first shared corner vertex; quad vertices occupy every index before it.
    /// </summary>
    private int _cornerOffset;    
    private int _xMin;
    private int _yMin;
    private int _xMax;
    private int _yMax;
    private Mesh _mesh;
    /// <summary>
    /// Pending colors: non-null means unsent edits or a fresh Initialize. DoUpdate assigns them to
    /// the mesh and resets this to null.
    /// </summary>
    private Color32[] _colors;
    protected byte _clearColor = byte.MaxValue;
    /// <summary>
    /// Maps a tile key "x,y" to its four quad vertices and the corner vertices it shares.
    /// </summary>
    protected SODictionary<List<int>> _vertBuckets = new SODictionary<List<int>>();
    /// <summary>
    /// Entry i lists the four quad vertices around corner vertex _cornerOffset + i, whose alphas
    /// are averaged.
    /// </summary>
    protected List<int[]> _cornerRefs = new List<int[]>(0);
    
    protected int _cellsPerTile
    {
        get { return (int) SVProtoDatabase.GetSetting("tilesPerExpansion"); }
    }

    protected float _tileSize
    {
        get { return (float) SVProtoDatabase.GetSetting("tileSize"); }
    }

    private void CreateMesh()
    {
        _vertBuckets = new SODictionary<List<int>>();
        _cornerRefs = new List<int[]>(0);

        float hOff = Tightness * 0.5f;
        float vOff = Tightness * 0.5f;
        // Rounds the cell bounds out to whole tiles and adds a one-tile margin. Example with 4
        // cells per tile, _xMin -5 and _xMax 10: -5/4 is -1 in C#, so hMin = -1-1-1 = -3, hMax =
        // 2+1+1 = 4 and numH = 7.
        int hMin = _xMin / _cellsPerTile - (_xMin % _cellsPerTile == 0 ? 0 : 1) - 1;
        int hMax = _xMax / _cellsPerTile + (_xMax % _cellsPerTile == 0 ? 0 : 1) + 1;
        int vMin = _yMin / _cellsPerTile - (_yMin % _cellsPerTile == 0 ? 0 : 1) - 1;
        int vMax = _yMax / _cellsPerTile + (_yMax % _cellsPerTile == 0 ? 0 : 1) + 1;
        int numH = hMax - hMin;
        int numV = vMax - vMin;

        int offset = 0;
        int cornersStart = numH * numV * 4;
        _cornerOffset = cornersStart;
        // Per column x come 2*numV left-edge vertices, then 2*numV right-edge ones, forming 2*numH
        // vertex columns of 2*numV rows; the corner vertices follow.
        Vector3[] verts = new Vector3[numH * numV * 4 + (numH - 1) * (numV - 1)];
        for (int x = hMin; x < hMax; x++)
        {
            float hMinOffset = x == hMin ? EdgeWidth : hOff;
            float hMaxOffset = x == hMax - 1 ? EdgeWidth : hOff;
            for (int y = vMin; y < vMax; y++)
            {
                float vMinOffset = y == vMin ? EdgeWidth : vOff;
                float vMaxOffset = y == vMax - 1 ? EdgeWidth : vOff;
                string id = x + "," + y;
                var bucket = GetVertBucket(id);
                bucket.Add(offset);
                bucket.Add(offset + 1);
                verts[offset++] = new Vector3((x + 0.5f - hMinOffset) * _tileSize * _cellsPerTile, 
                        0, (y + 0.5f - vMinOffset) * _tileSize * _cellsPerTile);
                verts[offset++] = new Vector3((x + 0.5f - hMinOffset) * _tileSize * _cellsPerTile, 
                        0, (y + 0.5f + vMaxOffset) * _tileSize * _cellsPerTile);

            }
            
            for (int y = vMin; y < vMax; y++)
            {
                float vMinOffset = y == vMin ? EdgeWidth : vOff;
                float vMaxOffset = y == vMax - 1 ? EdgeWidth : vOff;
                string id = x + "," + y;
                var bucket = GetVertBucket(id);
                bucket.Add(offset);
                bucket.Add(offset + 1);
                verts[offset++] = new Vector3((x + 0.5f + hMaxOffset) * _tileSize * _cellsPerTile, 
                        0, (y + 0.5f - vMinOffset) * _tileSize * _cellsPerTile);
                verts[offset++] = new Vector3((x + 0.5f + hMaxOffset) * _tileSize * _cellsPerTile,
                        0, (y + 0.5f + vMaxOffset) * _tileSize * _cellsPerTile);
            }
        }
        
        for (int x = hMin; x < hMax - 1; x++)
        {
            for (int y = vMin; y < vMax - 1; y++)
            {
                int x2 = x + 1;
                int y2 = y + 1;
                // Each interior corner vertex at (x+1, y+1) belongs to the four tiles meeting
                // there, so painting any of them updates it.
                _vertBuckets[x + "," + y].Add(cornersStart);
                _vertBuckets[x2 + "," + y].Add(cornersStart);
                _vertBuckets[x + "," + y2].Add(cornersStart);
                _vertBuckets[x2 + "," + y2].Add(cornersStart);
                verts[cornersStart++] = new Vector3((x + 1) * _tileSize * _cellsPerTile, 
                        0, (y + 1) * _tileSize * _cellsPerTile);
            }
        }

        offset = 0;
        cornersStart = numH * numV * 4;
        
        int[] tris = new int[(2 * numH - 1) * (2 * numV - 1) * 6 + (numH - 1) * (numV - 1) * 12];
        for (int x = 0; x < 2 * numH - 1; x++)
        {
            // y is an absolute vertex index; y, y+1, y+2*numV and y+2*numV+1 form the cell
            // reaching to the next column.
            for (int y = x * (2 * numV); y < (x + 1) * (2 * numV) - 1; y++)
            {
                // Since 2*numV is even, y%2 is the row parity. Odd columns and rows are the gaps
                // between tiles, so an odd/odd cell, where four tiles meet, is fanned around a
                // corner vertex. Fans come in the order the corners were created, keeping
                // _cornerRefs aligned.
                if (y % 2 == 1 && x % 2 == 1)
                {
                    _cornerRefs.Add(new[] { y, y + 1, y + numV * 2 + 1, y + numV * 2 });
                    tris[offset++] = y;
                    tris[offset++] = y + 1;
                    tris[offset++] = cornersStart;

                    tris[offset++] = y + 1;
                    tris[offset++] = y + numV * 2 + 1;
                    tris[offset++] = cornersStart;

                    tris[offset++] = y + numV * 2 + 1;
                    tris[offset++] = y + numV * 2;
                    tris[offset++] = cornersStart;

                    tris[offset++] = y + numV * 2;
                    tris[offset++] = y;
                    tris[offset++] = cornersStart;
                    cornersStart++;
                }
                else
                {
                    tris[offset++] = y;
                    tris[offset++] = y + 1;
                    tris[offset++] = y + numV * 2;

                    tris[offset++] = y + numV * 2;
                    tris[offset++] = y + 1;
                    tris[offset++] = y + numV * 2 + 1;
                }
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = "Scripted_Plane_New_Mesh";
        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mesh;
        _mesh = mesh;
    }
    
    private List<int> GetVertBucket(string id)
    {
        List<int> ret;
        if (!_vertBuckets.TryGetValue(id, out ret))
        {
            ret = new List<int>(0);
            _vertBuckets[id] = ret;
        }
        return ret;
    }

    private void NormalizeUvs()
    {
        // Orient mesh for isometric-view camera.
        Vector3[] verts = _mesh.vertices;
        Vector2[] uv = new Vector2[verts.Length];
        for (int i = 0; i < verts.Length; i++)
        {
            // Rotates world XZ into the isometric frame: (2, 0, 1) maps to (1, 1.5).
            float x = verts[i].x - verts[i].z;
            float z = (verts[i].x + verts[i].z) / 2f;
            uv[i] = new Vector2(x, z);
        }

        _mesh.uv = uv;
    }

    protected void PaintVerts(string key, byte color)
    {
        // Tile keys outside the built grid are ignored.
        if (!_vertBuckets.ContainsKey(key))
        {
            return;
        }

        // After DoUpdate has cleared the array, reload it from the mesh so earlier paints are
        // kept.
        if (_colors == null)
        {
            _colors = _mesh.colors32;
        }

        List<int> cornerRefBuffer = new List<int>(0);
        foreach (int ind in GetVertBucket(key))
        {
            int cornerInd = ind - _cornerOffset;
            // Corner vertices are deferred so that their average uses the alphas just set.
            if (ind >= _cornerOffset && cornerInd < _cornerRefs.Count)
            {
                cornerRefBuffer.Add(ind);
                continue;
            }
            
            Color32 col = _colors[ind];
            col.a = color;
            _colors[ind] = col;
        }
        
        foreach (int ind in cornerRefBuffer)
        {
            int val = 0;
            int samples = 0;
            foreach (int ref_ind in _cornerRefs[ind - _cornerOffset])
            {
                val += _colors[ref_ind].a;
                samples++;
            }

            Color32 col = _colors[ind];
            // Integer average: alphas 255, 255, 0 and 0 give 127.
            col.a = (byte) (val / samples);
            _colors[ind] = col;
        }
    }

    protected virtual void Initialize()
    {
        // Every vertex starts white with _clearColor alpha; the mesh gets these colors on the next
        // DoUpdate.
        _colors = new Color32[_mesh.vertices.Length];
        for (int i = 0; i < _colors.Length; i++)
        {
            Color32 c = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, _clearColor);
            _colors[i] = c;
        }
    }

    protected void Setup()
    {
        // The bounds, in cells, are the union of both managers' world edges.
        _xMin = Mathf.Min(SVObstructionManager.WORLD_MIN_EDGE_X, LandExpansionManager.WORLD_MIN_EDGE_X);
        _yMin = Mathf.Min(SVObstructionManager.WORLD_MIN_EDGE_Y, LandExpansionManager.WORLD_MIN_EDGE_Y);
        _xMax = Mathf.Max(SVObstructionManager.WORLD_MAX_EDGE_X, LandExpansionManager.WORLD_MAX_EDGE_X);
        _yMax = Mathf.Max(SVObstructionManager.WORLD_MAX_EDGE_Y, LandExpansionManager.WORLD_MAX_EDGE_Y);
        CreateMesh();
        _mesh = GetComponent<MeshFilter>().mesh;
        // Both calls need _mesh, so they must follow CreateMesh.
        NormalizeUvs();
        Initialize();
        MeshRenderer rend = gameObject.GetComponent<MeshRenderer>();
        rend.enabled = true;
    }

    protected void DoUpdate()
    {
        if (_colors != null)
        {
            _mesh.colors32 = _colors;
            _colors = null;
        }
        
        LandExpansionManager m = LandExpansionManager.Instance;
        if (m == null)
        {
            return;
        }   
        m.Enabled = true;

        if (r)
        {
            r = false;
            // The rebuild reuses the bounds from Setup, and Initialize discards earlier paints.
            CreateMesh();
            NormalizeUvs();
            Initialize();
        }
    }
}
