/*
 * Represents one square cell of the world-generation grid, holding its grid index, world-space
 * area, averaged height, biome and a bitmask of type flags. The constructor derives the area from
 * the grid index and can start a background thread that averages the height map over the cell and
 * samples the biome. The thread's exit callback updates counters shared through GenerationManager
 * under SocketInfoLock and reports overall progress. The flatten methods look up neighbouring
 * sockets through GenerationRules and copy this socket's height onto them, in some cases also
 * updating their Water flag against the terrain water level. Static helpers turn the vector
 * between two grid points into an eight-way direction whose numeric value indexes
 * NeighborsEightWay.
 */
using System.Collections.Generic;
using UnityEngine;
using WorldGenerationEngine.Utils;

namespace WorldGenerationEngine
{
    public class Socket
    {
        /// <summary>
        /// The numeric values run clockwise from North and are used directly as indices into
        /// NeighborsEightWay, so the order of these members must match that list; COUNT equals 8.
        /// </summary>
        public enum DirEightWay : sbyte
        {
            None = -1,
            North = 0, // forward
            Northeast, // right forward
            East, // right
            Southeast, // right back
            South, // back
            Southwest, // left back
            West, // left
            Northwest, // left forward

            COUNT
        }

        /// <summary>
        /// Values index NeighborsFourWay in the same clockwise order; COUNT equals 4.
        /// </summary>
        public enum DirFourWay : sbyte
        {
            None = -1,
            North = 0, // forward
            East, // right
            South, // back
            West, // left

            COUNT
        }

        /// <summary>
        /// Each member is a single bit, so flags combine with bitwise OR. StatePark occupies the
        /// sign bit (int.MinValue), and All is -1, which sets all 32 bits.
        /// </summary>
        [System.Flags]
        public enum TypeFlags : int
        {
            Empty = 0,
            Road = 0x00000001,
            Street = 0x00000002,
            Highway = 0x00000004,
            Country = 0x00000008,
            UseSocketHeight = 0x00000010,
            PavedRoad = 0x00000020,
            Bridge = 0x00000040,
            BridgeRamp = 0x00000080,
            Lot = 0x00000100,
            Roadside = 0x00000200,
            Residential = 0x00000400,
            Industrial = 0x00000800,
            Commercial = 0x00001000,
            Downtown = 0x00002000,
            Old = 0x00004000,
            North = 0x00008000,
            East = 0x00010000,
            South = 0x00020000,
            West = 0x00040000,
            Water = 0x00080000,
            RadiationLight = 0x100000,
            RadiationMedium = 0x200000,
            RadiationHeavy = 0x400000,
            GravelDriveway = 0x800000,
            Hub = 0x1000000,
            New = 0x2000000,
            AsphaultDriveway = 0x4000000,
            City = 0x8000000,
            Intersection = 0x10000000,
            Crossroads = 0x20000000,
            Farmland = 0x40000000,
            StatePark = int.MinValue,
            All = -1,
        }

        /// <summary>
        /// Grid offsets in DirEightWay order, with positive y as North; for example, index 3
        /// (Southeast) is (1, -1).
        /// </summary>
        public static List<Vector2i> NeighborsEightWay = new List<Vector2i>
        {
            new Vector2i(0, 1), // North
            new Vector2i(1, 1), // Northeast
            new Vector2i(1, 0), // East
            new Vector2i(1, -1), // Southeast
            new Vector2i(0, -1), // South
            new Vector2i(-1, -1), // Southwest
            new Vector2i(-1, 0), // West
            new Vector2i(-1, 1) // Northwest
        };

        public static List<Vector2i> NeighborsFourWay = new List<Vector2i>
        {
            new Vector2i(0, 1), // North
            new Vector2i(1, 0), // East
            new Vector2i(0, -1), // South
            new Vector2i(-1, 0) // West
        };

        /// <summary>
        /// Edge length of a socket in world units; it sets both the Area size and the 8 x 8 = 64
        /// height samples averaged per socket.
        /// </summary>
        public const int Size = 8;

        /// <summary>
        /// Index keeps the grid position as given, while IndexX and IndexY hold the same
        /// coordinates cast to ushort; the flatten methods use the ushort copies.
        /// </summary>
        public readonly Vector2i Index;
        public readonly ushort IndexX;
        public readonly ushort IndexY;
        /// <summary>
        /// World-space rectangle covered by the socket; grid index (3, 2) gives min (24, 16), size
        /// 8 x 8 and center (28, 20).
        /// </summary>
        public readonly RectInt Area;

        public Vector2 WorldPosition
        {
            get { return Area.min; }
        }

        public Vector2 WorldCenterPosition
        {
            get { return Area.center; }
        }

