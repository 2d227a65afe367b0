/*
 * Holds a triangle mesh for a path strip, with one bounding Rect per triangle, and reads and
 * writes it as a flat binary record. The format is a count followed by the items for vertices,
 * then triangle indices, then bounds stored as xMin, yMin, width and height, so Write and Read
 * must keep the same order. XUtils.GetHeightAtPointInPoly uses the bounds to choose candidate
 * triangles before an exact barycentric test.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace WorldGenerationEngine.Utils
{
    public class PathStrip
    {
        public List<Vector3> verts;
        public List<int> tris;
        
        /// <summary>
        /// Bounds index i belongs to the triangle whose indices start at tris[i * 3], so this list
        /// must stay in step with tris.
        /// </summary>
        public List<Rect> bounds;

        public PathStrip()
        {
            verts = new List<Vector3>();
            tris = new List<int>();
            bounds = new List<Rect>();
        }

        public void Write(BinaryWriter _bw)
        {
            // A null list is written as count 0, so it reads back as an empty list rather than
            // null.
            int numVerts = verts == null ? 0 : verts.Count;
            _bw.Write(numVerts);
            for (int i = 0; i < numVerts; i++)
            {
                NetworkUtils.Write(_bw, verts[i]);
            }
            int numTris = tris == null ? 0 : tris.Count;
            _bw.Write(numTris);
            for (int i = 0; i < numTris; i++)
            {
                _bw.Write(tris[i]);
            }

            int numBounds = bounds == null ? 0 : bounds.Count;
            _bw.Write(numBounds);
            for (int i = 0; i < numBounds; i++)
            {
                // The Rect is stored as position plus size, which matches the argument order of
                // the Rect constructor used in Read.
                _bw.Write(bounds[i].xMin);
                _bw.Write(bounds[i].yMin);
                _bw.Write(bounds[i].width);
                _bw.Write(bounds[i].height);
            }
        }
        
        public void Read(BinaryReader _br)
        {
            // Read replaces all three lists instead of appending, so earlier contents are
            // discarded.
            verts = new List<Vector3>();
            tris = new List<int>();
            bounds = new List<Rect>();
            int numVerts = _br.ReadInt32();
            for (int i = 0; i < numVerts; i++)
            {
                verts.Add(NetworkUtils.ReadVector3(_br));
            }
            int numTris = _br.ReadInt32();
            for (int i = 0; i < numTris; i++)
            {
                tris.Add(_br.ReadInt32());
            }

            int numBounds = _br.ReadInt32();
            for (int i = 0; i < numBounds; i++)
            {
                bounds.Add(new Rect(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle()));
            }
        }
    }
}
