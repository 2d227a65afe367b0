using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;
using LibNoise;

using WorldGenerationEngine.Input;
using WorldGenerationEngine.Utils;

namespace WorldGenerationEngine
{
    /// <summary>
    /// Static survey state: every call shares checkedSockets and hubSockets, so surveys must run
    /// one at a time and each flood fill overwrites the previous result.
    /// </summary>
    internal static class SocketSurveyor
    {

        /// <summary>
        /// A flood must reach this many connected sockets before its start point counts as a city
        /// site.
        /// </summary>
        public const int MIN_HUB_SOCKET_COUNT = 10000;
        
        static List<Vector2i> checkedSockets;
        static List<Socket> hubSockets;

        #region PRIVATE MEMBERS
        const int LOT_HEIGHT_DIFFERENCE = 4;
        
        /// <summary>
        /// Four-way neighbours only, so diagonal contact does not join two flat areas.
        /// </summary>
        static Vector2i[] neighborDirections = new Vector2i[] { new Vector2i(0, 1), new Vector2i(1, 0), new Vector2i(0, -1), new Vector2i(-1, 0) };

        static int maxWidth = 64;
        static int maxHeight = 64;
        static int MaxCitySize = 1024;
        #endregion
        
        /// <summary>
        /// Retries reset to the first attempt after each success, so up to five consecutive misses
        /// are allowed between found cities. Returns true when at least one city was found.
        /// </summary>
        public static bool FindAndPlaceLargeCities()
        {
            if (GenerationRules.Instance == null)
                return false;
            
            int cityNeeded = 5;                         //How many cities we want to find
            int maxFails = 5;                           //How many tries per city spawn
            int count = 0;
            for (int i = 1; i <= maxFails; i++)
            {
                // Attempt and city count make the seed position, so every attempt builds its own
                // name and rng seed and samples its own 30 points.
                if (FindAndMarkCitySockets(new Vector2i(i, count)))
                {
                    count++;
                    i = 1;
                    if (count == cityNeeded)
                        break;
                }
            }

            return count > 0;
        }
        
        private static bool FindAndMarkCitySockets(Vector2i seedPosition)
        {
            // Name and rng share one seed, so the same seed position always yields the same town
            // name and sample points.
            var townName = GenerationRules.Instance.TownNameGenerator.GetName(GenerationRules.Instance.Seed + seedPosition.ToString().GetHashCode());
            var MaxTries = 30;
            var found = false;
            var area = new Rect(0, 0, 0, 0);
            var rng = new RandomNumberGenerator(GenerationRules.Instance.Seed + seedPosition.ToString().GetHashCode());

            var tries = new List<Vector2>();
            for (int i = 0; i < MaxTries; i++)
            {
                // X is kept 8 sockets away from both edges; Y only from the low edge, so a sample
                // can land on the last row.
                tries.Add(new Vector2(rng.NextInt(8, GenerationRules.Instance.Sockets.GetLength(0) - 8), rng.NextInt(8, GenerationRules.Instance.Sockets.GetLength(1))));
            }
            
            for (int i = 0; i < tries.Count; i++)
            {
                var socket = GenerationRules.Instance.Sockets[(int) tries[i].x, (int) tries[i].y];
                if (!found)
                {
                    // Once one sample qualifies, later samples are not flooded and the current
                    // sample's socket is used as the city position.
                    found = !socket.HasFlag(Socket.TypeFlags.Water) && floodFill(socket) >= MIN_HUB_SOCKET_COUNT;
                }
                
                if (found)
                {
                    seedPosition = new Vector2i(socket.IndexX, socket.IndexY);

                    //Finds bounding box for city
                    area = new Rect(socket.IndexX, socket.IndexY, 0, 0);
                    // Clearing the visited list here frees it; floodFill allocates a fresh one on
                    // its next call.
                    checkedSockets = null;
                    for (int j = 0; j < hubSockets.Count; j++)
                    {
                        hubSockets[j].AddFlag(Socket.TypeFlags.Hub);
                        hubSockets[j].AddFlag(Socket.TypeFlags.City);
                        
                        //Keep the bounds updated with all hubsockets
                        if (hubSockets[j].IndexX < area.xMin) area.xMin = hubSockets[j].IndexX;
                        // The rect starts at zero size on the first socket and grows to the
                        // min/max indices of every flooded socket.
                        if (hubSockets[j].IndexX > area.xMax) area.xMax = hubSockets[j].IndexX;
                        if (hubSockets[j].IndexY < area.yMin) area.yMin = hubSockets[j].IndexY;
                        if (hubSockets[j].IndexY > area.yMax) area.yMax = hubSockets[j].IndexY;
                    }
                    return true;

                }
            }
            return false;
            
        }
        
        /// <summary>
        /// Returns how many sockets were reached from startNode; the sockets themselves stay in
        /// hubSockets for the caller.
        /// </summary>
        private static int floodFill(Socket startNode)
        {
            if (hubSockets == null)
                hubSockets = new List<Socket>();
            else
                hubSockets.Clear();

            if (checkedSockets == null)
                checkedSockets = new List<Vector2i>();
            else
                checkedSockets.Clear();
            checkedSockets.Add(startNode.Index);

            floodRecursively(startNode);

            return hubSockets.Count;
        }
        
        /// <summary>
        /// Depth-first over a stack of accepted sockets still to expand, so a large flat area needs
        /// no deep recursion.
        /// </summary>
        private static void floodRecursively(Socket currentSocket)
        {
            Socket nextSocket = null;
            Stack<Socket> socketsToExpand = new Stack<Socket>();
            socketsToExpand.Push(currentSocket);
            while (socketsToExpand.Count > 0)
            {
                currentSocket = socketsToExpand.Pop();
                hubSockets.Add(currentSocket);

                // start to check neighbours of our current socket
                for (int i = 0; i < neighborDirections.Length; i++)
                {
                    //if this isn't out of bounds check that socket
                    if (!(currentSocket.IndexX + neighborDirections[i].x < 0 || currentSocket.IndexY + neighborDirections[i].y < 0 || currentSocket.IndexX + neighborDirections[i].x >= GenerationRules.Instance.Sockets.GetLength(0) || currentSocket.IndexY + neighborDirections[i].y >= GenerationRules.Instance.Sockets.GetLength(1)))
                    {
                        //Socket is within bounds, check it
                        nextSocket = GenerationRules.Instance.Sockets[
                                currentSocket.IndexX + neighborDirections[i].x,
                                currentSocket.IndexY + neighborDirections[i].y];
                    
                        // List.Contains is a linear scan, so each visit costs time proportional to the
                        // sockets already checked.
                        if (!checkedSockets.Contains(nextSocket.Index))
                        {
                            checkedSockets.Add(nextSocket.Index);                                   //add socket to nodes we've checked

                            //if this isn't water and is close in height, keep flooding
                            if (!nextSocket.HasFlag(Socket.TypeFlags.Water) && Math.Abs(nextSocket.Height - currentSocket.Height) <= LOT_HEIGHT_DIFFERENCE && XUtils.DistanceSqr(hubSockets[0].Index, nextSocket.Index) <= ( ((MaxCitySize / 2) / 8) * ( (MaxCitySize / 2) / 8 )) )
                            {
                                // Heights are compared to the current socket, not the start, so a
                                // gentle slope can drift far in total height while still being
                                // accepted.
                                socketsToExpand.Push(nextSocket);
                            }
                        }
                    }
                }
            }
        }

    }
}