        public Vector3 Normal;
        public byte Smoothness;
        public byte PopulationDensity;

        public byte WaterLevel;

        public Socket.TypeFlags Flags
        {
            get;
            set;
        }

        public Vector2i DownhillFlowVector;
        public float Height {
            get;
            set;
        }

        /// <summary>
        /// Both start at 255; generateDetailTerrain overwrites Biome from the biome map.
        /// </summary>
        public byte Biome = 255;
        public byte BiomeNextGeneration = 255;

        public string BiomeName
        {
            get;
            set;
        }

        private int terrainLOD = 4;

        public Socket ParentSocket
        {
            get;
            set;
        }

        /// <summary>
        /// With _generateDetailTerrain false, no thread is started, so Height stays 0 and Biome
        /// stays 255 unless set elsewhere.
        /// </summary>
        public Socket(int _indexX, int _indexY, bool _generateDetailTerrain = true)
        {
            this.Index = new Vector2i(_indexX, _indexY);
            this.IndexX = (ushort)_indexX;
            this.IndexY = (ushort)_indexY;

            // Grid coordinates are scaled by Size so that neighbouring sockets tile the world
            // without overlap.
            this.Area = new RectInt(_indexX * Size, _indexY * Size, Size, Size);
            if (_generateDetailTerrain)
            {
                // Height and Biome are only valid after this thread ends; onFinish runs as its
                // exit callback and updates the shared progress counters.
                ThreadManager.StartThread(string.Format("silent_socketDataThread{0}:{1}", _indexX, _indexY), new ThreadManager.ThreadFunctionDelegate(this.generateDetailTerrain), System.Threading.ThreadPriority.AboveNormal, null, new ThreadManager.ExitCallbackThread(this.onFinish), false);
            }
        }

        /// <summary>
        /// Runs on the socket's own thread and averages the height map over the cell.
        /// RunningSocketThreads is incremented under the shared lock because many socket threads
        /// run at once.
        /// </summary>
        private void generateDetailTerrain(ThreadManager.ThreadInfo _threadInfo)
        {
            lock (GenerationManager.SocketInfoLock)
            {
                GenerationManager.RunningSocketThreads++;
            }

            float heightInfo = 0;
            for (int x = 0; x < Socket.Size; x++)
            {
                for (int y = 0; y < Socket.Size; y++)
                {
                    // Reads world coordinates straight from HeightData, so the height map must
                    // cover this socket's whole Area.
                    heightInfo += GenerationRules.Instance.HeightData[this.Area.min.x + x, this.Area.min.y + y];
                }
            }
            // Divides the sum of the 64 samples by 64; for example, a sum of 3200 gives a Height
            // of 50.
            heightInfo /= Socket.Size * Socket.Size;
            this.Height = heightInfo;
            // The biome is sampled only at the cell's minimum corner, not averaged.
            this.Biome = GenerationRules.Instance.BiomeData[this.Area.min.x, this.Area.min.y];
        }

        /// <summary>
        /// Static and shared by all sockets; it holds the last reported percentage so that the
        /// verbose server message is sent only when the value changes.
        /// </summary>
        public static int LastFullPercent = 0;
        private void onFinish(ThreadManager.ThreadInfo _ti, System.Exception _e)
        {
            lock (GenerationManager.SocketInfoLock)
            {
                GenerationManager.RunningSocketThreads--;
                GenerationManager.SocketsLeftToProcess--;
                // Progress is the fraction of sockets already processed; with TotalSocketCount 400
                // and 100 left after the decrement, (1 - 100/400) * 100 = 75.
                int percent = Mathf.FloorToInt((1f - (float)GenerationManager.SocketsLeftToProcess / GenerationRules.Instance.TotalSocketCount) * 100);
                // The second argument is true only on a dedicated server with DediVerbose enabled
                // and when the percentage differs from the previous report.
                GenerationManager.Instance.SetMessage(string.Format(Localization.Get("xuiWorldGenerationSocketHeightData"), percent), GenerationRules.Instance.DediVerbose && GameManager.IsDedicatedServer && percent != LastFullPercent);
                LastFullPercent = percent;
            }
        }

