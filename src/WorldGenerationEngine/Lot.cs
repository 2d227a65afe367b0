/*
 * Records one prefab placement on the socket grid: the prefab instance it wraps, its size in
 * sockets, the sockets it occupies, and its spawn socket and world spawn center.
 */
using System.Collections.Generic;
using WorldGenerationEngine.Utils;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace WorldGenerationEngine
{
    public class Lot
    {
        /// <summary>
        /// The lot has no ID of its own; it reports the wrapped prefab instance's id.
        /// </summary>
        public int ID => PrefabInstance.id;
        public Vector2i SizeInSockets { get; set; }
        public List<Socket> UsedSockets { get; private set; }
        public PrefabInstance PrefabInstance { get; private set; }
        public Vector2i SpawnSocketIndex { get; set; }
        public Vector2 WorldSpawnCenter { get; set; }
        public WorldGenerationEngine.Input.PrefabInfo tmpInfo { get; set; }
        public Lot(PrefabInstance _prefabInstance) {
            this.PrefabInstance = _prefabInstance;
            // UsedSockets starts empty. Its setter is private, so callers can add sockets to the
            // list but cannot replace it.
            this.UsedSockets = new List<Socket>();
        }
    }
}
