using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerationEngine
{
    /// <summary>
    /// A road between two sockets: the sockets it runs over, found with SocketUtils.CreatePath,
    /// flagged as road of its type, with the sockets beside it flagged as roadside.
    /// </summary>
    public class Path
    {
        public int Lanes;
        public Socket.TypeFlags Type;
        public List<Socket> SocketPath = new List<Socket>();

        public Path(Socket _start, Socket _end, int _lanes, Socket.TypeFlags _type) : this(_start.Index, _end.Index, _lanes, _type)
        {
        }

        public Path(Vector2i _startIndex, Vector2i _endIndex, int _lanes, Socket.TypeFlags _type)
        {
            Lanes = _lanes;
            Type = _type;

            // CreatePath lists the cells from the end back to the start.
            List<Vector2i> cells = SocketUtils.CreatePath(GenerationRules.Instance.Sockets, _startIndex, _endIndex, _type);
            for (int i = cells.Count - 1; i >= 0; i--)
            {
                SocketPath.Add(GenerationRules.Instance.Sockets[cells[i].x, cells[i].y]);
            }

            for (int i = 0; i < SocketPath.Count; i++)
            {
                Socket socket = SocketPath[i];
                // Cells over water were made bridges by CreatePath and stay off the road network.
                if (socket.HasFlag(Socket.TypeFlags.Bridge))
                {
                    continue;
                }
                socket.AddFlag(Socket.TypeFlags.Road | _type);
                socket.ParentSocket = null;
            }

            // Every cell beside the road becomes roadside, pointing back at its road cell.
            for (int i = 0; i < SocketPath.Count; i++)
            {
                Socket socket = SocketPath[i];
                if (socket.HasFlag(Socket.TypeFlags.Bridge))
                {
                    continue;
                }
                for (int k = 0; k < Socket.NeighborsEightWay.Count; k++)
                {
                    Socket neighbor;
                    if (!GenerationRules.Instance.TryGetSocketByGridPos(socket.Index.x + Socket.NeighborsEightWay[k].x, socket.Index.y + Socket.NeighborsEightWay[k].y, out neighbor))
                    {
                        continue;
                    }
                    if (neighbor.HasFlag(Socket.TypeFlags.Road) || neighbor.HasFlag(Socket.TypeFlags.Roadside) || neighbor.HasFlag(Socket.TypeFlags.Water))
                    {
                        continue;
                    }
                    neighbor.AddFlag(Socket.TypeFlags.Roadside);
                    neighbor.ParentSocket = socket;
                }
            }
        }

        /// <summary>
        /// Paints the road into GenerationRules.Instance.SplatMap3Data along the socket centres, one
        /// world unit per lane on each side of the centre line: 1 for asphalt, 2 for gravel.
        /// </summary>
        public void DrawPathToRoadMap()
        {
            byte[,] map = GenerationRules.Instance.SplatMap3Data;
            byte value = (Type == Socket.TypeFlags.Country || Type == Socket.TypeFlags.GravelDriveway) ? (byte)2 : (byte)1;
            float halfWidth = Mathf.Max(1, Lanes);
            for (int i = 0; i + 1 < SocketPath.Count; i++)
            {
                drawSegment(map, SocketPath[i].WorldCenterPosition, SocketPath[i + 1].WorldCenterPosition, halfWidth, value);
            }
            if (SocketPath.Count == 1)
            {
                drawSegment(map, SocketPath[0].WorldCenterPosition, SocketPath[0].WorldCenterPosition, halfWidth, value);
            }
        }

        private static void drawSegment(byte[,] _map, Vector2 _a, Vector2 _b, float _halfWidth, byte _value)
        {
            int minX = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(_a.x, _b.x) - _halfWidth));
            int maxX = Mathf.Min(_map.GetLength(0) - 1, Mathf.CeilToInt(Mathf.Max(_a.x, _b.x) + _halfWidth));
            int minY = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(_a.y, _b.y) - _halfWidth));
            int maxY = Mathf.Min(_map.GetLength(1) - 1, Mathf.CeilToInt(Mathf.Max(_a.y, _b.y) + _halfWidth));
            Vector2 ab = _b - _a;
            float lengthSqr = ab.sqrMagnitude;
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    Vector2 p = new Vector2(x, y);
                    float t = lengthSqr > 0f ? Mathf.Clamp01(Vector2.Dot(p - _a, ab) / lengthSqr) : 0f;
                    if ((p - (_a + ab * t)).sqrMagnitude <= _halfWidth * _halfWidth)
                    {
                        // Asphalt wins over gravel where roads cross.
                        if (_map[x, y] == 0 || _value < _map[x, y])
                        {
                            _map[x, y] = _value;
                        }
                    }
                }
            }
        }
    }
}