        /// <summary>
        /// Copies this socket's height to the neighbours at (x, y+1), (x+1, y) and (x+1, y+1),
        /// skipping any that carry Road, Lot, Roadside or Street. Each updated neighbour gets
        /// UseSocketHeight, and its Water flag is set or cleared against the current water level.
        /// Neighbours missing from the grid are ignored.
        /// </summary>
        public void Flatten()
        {
            Socket endSocket;
            if(GenerationRules.Instance.TryGetSocketByGridPos(IndexX, IndexY+1, out endSocket))
            {
                if (!endSocket.HasFlag(TypeFlags.Road) && !endSocket.HasFlag(TypeFlags.Lot) && !endSocket.HasFlag(TypeFlags.Roadside) && !endSocket.HasFlag(TypeFlags.Street))
                {
                    endSocket.Height = this.Height;
                    endSocket.AddFlag(TypeFlags.UseSocketHeight);

                    // A height exactly equal to the water level counts as water.
                    if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                    {
                        endSocket.AddFlag(TypeFlags.Water);
                    }
                    else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                    {
                        endSocket.RemoveFlag(TypeFlags.Water);
                    }
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX + 1, IndexY, out endSocket))
            {
                if (!endSocket.HasFlag(TypeFlags.Road) && !endSocket.HasFlag(TypeFlags.Lot) && !endSocket.HasFlag(TypeFlags.Roadside) && !endSocket.HasFlag(TypeFlags.Street))
                {
                    endSocket.Height = this.Height;
                    endSocket.AddFlag(TypeFlags.UseSocketHeight);
                    if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                    {
                        endSocket.AddFlag(TypeFlags.Water);
                    }
                    else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                    {
                        endSocket.RemoveFlag(TypeFlags.Water);
                    }
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX + 1, IndexY + 1, out endSocket))
            {
                if (!endSocket.HasFlag(TypeFlags.Road) && !endSocket.HasFlag(TypeFlags.Lot) && !endSocket.HasFlag(TypeFlags.Roadside) && !endSocket.HasFlag(TypeFlags.Street))
                {
                    endSocket.Height = this.Height;
                    endSocket.AddFlag(TypeFlags.UseSocketHeight);
                    if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                    {
                        endSocket.AddFlag(TypeFlags.Water);
                    }
                    else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                    {
                        endSocket.RemoveFlag(TypeFlags.Water);
                    }
                }
            }
        }

