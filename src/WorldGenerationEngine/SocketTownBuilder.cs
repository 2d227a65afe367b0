/*
 * Lays out one town on the shared socket grid of GenerationRules.Instance and places building lots
 * along its streets. The constructor derives a random generator and a town name from the center
 * position, and builds townBounds as a rectangle of the given size around that center.
 * GenerateTownLayout must run first: it flattens the terrain toward a given height, tags sockets
 * with zone flags, collects hubSockets near the center and asks the street generator for paths
 * from the center socket. GenerateLots then walks the roadside hub sockets, picks a prefab for
 * each one, checks that it fits against the street and the height, and records Lot objects while
 * summing an estimated population. RunHighway and CleanupHubBounds read the CenterSocket and
 * hubSockets left behind by these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using WorldGenerationEngine.Input;
using WorldGenerationEngine.Utils;

using LibNoise;

namespace WorldGenerationEngine
{
    public class SocketTownBuilder
    {
        public string TownName;                                     //Name of town

        public const int LOT_HEIGHT_DIFFERENCE = 4;                 //How much height difference lots can have between them to place
        /// <summary>
        /// This is the minimum number of sockets setupHubNodes needs from its flood fill; with
        /// fewer it returns false.
        /// </summary>
        public const int MIN_HUB_SOCKET_COUNT = 300;                       

        const float FAMILY_SIZE = 3.5f;                             // The average number of family members per building
        const float ONE_FAMILY_SOCKET_COUNT = 9f;                   // Socket count to reach a sum of 1 family for average socket
        const float STORY_HEIGHT = 4f;                              // How tall a building must be to consider it a story

        int failCount;                                              //How many times generation has failed to spawn lots

        int failCountMax = 50;

        string township;                                            //The township of this hub

        Vector2i position;                                          //Position of Hub Socket
        /// <summary>
        /// Keeps the center index passed to the constructor. GenerateTownLayout takes CenterSocket
        /// from here, while setupHubNodes may replace position.
        /// </summary>
        Vector2i originalposition;
        List<Socket> leftovers = new List<Socket>();                //Leftover lots that won't fit cleanly
        /// <summary>
        /// GenerateLots rebuilds this on every call from the hub sockets that are Roadside but not
        /// Road.
        /// </summary>
        List<Socket> roadSideSockets = new List<Socket>();

        /// <summary>
        /// setupBounds can replace this with the extent of the paths plus padding.
        /// </summary>
        public Rect townBounds;                                     //Area of town in sockets

        HubRule hubRule;                                            //Rule for this specific hub

        List<Socket> hubSockets;                                    //Sockets belonging to this hub

        RandomNumberGenerator random;
        int metersPerAcre = 4047;

        // Prefabs
        byte rotToNorth, fullLeftRotations;
        /// <summary>
        /// These sizes and the vectors below are scratch values, overwritten for every socket that
        /// GenerateLots tries.
        /// </summary>
        int prefabSizeX;
        int prefabSizeZ;
        Vector2i gridSize;
        Vector2i placePoint;
        Vector2i spawnPosition;

        /// <summary>
        /// These hold the out result of TryGetSocketByGridPos and the current prefab pick, reused
        /// across the iterations of GenerateLots.
        /// </summary>
        Socket tmpSkt;
        Prefab prefab;
        PrefabInfo prefabInfo;

        List<Lot> lots = new List<Lot>();                           //List of lots in this hub

        List<Path> paths = new List<Path>();                        //List of paths in this hub

        public int Population { get { return Mathf.CeilToInt(popCount); } }     //Population Generated
        /// <summary>
        /// GenerateLots resets this to zero and adds to it for each residential lot. Population
        /// rounds it up, so 10.2 reports 11.
        /// </summary>
        float popCount;
        float totalResidentialSquareMeters;

        /// <summary>
        /// The index of each entry is the direction code that getRotationToRoad returns and
        /// GenerateLots uses: 0 is +y, 1 is +x, 2 is -y and 3 is -x.
        /// </summary>
        Vector2i[] neighbors = new Vector2i[]                       //Directional Vectors
        {
            new Vector2i(0, 1),                                     //0
            new Vector2i(1, 0),                                     //1
            new Vector2i(0, -1),                                    //2
            new Vector2i(-1, 0)                                     //3
        };

        /// <summary>
        /// Each GenerateLots call picks this anew from the hub rule, keyed by position and world
        /// seed.
        /// </summary>
        PrefabSpawnRule prefabSpawnRule;

        /// <summary>
        /// Only an empty string falls back to the hub rule's township type; null is kept as given.
        /// The random generator and the name are both derived from the world seed plus the hash
        /// code of the position's string form.
        /// </summary>
        public SocketTownBuilder(Vector2i _position, Vector2i _size, HubRule _hubRule, string _township = "")
        {
            if (_township == "")
                township = _hubRule.TownshipType;
            else
                township = _township;

            position = _position;
            originalposition = _position;

            random = new RandomNumberGenerator(GenerationRules. Instance.Seed + _position.ToString().GetHashCode());
            // Halving uses integer division, so size (15,15) at position (100,100) gives a
            // rectangle starting at (93,93).
            townBounds = new Rect(_position.x - (_size.x / 2), _position.y - (_size.y / 2), _size.x, _size.y);
            TownName = GenerationRules.Instance.TownNameGenerator.GetName(GenerationRules.Instance.Seed + _position.ToString().GetHashCode());

            hubRule = _hubRule;
        }

        /// <summary>
        /// This stays null until GenerateTownLayout runs, and RunHighway skips any builder whose
        /// center is still null.
        /// </summary>
        public Socket CenterSocket;

        /// <summary>
        /// This is the target height that flattenHeights pulls the terrain toward.
        /// </summary>
        float initialHeight;

        /// <summary>
        /// The order matters: initialHeight must be set before flattenHeights reads it, setupZones
        /// needs CenterSocket for its distance test and fills hubSockets, and the streets start at
        /// the center socket. Returns whether any hub socket was collected.
        /// </summary>
        public bool GenerateTownLayout(float _initialHeight)
        {
            hubSockets = new List<Socket>();
            CenterSocket = GenerationRules.Instance.Sockets[originalposition.x, originalposition.y];
            CenterSocket.Height = _initialHeight;
            initialHeight = _initialHeight;

            flattenHeights();

            setupZones();   //find zones and set them into the hubsockets we found, find available hubsockets

            setupStreets(CenterSocket);      //generate roads from hubsockets and mark them in socket map

            return hubSockets.Count > 0;
        }

        public Rect GetTownBounds()
        {
            return townBounds;
        }

        /// <summary>
        /// For each roadside socket without a lot or water, this picks a prefab, finds the street
        /// side and sizes the rotated prefab in sockets. It checks that the street row in front
        /// exists and stays level, and that the footprint is free and near the base height; it then
        /// flattens, flags and records the lot. hubSockets must already be set by
        /// GenerateTownLayout.
        /// </summary>
        public void GenerateLots()
        {
            if (hubSockets.Count == 0)
                return;

            prefabSpawnRule = hubRule.GetRandomPrefabSpawnRule(new Vector2(position.x, position.y), GenerationRules.Instance.Seed);

            // These reset on each call, but lots from earlier calls stay in the list and their
            // sockets keep the Lot flag.
            popCount = 0f;
            leftovers.Clear();
            roadSideSockets.Clear();

            for (int i = 0; i < hubSockets.Count; i++)
            {
                if (hubSockets[i].HasFlag(Socket.TypeFlags.Roadside) && !hubSockets[i].HasFlag(Socket.TypeFlags.Road))
                    roadSideSockets.Add(hubSockets[i]);
            }

            int spawnTries = 0;

            var demand = new Dictionary<int, PrefabInstance>();

            for (int i = 0; i < roadSideSockets.Count; i++)
            {
                Socket socket = roadSideSockets[i];

                // if we don't already have a lot or water on this socket, let's try to generate a lot there
                if (!socket.HasFlag(Socket.TypeFlags.Lot) && !socket.HasFlag(Socket.TypeFlags.Water))
                {
                    // This town's lots are combined with GenerationManager's lots for the prefab
                    // picker, and the list is rebuilt on every attempt.
                    var combinedLots = new List<Lot>(lots);
                    combinedLots.AddRange(GenerationManager.Instance.lots);
                    // The seed adds the town name hash, the loop index and the retry count, so
                    // each retry asks with a different seed. Biome 255 is passed as an empty name.
                    // The height argument is 255 minus the truncated height plus 1, so height 40.6
                    // gives 255 - 41 = 214.
                    prefabInfo = prefabSpawnRule.GetRandomPrefab(socket.Area.center, GenerationRules.Instance.Seed + TownName.GetHashCode() + i + spawnTries, township, getZone(socket), socket.Biome == 255 ? "" : BiomeDefinition.BiomeNames[socket.Biome], new Vector2(), 255-(int) (socket.Height + 1), combinedLots);

                    // if no prefab was able to be selected then note that this socket wasnt able to be placed
                    if (prefabInfo == null || prefabInfo.Name == "" || prefabInfo.Name == null)
                    {
                        // A socket with no usable prefab goes to leftovers and is not retried.
                        leftovers.Add(socket);
                        continue;
                    }

                    prefab = GenerationRules.Instance.PrefabDecorator.GetPrefab(prefabInfo.Name, false, false, true);

                    // This is the direction of the first street neighbor, or 0 when there is none.
                    int road = getRotationToRoad(socket);

                    // Only the upper grid edges are tested here, and this skip does not retry. A
                    // neighbor below zero fails the TryGetSocketByGridPos checks that follow.
                    if (socket.IndexX + neighbors[road].x >= GenerationRules.Instance.Sockets.GetLength(0) || socket.IndexY + neighbors[road].y >= GenerationRules.Instance.Sockets.GetLength(1))
                        continue;
                    
                    rotToNorth = (byte)prefab.rotationToFaceNorth;
                    
                    // These are the quarter turns from the road direction to the prefab's north,
                    // kept in 0..3 by the mask: rotToNorth 1 and road 3 give (1 - 3) & 3 = 2.
                    fullLeftRotations = (byte)((rotToNorth - road) & 3);

                    // An odd number of turns swaps the prefab's x and z extents.
                    prefabSizeX = (fullLeftRotations == 0 || fullLeftRotations == 2) ? prefab.size.x : prefab.size.z;
                    prefabSizeZ = (fullLeftRotations == 0 || fullLeftRotations == 2) ? prefab.size.z : prefab.size.x;

                    // Two units of margin are added and the result is rounded up to whole sockets
                    // of 8: a 14 by 20 prefab needs ceil(16/8) = 2 by ceil(22/8) = 3 sockets.
                    gridSize = new Vector2i(Mathf.CeilToInt((prefabSizeX + 2) / 8f), Mathf.CeilToInt((prefabSizeZ + 2) / 8f));

                    placePoint = new Vector2i(socket.IndexX, socket.IndexY);
                    spawnPosition = new Vector2i(socket.Area.min.x, socket.Area.min.y);
                    
                    // Adjust the place point to the maximumn range that the prefab can span.
                    if (road == 0)
                    {
                        // For a street on +y, the footprint starts gridSize.y sockets lower, and
                        // the world spawn corner is placed so the prefab ends at the socket's
                        // upper edge.
                        placePoint.y = placePoint.y - gridSize.y;
                        spawnPosition = new Vector2i(socket.Area.min.x, socket.Area.max.y - prefabSizeZ);
                    }
                    else if (road == 1)
                    {
                        // For a street on +x, the footprint shifts back by gridSize.x in the same
                        // way, aligned to the socket's right edge.
                        placePoint.x = placePoint.x - gridSize.x;
                        spawnPosition = new Vector2i(socket.Area.max.x - prefabSizeX, socket.Area.min.y);
                    }
                    
                    bool place = true;

                    // Each street socket is compared with the previous one, not the first, so a
                    // rise of 1 per socket passes. The last truncated height becomes the lot's
                    // base height.
                    int height = -1;
                    // For a street on +y or -y, the row just beyond the socket on the street side
                    // is walked along x across the footprint width. Streets on x are walked along
                    // y.
                    if (road == 0 || road == 2)
                    {
                        for (int x = placePoint.x; x < placePoint.x + gridSize.x; x++)
                        {
                            int indexY = socket.Index.y;
                            if (road == 0)
                                indexY++;
                            else
                                indexY--;

                            if (!GenerationRules.Instance.TryGetSocketByGridPos(x, indexY, out tmpSkt))
                            {
                                place = false; break;
                            }

                            // Every footprint column needs a street socket in front of it.
                            if (!tmpSkt.HasFlag(Socket.TypeFlags.Street))
                            {
                                rejectCount++;
                                place = false;
                                break;
                            }

                            if (height != -1)
                            {
                                if (Mathf.Abs(tmpSkt.Height - height) > 1)
                                {
                                    rejectCount++;
                                    place = false;
                                    break;
                                }
                            }
                            height = (int)tmpSkt.Height;
                        }
                    }
                    else
                    {
                        for (int y = placePoint.y; y < placePoint.y + gridSize.y; y++)
                        {
                            int indexX = socket.Index.x;
                            if (road == 1)
                                indexX++;
                            else
                                indexX--;

                            if (!GenerationRules.Instance.TryGetSocketByGridPos(indexX, y, out tmpSkt))
                            {
                                place = false; break;
                            }

                            if (!tmpSkt.HasFlag(Socket.TypeFlags.Street))
                            {
                                rejectCount++;
                                place = false;
                                break;
                            }

                            if (height != -1)
                            {
                                if (Mathf.Abs(tmpSkt.Height - height) > 1)
                                {
                                    rejectCount++;
                                    place = false;
                                    break;
                                }
                            }
                            height = (int)tmpSkt.Height;
                        }
                    }

                    // In the second pass, every footprint socket must exist, carry no road, water
                    // or lot flag, and lie within half the prefab's y size of the base height; a
                    // prefab 10 tall allows a difference of 5.
                    if (place)
                    {
                        for (int x = placePoint.x; x < placePoint.x + gridSize.x; x++)
                        {
                            for (int y = placePoint.y; y < placePoint.y + gridSize.y; y++)
                            {
                                if (!GenerationRules.Instance.TryGetSocketByGridPos(x, y, out tmpSkt))
                                {
                                    place = false; break;
                                }
                                
                                if (tmpSkt.HasFlag(Socket.TypeFlags.Road) || tmpSkt.HasFlag(Socket.TypeFlags.Water) || tmpSkt.HasFlag(Socket.TypeFlags.Lot))
                                {
                                    place = false; break;
                                }
                                if (Mathf.Abs(tmpSkt.Height - height) > prefab.size.y / 2)
                                {
                                    place = false; break;
                                }
                            }
                            if (!place)
                                break;
                        }
                    }

                    // Flattening covers a ring one socket wide around the footprint, setting each
                    // socket to the base height before ForcedFlattenNonRoads runs on it.
                    if (place)
                    {
                        for (int x = placePoint.x - 1; x < placePoint.x + gridSize.x + 1; x++)
                        {
                            for (int y = placePoint.y - 1; y < placePoint.y + gridSize.y + 1; y++)
                            {
                                if (GenerationRules.Instance.TryGetSocketByGridPos(x, y, out tmpSkt))
                                {
                                    tmpSkt.Height = height;
                                    tmpSkt.ForcedFlattenNonRoads(2, LOT_HEIGHT_DIFFERENCE);
                                }
                            }
                        }

                        // Subtracting half the world size moves the spawn point into world
                        // coordinates centered on the origin, so with WorldSize 4096 an x of 2100
                        // becomes 52. The y value sits one above the base height plus the prefab's
                        // own offset.
                        Lot lot = new Lot(new PrefabInstance(GenerationRules.Instance.PrefabDecorator.GetNextId(), prefab.location, new Vector3i(spawnPosition.x - (GenerationRules.Instance.WorldSize / 2), height + prefab.yOffset + 1, spawnPosition.y - (GenerationRules.Instance.WorldSize / 2)), fullLeftRotations, prefab, 0));   //create lot history

                        lot.SizeInSockets = gridSize;
                        lot.SpawnSocketIndex = placePoint;
                        lot.WorldSpawnCenter = socket.Area.center;

                        // Both bounds are inclusive, so a 2 by 3 footprint flags 3 by 4 sockets.
                        // These become the lot's UsedSockets, which also set its population share.
                        for (int x = placePoint.x; x <= placePoint.x + gridSize.x; x++)
                        {
                            for (int y = placePoint.y; y <= placePoint.y + gridSize.y; y++)
                            {
                                if (!GenerationRules.Instance.TryGetSocketByGridPos(x, y, out tmpSkt))
                                    continue;
                                tmpSkt.AddFlag(Socket.TypeFlags.Lot);
                                tmpSkt.AddFlag(Socket.TypeFlags.UseSocketHeight);
                                lot.UsedSockets.Add(tmpSkt);
                            }
                        }

                        var allowedZones = prefab.GetAllowedZones();
                        foreach (var zone in allowedZones)
                        {
                            // Only the first allowed zone containing "residential" adds
                            // population: a lot of 18 used sockets with a bounding box 8 tall
                            // gives 18/9 * 8/4 * 3.5 = 14 people.
                            if (zone.ContainsCaseInsensitive("residential"))
                            {
                                // Calculate height of residences by # stories and get population
                                popCount += ((lot.UsedSockets.Count / ONE_FAMILY_SOCKET_COUNT) * (lot.PrefabInstance.boundingBoxSize.y / (STORY_HEIGHT)) * FAMILY_SIZE);

                                // counter to keep track of number of socket we should devote to residential structures, this'll be used later to spawn in other structures that support the residents
                                residentialSocketCount += lot.UsedSockets.Count;
                                break;
                            }
                        }

                        lots.Add(lot);                                                                  //add lot to town list of lots
                        prefabInfo.SpawnedCount++;                                                      //increase spawn count for prefab
                        // A success clears the retry count, so the next socket gets its full
                        // retries.
                        spawnTries = 0;
                    }
                    else
                    {
                        // Decrementing i makes the loop revisit this socket with a new prefab
                        // seed. After ten retries the socket is given up.
                        if (spawnTries < 10)
                        {
                            i--;
                            spawnTries++;
                        }
                        else
                        {
                            spawnTries = 0;
                        }
                    }
                }
            }

            calculateTownshipType(popCount);
        }

        /// <summary>
        /// Only writes log lines and sets no township state.
        /// </summary>
        void calculateTownshipType(float population)
        {
            Log.Out(string.Format("{0} Population: {1}", TownName, population.ToCultureInvariantString()));
            // Integer division truncates the acre figure: 100 hub sockets give 6400 / 4047 = 1.
            Log.Out(string.Format("{0} Acres: {1}", TownName, (hubSockets.Count * 64 / metersPerAcre).ToString()));
        }

        public List<Path> getPaths()
        {
            return paths;
        }

        /// <summary>
        /// Returns the builder's own list, not a copy, so changes by the caller show up here.
        /// </summary>
        public List<Lot> getLots()
        {
            return lots;
        }

        public string GetName()
        {
            return TownName;
        }

        /// <summary>
        /// Rejects a town whose bounds center falls outside the grid. It then flood-fills from the
        /// center socket, passing half the bounds width and 6, and accepts only at least
        /// MIN_HUB_SOCKET_COUNT sockets. On success position moves to that center, while
        /// originalposition keeps the constructor value.
        /// </summary>
        bool setupHubNodes()
        {
            // The casts truncate toward zero, so a center x of -0.5 becomes 0 and passes.
            if (((int)townBounds.center.x >= GenerationRules.Instance.Sockets.GetLength(0)) || ((int)townBounds.center.x < 0))
            {
                return false;
            }

            if (((int)townBounds.center.y >= GenerationRules.Instance.Sockets.GetLength(1)) || ((int)townBounds.center.y < 0))
            {
                return false;
            }

            hubSockets = SocketUtils.FloodFill(GenerationRules.Instance.Sockets[(int)townBounds.center.x, (int)townBounds.center.y], (int)(townBounds.width / 2), 6 );
            
            if (hubSockets.Count < MIN_HUB_SOCKET_COUNT)
            {
                return false;
            }
            position = new Vector2i((int)townBounds.center.x, (int)townBounds.center.y);   //set hub to our "function found original position" socket position so we generate the streets from the ones we found, dont restore position
            return true;
        }

        /// <summary>
        /// Strips the Hub and UseSocketHeight flags from hub sockets that have no street, roadside
        /// or lot socket among their eight neighbors and lie outside the central circle. The
        /// sockets stay in hubSockets.
        /// </summary>
        public void CleanupHubBounds()
        {
            Socket socket;
            bool allow = false;
            FastNoise noise = new FastNoise(Mathf.Abs(GenerationRules.Instance.Seed));
            noise.Frequency = 0.05f;

            for (int i = 0; i < hubSockets.Count; i++)
            {
                if (hubSockets[i] != null)
                {
                    allow = false;
                    foreach (Vector2i neighbor in Socket.NeighborsEightWay)
                    {
                        if (GenerationRules.Instance.TryGetSocketByGridPos(
                            hubSockets[i].Index.x + neighbor.x,
                            hubSockets[i].Index.y + neighbor.y,
                            out socket))
                        {
                            if (socket.HasFlag(Socket.TypeFlags.Street))
                            {
                                allow = true;
                                break;
                            }
                            if (socket.HasFlag(Socket.TypeFlags.Roadside))
                            {
                                allow = true;
                                break;
                            }
                            if (socket.HasFlag(Socket.TypeFlags.Lot))
                            {
                                allow = true;
                                break;
                            }
                        }
                    }

                    // Add back all sockets nearby the center of the town.
                    if (Vector2.Distance(townBounds.center, hubSockets[i].Area.center / 8) < townBounds.width * 0.5f)
                    {
                        // The area center is divided by 8 so it can be compared with townBounds in
                        // socket units. With a width of 16, any socket within 8 of the center is
                        // kept.
                        allow = true;
                    }

                    if (!allow)
                    {
                        hubSockets[i].RemoveFlag(Socket.TypeFlags.Hub);
                        hubSockets[i].RemoveFlag(Socket.TypeFlags.UseSocketHeight);
                    }
                }
            }
        }

        //Use roads that got placed to build hub bounds
        bool setupBounds()
        {
            // Rebuilds townBounds from the minimum and maximum indices over all path sockets,
            // padded by 4 on each side, so paths spanning x 10..30 give xMin 6 and width 28. When
            // there are no paths or all are empty, it returns false and leaves the bounds
            // unchanged.
            if (paths.Count == 0)
                return false;

            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minY = int.MaxValue;
            int maxY = int.MinValue;
            bool valid = false;

            for (int i = 0; i < paths.Count; i++)
            {
                for (int j = 0; j < paths[i].SocketPath.Count; j++)
                {
                    minX = Mathf.Min(minX, paths[i].SocketPath[j].IndexX);
                    maxX = Mathf.Max(maxX, paths[i].SocketPath[j].IndexX);
                    minY = Mathf.Min(minY, paths[i].SocketPath[j].IndexY);
                    maxY = Mathf.Max(maxY, paths[i].SocketPath[j].IndexY);
                    valid = true;
                }
            }

            if (!valid)
                return false;

            minX -= 4;
            maxX += 4;
            minY -= 4;
            maxY += 4;
            townBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

            return true;
        }

        /// <summary>
        /// Counts Road sockets in the square of the given radius around (_x, _y), skipping the
        /// center and any cell off the grid; radius 1 checks at most 8 sockets.
        /// </summary>
        int GetNeighborCountWithRoad(int _x, int _y, int radius=1)
        {
            int roadNeighborCount = 0;
            for (int x = _x - radius; x <= _x + radius; x++)
            {
                for (int y = _y - radius; y <= _y + radius; y++)
                {
                    if (_x == x && _y == y)
                    {
                        continue;
                    }
                    if (GenerationRules.Instance.TryGetSocketByGridPos(x, y, out Socket socket))
                    {
                        if (socket.HasFlag(Socket.TypeFlags.Road))
                        {
                            roadNeighborCount++;
                        }
                    }
                }
            }

            return roadNeighborCount;
        }

        /// <summary>
        /// Visits a square twice the bounds size around the center. distance is squared, so the
        /// thresholds are squared too. Width 16 gives smooth 18 and an inner radius of 13.5 (182.25
        /// squared); a socket at squared distance 200 gets dist 17.75/73.75 ≈ 0.24, so SmoothStep
        /// blends at t ≈ 0.48 from initialHeight toward its own height.
        /// </summary>
        void flattenHeights()
        {
            int smooth = Mathf.CeilToInt(townBounds.width / 2) + 10;
            for (int x = (int)(townBounds.center.x - (townBounds.width)); x < townBounds.center.x + (townBounds.width); x++)
            {
                for (int y = (int)(townBounds.center.y - (townBounds.height)); y < townBounds.center.y + (townBounds.height); y++)
                {
                    if (GenerationRules.Instance.TryGetSocketByGridPos(x, y, out Socket socket))
                    {
                        float distance = XUtils.DistanceSqr(new Vector2(socket.IndexX, socket.IndexY), townBounds.center);
                        if (distance < smooth * 0.75f * (smooth * 0.75f))
                        {
                            socket.Height = initialHeight;
                            socket.AddFlag(Socket.TypeFlags.UseSocketHeight);
                        }
                        else
                        {                         
                            // Max(1, ...) keeps the divisor positive when the inner circle exceeds
                            // the width squared: width 8 gives 110.25 against 64, so the divisor
                            // becomes 1.
                            float dist = Mathf.Max(0, distance - smooth * 0.75f * (smooth * 0.75f)) / Mathf.Max(1, townBounds.width * townBounds.width - smooth * 0.75f * (smooth * 0.75f));
                            float smoothH = Mathf.SmoothStep(initialHeight, socket.Height, Mathf.Clamp01(dist * 2));
                            socket.Height = smoothH;
                            if (Mathf.Clamp01(dist * 2) < 1)
                            {
                                socket.AddFlag(Socket.TypeFlags.UseSocketHeight);
                            }
                        }
                        // Any socket that ends above the water level loses its Water flag.
                        if (socket.Height > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                        {
                            socket.RemoveFlag(Socket.TypeFlags.Water);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first direction, in the order of neighbors, whose socket exists and has the
        /// Street flag. The ParentSocket start value is always overwritten by the out argument.
        /// </summary>
        int getRotationToRoad(Socket lotPlaceCandidate)
        {
            Socket neighborSocket = lotPlaceCandidate.ParentSocket;
            for (int i = 0; i < neighbors.Length; i++)
            {
                if (GenerationRules. Instance.TryGetSocketByGridPos(lotPlaceCandidate.IndexX + neighbors[i].x, lotPlaceCandidate.IndexY + neighbors[i].y, out neighborSocket))
                {
                    if (neighborSocket.HasFlag(Socket.TypeFlags.Street))
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Flags are checked in a fixed priority, so a socket tagged Commercial and Residential
        /// reports Commercial. Residential also needs Old or New; otherwise the socket falls
        /// through to Downtown or Any.
        /// </summary>
        static string getZone(Socket lotPlaceCandidate)
        {
            if (lotPlaceCandidate.HasFlag(Socket.TypeFlags.Commercial))
            {
                return "Commercial";
            }
            if (lotPlaceCandidate.HasFlag(Socket.TypeFlags.Industrial))
            {
                return "Industrial";
            }
            if (lotPlaceCandidate.HasFlag(Socket.TypeFlags.Residential) && lotPlaceCandidate.HasFlag(Socket.TypeFlags.Old))
            {
                return "ResidentialOld";
            }
            if (lotPlaceCandidate.HasFlag(Socket.TypeFlags.Residential) && lotPlaceCandidate.HasFlag(Socket.TypeFlags.New))
            {
                return "ResidentialNew";
            }
            if (lotPlaceCandidate.HasFlag(Socket.TypeFlags.Downtown))
            {
                return "Downtown";
            }
            return "Any";
        }

        /// <summary>
        /// Adds a highway path from each other town whose center lies within (WorldSize/2)/8 + 2
        /// sockets of this one, compared as squared distances; WorldSize 4096 gives 258 sockets.
        /// HighwayCount grows by one per path.
        /// </summary>
        public List<Path> RunHighway()
        {
            List<Path> result = new List<Path>();
            if (GenerationManager.Instance.TownBuilders != null)
            {
                for (int i = 0; i < GenerationManager.Instance.TownBuilders.Count; i++)
                {
                    if (GenerationManager.Instance.TownBuilders[i] == null || GenerationManager.Instance.TownBuilders[i].CenterSocket == null)
                    {
                        continue;
                    }

                    // Matching centers are skipped, so this town never links to itself.
                    if (GenerationManager.Instance.TownBuilders[i].CenterSocket.Index == CenterSocket.Index)
                        continue;

                    if (XUtils.DistanceSqr(GenerationManager.Instance.TownBuilders[i].CenterSocket.Index, this.CenterSocket.Index) < ((GenerationRules.Instance.WorldSize / 2) / 8 + 2) * ((GenerationRules.Instance.WorldSize / 2) / 8 + 2))
                    {
                        
                        Path newPath = new Path(GenerationManager.Instance.TownBuilders[i].CenterSocket.Index, CenterSocket.Index, 4, Socket.TypeFlags.Highway);
                        result.Add(newPath);
                        HighwayCount++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Paths are appended rather than replaced, so repeated layout runs add up.
        /// </summary>
        void setupStreets(Socket startNode)
        {
            paths.AddRange(GenerationRules.Instance.TownStreetGenerator.CreateRoads(startNode, hubRule, (int)(townBounds.width / 2)));
        }

        /// <summary>
        /// Splits the bounds along the longer side into two zones, splits each half again with the
        /// remaining two types, and adds a central downtown rectangle a quarter the size. Each cell
        /// within the bounds then takes the flag of the first matching zone, and cells within
        /// smooth of the center socket become hub sockets.
        /// </summary>
        void setupZones()
        {
            Rect townCenterZone = new Rect(townBounds);
            List<Zone> zones = new List<Zone>();

            // possible zone types, extend this to more levels of split if we create more zone types
            List<Socket.TypeFlags> possibleZones = new List<Socket.TypeFlags> { Socket.TypeFlags.Commercial, Socket.TypeFlags.Industrial, Socket.TypeFlags.Residential | Socket.TypeFlags.New, Socket.TypeFlags.Residential | Socket.TypeFlags.Old };

            // priority zones for downtown area, will be shuffled below across its outskirts
            XUtils.Shuffle(GenerationRules.Instance.Seed + (int) townCenterZone.center.x + (int) townCenterZone.center.y, ref possibleZones);

            // Reseeding on every call ties the split fractions to the world seed and the town
            // center, the same value used for the shuffle above.
            if (rng == null)
                rng = new RandomNumberGenerator(GenerationRules.Instance.Seed + (int) townCenterZone.center.x + (int)townCenterZone.center.y);
            else
                rng.SetSeed(GenerationRules.Instance.Seed + (int)townCenterZone.center.x + (int) townCenterZone.center.y);
            
            // The outer split uses the first two shuffled types, and the inner splits pair each
            // half's type with entries 2 and 3.
            var parentZones = splitZone(townCenterZone, possibleZones[0], possibleZones[1], rng.NextFloat(0.25f, 0.75f));

            if (parentZones.Count == 2)
            {
                zones.AddRange(splitZone(parentZones[0].Area, parentZones[0].Type, possibleZones[2], rng.NextFloat(0.25f, 0.75f)));
                zones.AddRange(splitZone(parentZones[1].Area, parentZones[1].Type, possibleZones[3], rng.NextFloat(0.25f, 0.75f)));
            }

            Rect townCenter = new Rect(townCenterZone);
            townCenter.width *= 0.25f;
            townCenter.height *= 0.25f;
            townCenter.center = townCenterZone.center;

            zones.Add(new Zone { Area = townCenter, Type = Socket.TypeFlags.Downtown });

            // After reversing, downtown is tested first and so wins in the central area.
            zones.Reverse();

            hubSockets.Clear();
            for (int x = (int)townBounds.xMin; x <= townBounds.xMax; x++)
            {
                for (int y = (int)townBounds.yMin; y <= townBounds.yMax; y++)
                {
                    foreach (Zone zone in zones)
                    {
                        // Contains or Overlaps with the unit cell lets edge cells match. The break
                        // keeps only the first zone's flag, but only when the socket exists.
                        if (zone.Area.Contains(new Vector2(x, y)) || zone.Area.Overlaps(new Rect(x, y, 1, 1)))
                        {
                            if (GenerationRules.Instance.TryGetSocketByGridPos(x, y, out Socket flagAssign))
                            {
                                flagAssign.AddFlag(zone.Type);
                                break;  //stop checking zones once we find the one we are looking for
                            }
                        }
                    }

                    if (GenerationRules.Instance.TryGetSocketByGridPos(x, y, out Socket socket))
                    { 
                        // Width 16 gives smooth 18, so every cell in a 16-wide bounds, whose
                        // corners are at most 128 away squared, falls within 324.
                        int smooth = Mathf.CeilToInt(townBounds.width / 2) + 10;
                        if (XUtils.DistanceSqr(socket.Index, CenterSocket.Index) < smooth * smooth)
                        {
                            socket.AddFlag(Socket.TypeFlags.Hub);
                            if (!hubSockets.Contains(socket))
                            {
                                hubSockets.Add(socket);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Cuts along the longer side, or along the height when they are equal. The first part
        /// keeps the size minus the truncated split share and the second takes the rest, so width
        /// 20 at 0.3 gives 20 - 6 = 14 and 6. Both zones are always returned, and a tiny input can
        /// leave one of them empty.
        /// </summary>
        List<Zone> splitZone(Rect _zone, Socket.TypeFlags _zoneType, Socket.TypeFlags _zoneType2, float splitAmount)
        {
            List<Zone> zones = new List<Zone>();

            Rect r1 = new Rect(_zone);
            Rect r2 = new Rect(_zone);

            if (_zone.width > _zone.height)
            {
                r1 = new Rect(r1.min.x, r1.min.y, r1.width - (int)(_zone.width * splitAmount), r1.height);
                r2 = new Rect(r1.max.x, r2.min.y, r2.width - r1.width, r1.height);
            }
            else
            {
                r1 = new Rect(r1.min.x, r1.min.y, r1.width, r1.height - (int)(_zone.height * splitAmount));
                r2 = new Rect(r2.min.x, r1.max.y, r2.width, r2.height - r1.height);
            }

            zones.Add(new Zone { Area = r1, Type = _zoneType });
            zones.Add(new Zone { Area = r2, Type = _zoneType2 });

            if (zones.Count > 0)
            {
                return zones;
            }
            else
            {
                return null;
            }
        }

        #region PRIVATE MEMBERS

        /// <summary>
        /// Pairs a rectangle in socket coordinates with the flag given to the cells inside it.
        /// </summary>
        struct Zone
        {
            public Rect Area;
            public Socket.TypeFlags Type;
        }

        /// <summary>
        /// Counts rejects from the street checks in GenerateLots only; failures at the grid edge
        /// and in the footprint are not counted.
        /// </summary>
        private int rejectCount;
        private int residentialSocketCount;
        private bool hubFound;
        /// <summary>
        /// setupZones creates this on first use and reseeds it on each call.
        /// </summary>
        RandomNumberGenerator rng;
        public int HighwayCount;
        #endregion
    }
}