        /// <summary>
        /// Copies this socket's height to all eight surrounding sockets, whatever their flags, and
        /// updates UseSocketHeight and Water on each in the same way as Flatten.
        /// </summary>
        public void ForcedFlatten()
        {
            Socket endSocket;
            if(GenerationRules.Instance.TryGetSocketByGridPos(IndexX, IndexY + 1, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX , IndexY-1, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX + 1, IndexY, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX - 1, IndexY, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX + 1, IndexY + 1, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX-1, IndexY + 1, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX + 1, IndexY - 1, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
            if (GenerationRules.Instance.TryGetSocketByGridPos(IndexX - 1, IndexY - 1, out endSocket))
            {
                endSocket.Height = this.Height;
                endSocket.AddFlag(TypeFlags.UseSocketHeight);
                if (endSocket.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.AddFlag(TypeFlags.Water);
                }
                else if (endSocket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                {
                    endSocket.RemoveFlag(TypeFlags.Water);
                }
            }
        }

        /// <summary>
        /// Visits the (2*radius+1)^2 - 1 sockets in the square around this one (24 for radius 2)
        /// and copies this socket's height to each one that exists and is not a road. Roadside
        /// sockets that have a ParentSocket are left alone. With withinHeight at -1, every
        /// remaining socket is set; otherwise only those whose height is within withinHeight of
        /// this one are set. Unlike the other flatten methods, this one changes neither
        /// UseSocketHeight nor Water.
        /// </summary>
        public void ForcedFlattenNonRoads(int radius = 1, int withinHeight = -1)
        {
            {
                Socket endSocket;
                for (int x = IndexX - radius; x <= IndexX + radius; x++)
                {
                    for (int y = IndexY - radius; y <= IndexY + radius; y++)
                    {
                        if (IndexX == x && IndexY == y)
                        {
                            continue;
                        }

                        if (GenerationRules.Instance.TryGetSocketByGridPos(x, y, out endSocket))
                        {
                            // Road sockets are never changed here, whatever their height.
                            if (!endSocket.HasFlag(TypeFlags.Road))
                            {
                                if (endSocket.HasFlag(TypeFlags.Roadside) && endSocket.ParentSocket != null)
                                {
                                    continue;
                                }
                                
                                if (withinHeight == -1)
                                {
                                    endSocket.Height = this.Height;
                                }
                                else
                                {
                                    // For example, with withinHeight 2 and this Height 50, a
                                    // neighbour at 51.5 is set to 50, while one at 53 keeps its
                                    // height.
                                    if (Mathf.Abs(endSocket.Height - this.Height) <= withinHeight)
                                    {
                                        endSocket.Height = this.Height;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false with a null socket for None or when the offset position has no socket in
        /// the grid; otherwise it adds the NeighborsEightWay offset to Index and looks up that
        /// position.
        /// </summary>
        public bool GetNeighborSocket(DirEightWay _direction, out Socket _socket)
        {
            if (_direction != DirEightWay.None)
            {
                if (GenerationRules.Instance.TryGetSocketByGridPos(Index.x + Socket.NeighborsEightWay[(sbyte)_direction].x,
                          Index.y + Socket.NeighborsEightWay[(sbyte)_direction].y, out _socket))
                {
                    return true;
                }
            }
            _socket = null;
            return false;
        }

        /// <summary>
        /// Clamps each component of B - A to the range -1..1, giving a unit grid step; for example,
        /// A (0, 0) and B (5, -3) give (1, -1). Equal points give (0, 0).
        /// </summary>
        private static Vector2i getNormal(Vector2i pointA, Vector2i pointB)
        {
            Vector2i diff = pointB - pointA;
            if (diff.x > 0)
            {
                diff.x = Mathf.Min(diff.x, 1);
            }
            else if (diff.x < 0)
            {
                diff.x = Mathf.Max(diff.x, -1);
            }

            if (diff.y > 0)
            {
                diff.y = Mathf.Min(diff.y, 1);
            }
            else if (diff.y < 0)
            {
                diff.y = Mathf.Max(diff.y, -1);
            }

            return diff;
        }

        /// <summary>
        /// Linear search over NeighborsEightWay; any vector not in that list, such as (0, 0),
        /// returns None.
        /// </summary>
        private static DirEightWay GetDirByNormal(Vector2i _normal)
        {
            for (int i = 0; i < NeighborsEightWay.Count; i++)
            {
                if (NeighborsEightWay[i] == _normal)
                {
                    return (DirEightWay)i;
                }
            }
            return DirEightWay.None;
        }

        /// <summary>
        /// These overloads build a step vector from pointA toward pointB with getNormal, then turn
        /// it with XUtils before mapping it to a direction. If the points are equal, the result is
        /// None.
        /// </summary>
        public static DirEightWay GetDirRightAsEightWay(Vector2i pointA, Vector2i pointB)
        {
            return GetDirByNormal(XUtils.GetNormalRight(getNormal(pointA, pointB)));
        }

        public static DirEightWay GetDirLeftAsEightWay(Vector2i pointA, Vector2i pointB)
        {
            return GetDirByNormal(XUtils.GetNormalLeft(getNormal(pointA, pointB)));
        }

        public static DirEightWay GetDirForwardAsEightWay(Vector2i pointA, Vector2i pointB)
        {
            return GetDirByNormal(getNormal(pointA, pointB));
        }

        public static DirEightWay GetDirBackwardAsEightWay(Vector2i pointA, Vector2i pointB)
        {
            // The backward direction is found by applying GetNormalRight twice to the forward
            // step.
            return GetDirByNormal(XUtils.GetNormalRight(XUtils.GetNormalRight(getNormal(pointA, pointB))));
        }

        /// <summary>
        /// These overloads take an existing step vector instead of two points; the vector must
        /// equal an entry in NeighborsEightWay, or the result is None.
        /// </summary>
        public static DirEightWay GetDirRightAsEightWay(Vector2i normal)
        {
            return GetDirByNormal(XUtils.GetNormalRight(normal));
        }

        public static DirEightWay GetDirLeftAsEightWay(Vector2i normal)
        {
            return GetDirByNormal(XUtils.GetNormalLeft(normal));
        }

        public static DirEightWay GetDirForwardAsEightWay(Vector2i normal)
        {
            return GetDirByNormal(normal);
        }

        public static DirEightWay GetDirBackwardAsEightWay(Vector2i normal)
        {
            // Here the backward direction is found by negating the vector, not by turning it right
            // twice.
            return GetDirByNormal(normal * -1);
        }

        /// <summary>
        /// True only if every bit of _flag is set, so a combined mask needs all of its bits; Empty
        /// always returns true.
        /// </summary>
        public bool HasFlag(TypeFlags _flag)
        {
            return (this.Flags & _flag) == _flag;
        }

        public void AddFlag(TypeFlags _flag)
        {
            this.Flags |= _flag;
        }

        public void RemoveFlag(TypeFlags _flag)
        {
            // Clears only the bits in _flag and leaves all other flags as they were.
            this.Flags = (this.Flags & ~_flag);
        }

        /// <summary>
        /// Checks in fixed priority, so Water wins over Lot and Lot over Roadside; a socket with
        /// none of these three flags gets a transparent color.
        /// </summary>
        public Color GetDebugColor()
        {
            if (HasFlag(TypeFlags.Water))
            {
                return Color.blue;
            }
            if (HasFlag(TypeFlags.Lot))
            {
                return Color.yellow;
            }
            if (HasFlag(TypeFlags.Roadside))
            {
                return Color.grey;
            }
            return Color.clear;
        }
    }
}
