/*
 * Generates a random world and writes it to disk in stages that must run in order. The Generate
 * coroutine creates the shared GenerationRules, seeds the terrain and biome generators and starts
 * a background thread that runs GenerateWorld. That thread fills height and biome grids, builds
 * the socket grid, then lays interstates, towns and wilderness POIs into GenerationRules.Instance
 * and this object's path and lot lists. When the thread ends, onFinish either queues
 * ExportGeneratedWorldData on the main thread or sets a flag that Update polls. The export bakes
 * heights, biomes, radiation, roads and water into textures and files, then clears the state. The
 * static Instance and the static flags carry this state between the coroutines, the worker thread
 * and its callbacks.
 */
using LibNoise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WorldGenerationEngine.Input;
using WorldGenerationEngine.Utils;

namespace WorldGenerationEngine
{
    /// <summary>
    /// Singleton-style driver: the constructor overwrites the static Instance, so only the most
    /// recently created manager is reachable through it, and Generate creates a new one per run.
    /// </summary>
    public class GenerationManager
    {
        #region variables

        /// <summary>
        /// Set by the constructor and cleared by Abort or at the end of export; worker callbacks,
        /// Update and onFinish all reach the generator through this field, so they do nothing
        /// useful once it is null.
        /// </summary>
        public static GenerationManager Instance;

        /// <summary>
        /// Set true by Generate just before the stamp caches load, and reset to false by Cleanup;
        /// both derived properties below are false while it is false.
        /// </summary>
        public static bool IsStarted { get; private set; } = false;

        /// <summary>
        /// True from the moment IsStarted is set until isFinished becomes true, e.g. started and
        /// not finished gives true, started and finished gives false.
        /// </summary>
        public static bool IsGenerating { get { return IsStarted && !IsFinished; } }

        /// <summary>
        /// Requires both flags; the raw isFinished field alone is not enough, so an early exit in
        /// Generate that sets isFinished without IsStarted still reports false here.
        /// </summary>
        public static bool IsFinished { get { return IsStarted && isFinished; } }

        /// <summary>
        /// Set false when Generate begins and true either when an existing world is found or when
        /// export ends with no preview window open.
        /// </summary>
        public static bool IsMapReadyToLoad;

        /// <summary>
        /// Raw completion flag read by Update; when it is true, Update clears it and starts the
        /// export coroutine.
        /// </summary>
        private static bool isFinished;

        /// <summary>
        /// Handle of the background thread started by startThread, kept so Abort can wait for it to
        /// end.
        /// </summary>
        private static ThreadManager.ThreadInfo worldGenerationThread;

        /// <summary>
        /// Created in Generate and stopped at the end of ExportGeneratedWorldData, so it spans
        /// setup, the generation thread and the export.
        /// </summary>
        private static MicroStopwatch totalTime;

        //Stopwatch
        private MicroStopwatch generationStopwatch;

        //Data
        private LibNoise.FastNoise populationDensityMap;

        //POIs
        public static bool POIsReady { get; private set; } = false;

        /// <summary>
        /// Roads built by GenerateCountryRoads, then shuffled and walked by GenerateWildernessPOIs
        /// to place POIs along them; they are also copied into paths so they are drawn on the road
        /// map.
        /// </summary>
        private List<Path> countryRoads = new List<Path>();

        //Wilderness POIs
        public List<Lot> wildernessPOIs = new List<Lot>();

        /// <summary>
        /// Every road to be drawn: interstates, town paths, town highways, country roads and gravel
        /// driveways are appended here, and ExportGeneratedWorldData draws each one into
        /// SplatMap3Data.
        /// </summary>
        public List<Path> paths = new List<Path>();
        /// <summary>
        /// All placed lots, from towns and the wilderness; GenerateWorld gives each one a new
        /// prefab id and registers it with the PrefabDecorator.
        /// </summary>
        public List<Lot> lots = new List<Lot>();
        /// <summary>
        /// Highway paths only: the eight interstates plus each town's highway paths;
        /// GenerateCountryRoads branches its roads from these.
        /// </summary>
        public List<Path> highways;
        /// <summary>
        /// Filled in GenerateWorld with the five biome byte values in a fixed order.
        /// </summary>
        List<byte> Biomes;

        /// <summary>
        /// Assigned in InitializeSocketData from SocketsLeftToProcess, so it holds a boxed copy of
        /// the counter's value at that moment.
        /// </summary>
        public static object SocketInfoLock;

        /// <summary>
        /// Set to the total socket count before sockets are created; the socket phase spins until
        /// it reaches zero, and the dedicated-server limiter uses TotalSocketCount minus this value
        /// as the processed count.
        /// </summary>
        public static int SocketsLeftToProcess = 0;

        //Threading
        public static int RunningSocketThreads;

        /// <summary>
        /// Besides its name, the value 50 is used as a grid margin: interstate endpoints are
        /// searched within 50 sockets of the centre line, and country roads keep at least 50
        /// sockets from each edge.
        /// </summary>
        public const int MaxRunningSocketThreads = 50;

        /// <summary>
        /// The five biome byte values are assigned in GenerateWorld; PINE_FOREST is compared with a
        /// socket's Biome to decide where player spawns may go.
        /// </summary>
        public static byte DESERT;
        public static byte PINE_FOREST;
        public static byte BURNT_FOREST;
        public static byte SNOW;
        public static byte WASTELAND;

        /// <summary>
        /// Read only by cleanup, which reloads the game XMLs when this is true.
        /// </summary>
        private bool gameXMLsNeedCleanup;

        /// <summary>
        /// Offset of the default interstate endpoints from the map edges, e.g. with 1024 rows the
        /// default top start sits on row 1004.
        /// </summary>
        private const int radiationBorderInSockets = 20;

        /// <summary>
        /// The most recently constructed town builder in GenerateTowns; accepted builders are also
        /// stored in TownBuilders.
        /// </summary>
        private SocketTownBuilder townBuilder;

        /// <summary>
        /// Accepted town builders in creation order; new candidates are rejected if their bounds
        /// touch any earlier entry.
        /// </summary>
        public List<SocketTownBuilder> TownBuilders = new List<SocketTownBuilder>();

        #endregion
        #region methods

        /// <summary>
        /// Registers the new object as the shared Instance so worker callbacks can call SetMessage
        /// on it.
        /// </summary>
        public GenerationManager()
        {
            Instance = this;
        }

        /// <summary>
        /// Sets a message to display on screen and write in the log for dedicated servers.
        /// </summary>
        public void SetMessage(string _message, bool _logToConsole = false)
        {
            // Dedicated servers have no UI, so only clients open or update the progress window;
            // the console log below is independent of this check.
            if (!GameManager.IsDedicatedServer)
            {
                if (!XUiC_ProgressWindow.IsWindowOpen())
                {
                    // Opens the window the first time a message arrives; later calls take the
                    // SetText branch so the window is reused rather than reopened.
                    XUiC_ProgressWindow.Open(LocalPlayerUI.primaryUI, _message, null, true, false, false, false);
                }
                else
                {
                    XUiC_ProgressWindow.SetText(LocalPlayerUI.primaryUI, _message, true);
                }
            }
            if (_logToConsole)
            {
                // Newlines become ": " so a two-line UI message fits on one log line, e.g.
                // "Towns\nStarting" logs as "WorldGenerator:Towns: Starting".
                Log.Out("WorldGenerator:" + _message.Replace("\n", ": "));
            }
        }

        /// <summary>
        /// Load the rwgmixer into memory
        /// </summary>
        public static IEnumerator LoadXMLData()
        {
            // Clears the static world data and then reloads only the "rwgmixer" set, yielding one
            // frame between the two steps and one after.
            WorldStaticData.Cleanup();
            yield return null;
            WorldStaticData.Reset("rwgmixer");
            yield return null;
        }

        /// <summary>
        /// All algorithms and methods necessary to generate a world
        /// </summary>
        public void GenerateWorld(ThreadManager.ThreadInfo _threadInfo)
        {

            // Measures only this thread's work; totalTime, started in Generate, covers the whole
            // run.
            generationStopwatch = new MicroStopwatch(true);


            // The noise is seeded from the absolute value of the world seed, so seeds 42 and -42
            // give the same population density field; at frequency 0.04 the socket loop samples it
            // with socket indices, so it varies over roughly tens of sockets.
            populationDensityMap = new FastNoise(Mathf.Abs(GenerationRules.Instance.Seed));
            populationDensityMap.Frequency = 0.04f;

            // Lots and paths start empty for every run; the later stages only append, and lot ids
            // are assigned over this list at the end.
            lots = new List<Lot>();

            // The biome bytes are set here rather than at declaration, so they hold zero until a
            // generation has started.
            DESERT = 5;
            PINE_FOREST = 3;
            BURNT_FOREST = 9;
            SNOW = 1;
            WASTELAND = 8;
            Biomes = new List<byte> { PINE_FOREST, SNOW, DESERT, WASTELAND, BURNT_FOREST };

            paths = new List<Path>();
            highways = new List<Path>();

            // Stages below run in a fixed order because each reads what the one before built:
            // sockets must exist before interstates, interstates feed town and country roads, and
            // towns mark sockets that wilderness placement avoids.
            SetMessage(String.Format(Localization.Get("xuiWorldGenerationGenerating"), GenerationRules.Instance.WorldName), true);


            // Any exception in a stage logs, aborts and is rethrown, so a failed stage ends the
            // thread without running the later ones.
            try

            {
                // InitializeSocketData fills HeightData, BiomeData, RadiationData and the socket
                // grid; the later stages index Sockets directly, so they rely on this flag being
                // on.
                if (GenerationRules.Instance.GenerateSockets)
                {
                    //Initialize Sockets and data
                    SetMessage(Localization.Get("xuiWorldGenerationSocketData"), true);
                    InitializeSocketData();
                }

                // Interstates are built on the smoothness values computed during socket
                // initialisation and form the first entries of paths and highways.
                if (GenerationRules.Instance.GenerateInterstates)
                {
                    GenerateInterstates();
                }

                // Towns add their own highway paths to highways, so they must run before
                // wilderness POIs, which branch country roads from highways.
                if (GenerationRules.Instance.GenerateHubs)
                {
                    //Towns
                    SetMessage(Localization.Get("xuiWorldGenerationTowns"), true);
                    GenerateTowns();
                }

                // GenerateWildernessPOIs also builds the country roads and player spawns, so with
                // this flag off no player spawns are produced.
                if (GenerationRules.Instance.GenerateWilderness)
                {
                    //Rural
                    SetMessage(Localization.Get("xuiWorldGenerationWildernessPOIs"), true);
                    GenerateWildernessPOIs();
                }



                //give each lot a new, unique ID
                for (int i = 0; i < lots.Count; i++)
                {
                    // Ids come from the decorator's counter in list order, so town lots get lower
                    // ids than wilderness lots; each lot is then registered with the decorator.
                    lots[i].PrefabInstance.id = GenerationRules.Instance.PrefabDecorator.GetNextId();
                    GenerationRules.Instance.PrefabDecorator.AddPrefab(lots[i].PrefabInstance, false);
                }

                // Set only after every lot is registered, so readers see a complete prefab set
                // once this is true.
                POIsReady = true;

                // Minutes and Seconds are the components of Elapsed, e.g. 75 seconds shows as 1
                // minute and 15 seconds.
                SetMessage(String.Format(Localization.Get("xuiWorldGenerationSocketGenerationFinal"), generationStopwatch.Elapsed.Minutes.ToString(), generationStopwatch.Elapsed.Seconds.ToString()), true);
            }
            catch (Exception e)
            {
                // Abort runs on this thread, whose name is RWG, so it skips waiting for itself
                // before clearing the lists and Instance.
                Log.Error("Error occurred, aborting generation!");
                Log.Error(e.Message);
                Log.Error(e.StackTrace);
                Abort();
                throw;
            }
        }

        /// <summary>
        /// Resetting IsStarted makes IsGenerating and IsFinished false; paths and lots become null,
        /// so GetPaths and GetLots return null until the next run.
        /// </summary>
        public void Cleanup() {
            IsStarted = false;
            isFinished = false;
            paths = null;
            lots = null;
        }

        /// <summary>
        /// Runs three threaded passes and two sequential ones: heights per socket, biomes per
        /// socket, socket objects, then water, density, smoothness and downhill flow, then
        /// radiation; each pass reads what the previous one wrote, so their order matters.
        /// </summary>
        private void InitializeSocketData()
        {
            // Times this method alone; its total is reported in the final message.
            MicroStopwatch socketStopwatch = new MicroStopwatch(true);

            // One height and one biome value per world cell, e.g. 8192 by 8192 entries for an 8192
            // world.
            GenerationRules.Instance.HeightData = new float[GenerationRules.Instance.WorldSize, GenerationRules.Instance.WorldSize];

            GenerationRules.Instance.BiomeData = new byte[GenerationRules.Instance.WorldSize, GenerationRules.Instance.WorldSize];

            // One radiation value per 16 by 16 block of cells, e.g. an 8192 world gives 512 by 512
            // entries.
            GenerationRules.Instance.RadiationData = new byte[Mathf.FloorToInt(GenerationRules.Instance.WorldSize / 16f), Mathf.FloorToInt(GenerationRules.Instance.WorldSize / 16f)];


            //Initialize Sockets
            //Multithreading!

            SocketsLeftToProcess = GenerationRules.Instance.TotalSocketCount;
            // The counter is set before any socket is created, since the wait at the end of the
            // socket phase runs until it drops to zero.
            SocketInfoLock = SocketsLeftToProcess;

            // Leaves two processors free but allows at least two tasks, e.g. 8 processors give 6
            // and 2 processors give 2.
            int maxThreadCount = Mathf.Max(Environment.ProcessorCount - 2, 2);

            int runningDetailThreads = 0;
            // Used on dedicated servers to make the socket-creation limiter check only when the
            // processed count is a multiple of this value, which happens first at zero processed
            // sockets.
            const int chunkTime = 16777216;

            int detailCount = 0;
            // One task per socket, each covering an 8 by 8 block of cells, e.g. a 1024 by 1024
            // socket grid queues 1,048,576 tasks.
            int maxDetailCount = GenerationRules.Instance.Sockets.GetLength(0) * GenerationRules.Instance.Sockets.GetLength(1);

            int lastFullPerc = 0;

            string heightReadout = Localization.Get("xuiWorldGenerationDetailHeightData");

            try
            {


                // Each task fills one socket's block of HeightData, and the completion callback
                // counts it; the loop after the try spins until the count reaches maxDetailCount,
                // so the height grid is complete before biomes start.
                for (int i = 0; i < GenerationRules.Instance.Sockets.GetLength(0); i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.Sockets.GetLength(1); j++)
                    {
                        // Tasks are queued one at a time, and after each one the loop spins while
                        // more than maxThreadCount are running, which bounds how many height tasks
                        // work at once.
                        ThreadManager.AddSingleTask((_taskInfo) =>
                        {
                            int arrayPosX = ((Vector2i)_taskInfo.parameter).x;
                            int arrayPosY = ((Vector2i)_taskInfo.parameter).y;
                            // The counter is shared between worker tasks and the callback, so it
                            // changes atomically; a lost change would leave the limiter waiting.
                            System.Threading.Interlocked.Increment(ref runningDetailThreads);

                            // Socket (i, j) covers cells i*8 to i*8+7 and j*8 to j*8+7, e.g.
                            // socket (3, 5) covers x 24 to 31 and z 40 to 47.
                            for (int k = 0; k < 8; k++)
                            {
                                for (int l = 0; l < 8; l++)
                                {
                                    int x = arrayPosX * 8 + k;
                                    int z = arrayPosY * 8 + l;
                                    // Cells beyond WorldSize are skipped, so a socket grid that
                                    // overhangs the world edge writes nothing for the missing
                                    // cells.
                                    if (x < GenerationRules.Instance.WorldSize && z < GenerationRules.Instance.WorldSize)
                                    {
                                        GenerationRules.Instance.HeightData[x, z] = GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.GetValue(x, z);

                                    }
                                }
                            }

                        }, new Vector2i(i, j), (_taskInfo, _exception) =>
                        {
                            // Runs once per finished task; after all tasks it equals
                            // maxDetailCount and releases the wait loop below.
                            detailCount++;
                            System.Threading.Interlocked.Decrement(ref runningDetailThreads);
                            // Percentage of tasks done, floored, e.g. 524,288 of 1,048,576 gives
                            // 50.
                            int perc = Mathf.FloorToInt((detailCount / (float)maxDetailCount) * 100);
                            // Updates the UI every time, but logs only on a verbose dedicated
                            // server and only when the floored percentage changes, so the log gets
                            // at most about one line per percent.
                            GenerationManager.Instance.SetMessage(String.Format(heightReadout, perc), GenerationRules.Instance.DediVerbose && GameManager.IsDedicatedServer && lastFullPerc != perc);
                            lastFullPerc = perc;

                        }, true, true);

                        //multi-thread limiter
                        while(runningDetailThreads > maxThreadCount)
                        {

                        }
                    }
                }



            }
            catch(Exception e)
            {
                // A failure while queuing is logged and the count is forced to the total, so the
                // wait below ends instead of spinning on tasks that were never queued.
                Log.Error(e.Message);
                Log.Error(e.StackTrace);
                detailCount = maxDetailCount;
            }
            // Spins until every height task has reported; the biome pass and socket creation both
            // read HeightData, so they must not start earlier.
            while (detailCount < maxDetailCount)
            {

            }

            // The terrain generator's caches are cleared only after the wait, since running height
            // tasks still call GetValue until then.
            GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.ClearCaches();



            // Forces a collection after the cache clear so its memory is reclaimed before the
            // biome pass allocates.
            GC.Collect();

            int runningBiomeThreads = 0;



            int biomeDetailCount = 0;

            int lastBiomePerc = 0;

            string biomeReadout = Localization.Get("xuiWorldGenerationDetailBiomeData");

            try
            {
                for (int i = 0; i < GenerationRules.Instance.Sockets.GetLength(0); i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.Sockets.GetLength(1); j++)
                    {
                        // Same scheduling as the height pass, one task per socket and the same
                        // limiter, but each task writes BiomeData for its 8 by 8 block.
                        ThreadManager.AddSingleTask((_taskInfo) =>
                        {
                            int arrayPosX = ((Vector2i)_taskInfo.parameter).x;
                            int arrayPosY = ((Vector2i)_taskInfo.parameter).y;
                            System.Threading.Interlocked.Increment(ref runningBiomeThreads);

                            for (int k = 0; k < 8; k++)
                            {
                                for (int l = 0; l < 8; l++)
                                {
                                    // Same block mapping and world-edge guard as the height pass.
                                    int x = arrayPosX * 8 + k;
                                    int z = arrayPosY * 8 + l;
                                    if (x < GenerationRules.Instance.WorldSize && z < GenerationRules.Instance.WorldSize)
                                    {

                                        //Biome data
                                        GenerationRules.Instance.BiomeData[x, z] = (byte)GenerationRules.Instance.RuleInstance.CurrentBiomeGenerator.GetValue(x, z, 1);

                                    }
                                }
                            }

                        }, new Vector2i(i, j), (_taskInfo, _exception) =>
                        {
                            // Counts finished biome tasks against the same maxDetailCount, since
                            // both passes queue one task per socket.
                            biomeDetailCount++;
                            System.Threading.Interlocked.Decrement(ref runningBiomeThreads);

                            int perc = Mathf.FloorToInt((biomeDetailCount / (float)maxDetailCount) * 100);
                            GenerationManager.Instance.SetMessage(String.Format(biomeReadout, perc), GenerationRules.Instance.DediVerbose && GameManager.IsDedicatedServer && lastBiomePerc != perc);
                            lastBiomePerc = perc;

                        }, true, true);

                        //multi-thread limiter
                        while (runningBiomeThreads > maxThreadCount)
                        {

                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                Log.Error(e.StackTrace);
                // As in the height pass, a queuing failure forces the count to the total so the
                // wait ends.
                biomeDetailCount = maxDetailCount;
            }
            // Spins until every biome task has reported, so BiomeData is complete before the
            // stamps and the generator caches are released.
            while (biomeDetailCount < maxDetailCount)
            {

            }

            // Biome caches and the stamps loaded by Generate are released here because no later
            // step samples the generators again.
            GenerationRules.Instance.RuleInstance.CurrentBiomeGenerator.ClearCaches();
            StampManager.UnloadStamps();

            GC.Collect();

            //Initialize first sockets

            try
            {

                // Creates every socket object; the third constructor argument is true, and the
                // wait at the end of this block ends only once SocketsLeftToProcess has fallen
                // from TotalSocketCount to zero.
                for (int i = 0; i < GenerationRules.Instance.Sockets.GetLength(0); i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.Sockets.GetLength(1); j++)
                    {
                        GenerationRules.Instance.Sockets[i, j] = new Socket(i, j, true);
                        // Clients check the thread limit after every socket; dedicated servers
                        // check only when the processed count is a multiple of chunkTime.
                        if (!GameManager.IsDedicatedServer || ((GenerationRules.Instance.TotalSocketCount - SocketsLeftToProcess) % chunkTime) == 0)
                        {
                            // Spins while RunningSocketThreads exceeds the same maxThreadCount
                            // used by the height and biome passes.
                            while (RunningSocketThreads > maxThreadCount)
                            {
                                //wait for threads to clear
                            }
                        }
                    }
                }

                //wait for Sockets to finish initializing
                while (SocketsLeftToProcess > 0)
                {
                }

            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                Log.Error(e.StackTrace);
                // Unlike the height and biome passes, a failure here is rethrown, so GenerateWorld
                // aborts the run.
                throw;
            }

            GC.Collect();






            // Counts visited sockets for the water progress message shown at most every two
            // seconds below.
            float smoothingCounter = 0;
            MicroStopwatch debugStopWatch = new MicroStopwatch(true);
            string waterReadout = Localization.Get("xuiWorldGenerationWater");
            for (int i = 0; i < GenerationRules.Instance.Sockets.GetLength(0); i++)
            {
                for (int j = 0; j < GenerationRules.Instance.Sockets.GetLength(1); j++)
                {
                    smoothingCounter++;
                    // Reports progress at most once per two seconds, e.g. 262,144 of 1,048,576
                    // sockets shows 25.
                    if (debugStopWatch.ElapsedMilliseconds >= 2000)
                    {
                        debugStopWatch.ResetAndRestart();
                        Instance.SetMessage(String.Format(waterReadout, Mathf.FloorToInt(smoothingCounter / (GenerationRules.Instance.Sockets.GetLength(0) * GenerationRules.Instance.Sockets.GetLength(1)) * 100)), true);
                    }

                    Socket s = GenerationRules.Instance.Sockets[i, j];
                    // Maps noise in -1 to 1 onto 0 to 255, e.g. a sample of 0 gives 0.5 and then
                    // byte 127.
                    s.PopulationDensity = (byte)(Mathf.Clamp01((((float)populationDensityMap.GetValue(i, 0, j)) + 1) / 2f) * 255f);

                    // Adds 64 and clamps, so density ends between 64 and 255, e.g. 127 becomes 191
                    // and 230 becomes 255.
                    s.PopulationDensity = (byte)Mathf.Clamp(s.PopulationDensity + 64, 0, 255);

                    // Reset so a socket with no lower neighbour keeps a zero flow vector.
                    s.DownhillFlowVector = Vector2i.zero;
                    int heightSameAsCount = 0;
                    int heightSameAsCountTotal = 0;

                    bool waterCheck = false;

                    // Any one of the socket's 64 cells whose floored height is at or below the
                    // water level marks the socket as water, e.g. a height of 12.7 with water
                    // level 12 floors to 12 and counts.
                    for (int k = 0; k < 8; k++)
                    {
                        for (int l = 0; l < 8; l++)
                        {
                            int x = i * 8 + k;
                            int z = j * 8 + l;
                            if (Mathf.FloorToInt(GenerationRules.Instance.HeightData[x, z]) <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                            {
                                waterCheck = true;
                                break;
                            }
                        }
                    }


                    // A water socket gets smoothness 0 and the terrain generator's water level;
                    // the smoothness formula below is skipped for it.
                    if (waterCheck)
                    {
                        s.AddFlag(Socket.TypeFlags.Water);
                        s.Smoothness = 0;
                        s.WaterLevel = (byte)GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel;
                    }

                    //calculate smoothness and downhill vector
                    Vector2i downhillSum = Vector2i.zero;
                    int neighborCount = 0;
                    // Loops over the eight neighbour directions by index; GetNeighborSocket
                    // reports false where the neighbour is missing, and such directions are
                    // skipped.
                    for (int k = 0; k < Socket.NeighborsEightWay.Count; k++)
                    {
                        Socket s2;
                        if (s.GetNeighborSocket((Socket.DirEightWay)k, out s2))
                        {

                            // Lower neighbours add their direction offset and are counted, so the
                            // averaged sum points downhill.
                            if (s2.Height < s.Height)
                            {
                                downhillSum += Socket.NeighborsEightWay[k];
                                neighborCount++;
                            }

                            // Water neighbours are left out of both counts, so smoothness measures
                            // only land neighbours.
                            if (!s2.HasFlag(Socket.TypeFlags.Water))
                            {
                                if (Mathf.Abs(s.Height - s2.Height) <= 1)
                                {
                                    heightSameAsCount++;
                                }

                                heightSameAsCountTotal++;
                            }


                        }
                    }

                    // Integer division averages the offsets, e.g. lower neighbours at (1, 0) and
                    // (1, 1) sum to (2, 1) and give (1, 0).
                    if (neighborCount > 0)
                    {
                        s.DownhillFlowVector = new Vector2i(downhillSum.x / neighborCount, downhillSum.y / neighborCount);
                    }

                    // Fraction of land neighbours within 1 height unit, scaled to 0-255; 6 of 8
                    // gives 191. Water keeps 0, and so does land with no land neighbours.
                    if (!waterCheck && heightSameAsCountTotal > 0)
                        s.Smoothness = (byte)((heightSameAsCount / (float)(heightSameAsCountTotal)) * 255f);
                }
            }

            //calculate radiation data for each chunk

            if (GenerationRules.Instance.GenerateBiomes)
            {
                // Each radiation entry covers a 16 by 16 block; blocks default to 0, and a block
                // within 10 of any edge becomes 3 when it has no socket or its socket is water.
                for (int i = 0; i < GenerationRules.Instance.RadiationData.GetLength(0); i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.RadiationData.GetLength(1); j++)
                    {
                        GenerationRules.Instance.RadiationData[i, j] = 0;

                        Socket s;

                        // Looks up the socket under the block's first cell, e.g. block (3, 4)
                        // tests world cell (48, 64).
                        GenerationRules.Instance.TryGetSocketByWorldPos(i * 16, j * 16, out s, false);

                        // A missing socket is treated like water: near an edge it gets radiation
                        // 3, elsewhere 0.
                        if (s == null)
                        {
                            // With a 512-wide array, indices 0 to 9 and 503 to 511 count as edge
                            // rows; the j test uses GetLength(0) as well, which equals
                            // GetLength(1) here because both sides are WorldSize/16.
                            if (i < 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }
                            else if (i > GenerationRules.Instance.RadiationData.GetLength(0) - 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }

                            if (j < 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }
                            else if (j > GenerationRules.Instance.RadiationData.GetLength(0) - 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }
                        }
                        else if (s.HasFlag(Socket.TypeFlags.Water))
                        {
                            // Water near the edge gets the same value 3 as a missing socket; land
                            // sockets keep 0.
                            if (i < 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }
                            else if (i > GenerationRules.Instance.RadiationData.GetLength(0) - 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }

                            if (j < 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }
                            else if (j > GenerationRules.Instance.RadiationData.GetLength(0) - 10)
                            {
                                GenerationRules.Instance.RadiationData[i, j] = 3;
                            }

                        }
                    }

                }
            }

            // Stopped here so the reported time excludes nothing of this method's passes.
            socketStopwatch.Stop();

            // TotalMinutes is cast to int so runs past an hour still show the full minute count,
            // e.g. 75 minutes shows as 75.
            SetMessage(String.Format(Localization.Get("xuiWorldGenerationSocketGenerationFinal"), (int)socketStopwatch.Elapsed.TotalMinutes, socketStopwatch.Elapsed.Seconds), true);
        }

        /// <summary>
        /// Builds two interstates, one crossing the grid along each axis, from endpoints on flat
        /// land near the centre lines, then joins the four endpoints in a loop; the eight paths
        /// become the first entries of paths and highways.
        /// </summary>
        private void GenerateInterstates()
        {
            // Stopped at the end; its elapsed time is not reported.
            MicroStopwatch pathStopwatch = new MicroStopwatch(true);

            //Create interstates
            RandomNumberGenerator r = GenerationRules.Instance.Random;



            // Smoothness above 160 needs at least 6 of 8 land neighbours within one height unit,
            // since 5 of 8 gives 159 and 6 of 8 gives 191.
            const int flatterThreshold = 160;

            // Socket grid dimensions; index 0 is x and index 1 is z, matching Sockets[x, z].
            int xlength = GenerationRules.Instance.Sockets.GetLength(0);
            int zlength = GenerationRules.Instance.Sockets.GetLength(1);

            // Default endpoints at a random 25 to 75 percent across, 20 sockets in from opposite
            // edges; they are kept only if the search below finds no smooth enough socket.
            Vector2i InterstateTopStart = new Vector2i((int)(r.NextFloat(.25f, .75f) * xlength), zlength - radiationBorderInSockets);
            // The random draw order is fixed, so the same seed gives the same defaults.
            Vector2i InterstateTopEnd = new Vector2i((int)(r.NextFloat(.25f, .75f) * xlength), radiationBorderInSockets);
            //Orient correctly
            bool found = false;
            // Walks rows from z = 0 upward and, in each row, columns within 50 of the centre; the
            // first socket smoother than the threshold becomes the start.
            for (int i = 0; i < GenerationRules.Instance.Sockets.GetLength(1); i++)
            {
                // With 1024 columns this tests columns 462 to 562, so the grid must be wider than
                // 100 sockets for these indices to stay inside it.
                for (int j = GenerationRules.Instance.Sockets.GetLength(0) / 2 - MaxRunningSocketThreads; j <= GenerationRules.Instance.Sockets.GetLength(0) / 2 + MaxRunningSocketThreads; j++)
                {
                    if (GenerationRules.Instance.Sockets[j, i].Smoothness > flatterThreshold)
                    {
                        InterstateTopStart = new Vector2i(j, i);
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
            found = false;

            // Same band of columns, but walking rows from the far edge downward, so the end is the
            // smooth socket nearest the opposite side.
            for (int i = GenerationRules.Instance.Sockets.GetLength(1) - 1; i >= 0; i--)
            {
                for (int j = GenerationRules.Instance.Sockets.GetLength(0) / 2 - MaxRunningSocketThreads; j <= GenerationRules.Instance.Sockets.GetLength(0) / 2 + MaxRunningSocketThreads; j++)
                {
                    if (GenerationRules.Instance.Sockets[j, i].Smoothness > flatterThreshold)
                    {
                        InterstateTopEnd = new Vector2i(j, i);
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }

            // left to right

            Vector2i InterstateRightStart = new Vector2i(xlength - radiationBorderInSockets, (int)(r.NextFloat(.25f, .75f) * zlength));
            // Default endpoints for the second interstate, set 20 sockets in from the left and
            // right edges at a random 25 to 75 percent along z.
            Vector2i InterstateRightEnd = new Vector2i(radiationBorderInSockets, (int)(r.NextFloat(.25f, .75f) * zlength));

            found = false;
            // Mirrors the first search with the axes swapped: columns from x = 0 upward, rows
            // within 50 of the centre.
            for (int i = 0; i < GenerationRules.Instance.Sockets.GetLength(0); i++)
            {
                for (int j = GenerationRules.Instance.Sockets.GetLength(1) / 2 - MaxRunningSocketThreads; j <= GenerationRules.Instance.Sockets.GetLength(1) / 2 + MaxRunningSocketThreads; j++)
                {
                    if (GenerationRules.Instance.Sockets[i, j].Smoothness > flatterThreshold)
                    {
                        InterstateRightStart = new Vector2i(i, j);
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }

            found = false;
            // Columns from the far edge downward, so this endpoint is the smooth socket nearest
            // the opposite side.
            for (int i = GenerationRules.Instance.Sockets.GetLength(0) - 1; i >= 0; i--)
            {
                for (int j = GenerationRules.Instance.Sockets.GetLength(1) / 2 - MaxRunningSocketThreads; j <= GenerationRules.Instance.Sockets.GetLength(1) / 2 + MaxRunningSocketThreads; j++)
                {
                    if (GenerationRules.Instance.Sockets[i, j].Smoothness > flatterThreshold)
                    {
                        InterstateRightEnd = new Vector2i(i, j);
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }

            // The found or default grid indices are resolved to the socket objects that the Path
            // constructor takes.
            Socket topStart = GenerationRules.Instance.Sockets[InterstateTopStart.x, InterstateTopStart.y];

            Socket topEnd = GenerationRules.Instance.Sockets[InterstateTopEnd.x, InterstateTopEnd.y];


            // Despite the Right in the vector names, these sockets are named left; they are the
            // endpoints of the second interstate.
            Socket leftStart = GenerationRules.Instance.Sockets[InterstateRightStart.x, InterstateRightStart.y];
            Socket leftEnd = GenerationRules.Instance.Sockets[InterstateRightEnd.x, InterstateRightEnd.y];

            //Two-way
            paths.Add(new Path(topStart, topEnd, 4, Socket.TypeFlags.Highway));
            // Each interstate is added in both directions, with width 4 and the Highway flag.
            paths.Add(new Path(leftStart, leftEnd, 4, Socket.TypeFlags.Highway));
            paths.Add(new Path(topEnd, topStart, 4, Socket.TypeFlags.Highway));
            paths.Add(new Path(leftEnd, leftStart, 4, Socket.TypeFlags.Highway));

            //Create all cross connects
            paths.Add(new Path(topStart, leftStart, 4, Socket.TypeFlags.Highway));
            // The cross connects join start to start and end to end in a closed loop: topStart,
            // leftStart, topEnd, leftEnd and back.
            paths.Add(new Path(leftStart, topEnd, 4, Socket.TypeFlags.Highway));
            paths.Add(new Path(topEnd, leftEnd, 4, Socket.TypeFlags.Highway));
            paths.Add(new Path(leftEnd, topStart, 4, Socket.TypeFlags.Highway));

            // At this point paths holds only the eight interstate paths, so highways receives
            // exactly these.
            highways.AddRange(paths);

            pathStopwatch.Stop();

        }

        //Creates country roads branching off the highways and picks player spawns along them
        private void GenerateCountryRoads()
        {
            //Neighbors
            Vector2i neighbor = Vector2i.zero;

            //Road width
            const int width = 2;

            // Placeholder; the value is redrawn for every highway socket inside the loop below.
            int playerRoadMax = 200;

            // Sockets skipped after each branch point, scaled to world size, e.g. 40 for an 8192
            // world and 20 for a 4096 world.
            int playerRoadSpacing = Mathf.RoundToInt(40f * (GenerationRules.Instance.WorldSize / 8192f));

            //Maximum number of player spawns
            int playerSpawnsLeft = Mathf.CeilToInt(GenerationRules.Instance.WorldSize * 0.0057f);

            //Generate Player Spawn Locations
            GenerationRules.Instance.PlayerSpawns = new List<GenerationRules.PlayerSpawn>();


            // Walks every highway socket except the last, since the direction to the next socket
            // decides which way the branch roads run.
            for (int i = 0; i < highways.Count; i++)
            {
                for (int j = 0; j < (highways[i].SocketPath.Count - 1); j++)
                {
                    //Between 80 and 100, but exclusive on latter.
                    playerRoadMax = Mathf.FloorToInt(GenerationRules.Instance.Random.Range(80, 100) * (GenerationRules.Instance.WorldSize / 8192f));

                    //Within bounds and not on streets, hubs, lots, bridges or water.
                    if (highways[i].SocketPath[j].IndexX >= MaxRunningSocketThreads && highways[i].SocketPath[j].IndexX < GenerationRules.Instance.Sockets.GetLength(0) - MaxRunningSocketThreads
                        && highways[i].SocketPath[j].IndexY >= MaxRunningSocketThreads && highways[i].SocketPath[j].IndexY < GenerationRules.Instance.Sockets.GetLength(1) - MaxRunningSocketThreads
                        && !highways[i].SocketPath[j].HasFlag(Socket.TypeFlags.Street) && !highways[i].SocketPath[j].HasFlag(Socket.TypeFlags.Hub) && !highways[i].SocketPath[j].HasFlag(Socket.TypeFlags.Lot) && !highways[i].SocketPath[j].HasFlag(Socket.TypeFlags.Bridge) && !highways[i].SocketPath[j].HasFlag(Socket.TypeFlags.Water))
                    {
                        //Neighbor
                        neighbor = highways[i].SocketPath[j + 1].Index - highways[i].SocketPath[j].Index;
                        // Branches run perpendicular to the highway: a step along x sends branches
                        // up and down z, a step along z sends them along x, and each end is
                        // clamped to stay 50 sockets from the edge, e.g. from z 900 with reach 90
                        // on a 1024 grid the far end is z 974.
                        if (neighbor.x != 0 && neighbor.y == 0)
                        {
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[highways[i].SocketPath[j].IndexX, Mathf.Min(GenerationRules.Instance.Sockets.GetLength(1) - MaxRunningSocketThreads, highways[i].SocketPath[j].IndexY + playerRoadMax)], width, Socket.TypeFlags.Country));
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[highways[i].SocketPath[j].IndexX, Mathf.Max(MaxRunningSocketThreads, highways[i].SocketPath[j].IndexY - playerRoadMax)], width, Socket.TypeFlags.Country));
                        }
                        else if (neighbor.y != 0 && neighbor.x == 0)
                        {
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[Mathf.Min(GenerationRules.Instance.Sockets.GetLength(0) - MaxRunningSocketThreads, highways[i].SocketPath[j].IndexX + playerRoadMax), highways[i].SocketPath[j].IndexY], width, Socket.TypeFlags.Country));
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[Mathf.Max(MaxRunningSocketThreads, highways[i].SocketPath[j].IndexX - playerRoadMax), highways[i].SocketPath[j].IndexY], width, Socket.TypeFlags.Country));
                        }
                        else if ((neighbor.y > 0 && neighbor.x > 0) || (neighbor.y < 0 && neighbor.x < 0))
                        {
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[Mathf.Max(MaxRunningSocketThreads, highways[i].SocketPath[j].IndexX - playerRoadMax), Mathf.Min(GenerationRules.Instance.Sockets.GetLength(1) - MaxRunningSocketThreads, highways[i].SocketPath[j].IndexY + playerRoadMax)], width, Socket.TypeFlags.Country));
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[Mathf.Min(GenerationRules.Instance.Sockets.GetLength(0) - MaxRunningSocketThreads, highways[i].SocketPath[j].IndexX + playerRoadMax), Mathf.Max(MaxRunningSocketThreads, highways[i].SocketPath[j].IndexY - playerRoadMax)], width, Socket.TypeFlags.Country));
                        }
                        else if ((neighbor.y < 0 && neighbor.x > 0) || (neighbor.y > 0 && neighbor.x < 0))
                        {
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[Mathf.Min(GenerationRules.Instance.Sockets.GetLength(0) - MaxRunningSocketThreads, highways[i].SocketPath[j].IndexX + playerRoadMax), Mathf.Min(GenerationRules.Instance.Sockets.GetLength(1) - MaxRunningSocketThreads, highways[i].SocketPath[j].IndexY + playerRoadMax)], width, Socket.TypeFlags.Country));
                            countryRoads.Add(new Path(highways[i].SocketPath[j], GenerationRules.Instance.Sockets[Mathf.Max(MaxRunningSocketThreads, highways[i].SocketPath[j].IndexX - playerRoadMax), Mathf.Max(MaxRunningSocketThreads, highways[i].SocketPath[j].IndexY - playerRoadMax)], width, Socket.TypeFlags.Country));
                        }
                        // Spawns are considered only more than 100 sockets from every edge, inside
                        // the 50-socket band the branch test already requires.
                        if (highways[i].SocketPath[j].IndexX > 100 && highways[i].SocketPath[j].IndexX < GenerationRules.Instance.Sockets.GetLength(0) - 100 && highways[i].SocketPath[j].IndexY > 100 && highways[i].SocketPath[j].IndexY < GenerationRules.Instance.Sockets.GetLength(1) - 100)
                        {
                            //If the current index is within bounds.
                            if (playerSpawnsLeft > 0 && GenerationRules.Instance.Random.Range(0, 1f) > .5f && highways[i].SocketPath[j].Biome == PINE_FOREST)
                            {
                                playerSpawnsLeft--;
                                // Each spawn uses the socket's Area position and height with a
                                // random rotation; at most CeilToInt(WorldSize × 0.0057) spawns
                                // are made, e.g. 47 for an 8192 world.
                                GenerationRules.Instance.PlayerSpawns.Add(new GenerationRules.PlayerSpawn(new Vector3(highways[i].SocketPath[j].Area.x, highways[i].SocketPath[j].Height, highways[i].SocketPath[j].Area.y), GenerationRules.Instance.Random.Range(0, 360)));
                            }
                        }

                        // Together with the loop's own increment this skips playerRoadSpacing + 1
                        // sockets after each branch point, e.g. 41 for an 8192 world.
                        j += playerRoadSpacing;
                    }
                }
            }


            // Country roads join paths so they are drawn on the road map; countryRoads keeps its
            // own list for the POI walk.
            paths.AddRange(countryRoads);
        }


        /// <summary>
        /// Creates Points of Interest in the wilderness. Points of Interest should not be placed on major roads, towns, and other dense areas.
        /// </summary>
        private void GenerateWildernessPOIs()
        {
            //Neighbors
            Vector2i neighbor = Vector2i.zero;

            // Country-road sockets closer than 100 to any edge get no POIs, though the walk still
            // steps past them.
            int edgeMargin = 100;
            int ix;
            int step = 10;
            // Country roads are built here, so they depend on highways already holding interstate
            // and town highway paths.
            GenerateCountryRoads();
            WorldGenerationEngine.Utils.XUtils.Shuffle(GenerationRules.Instance.Seed, ref countryRoads);

            // Walks each shuffled road from its second socket, stopping before the last because
            // the next socket decides the road's direction.
            for (int i = 0; i < countryRoads.Count; i++)
            {
                ix = 1;

                // ix advances by step, which is 10 unless a placed lot makes it larger.
                while (ix < countryRoads[i].SocketPath.Count - 1)
                {

                    // Reset for each position, so a gap forced by a large lot does not carry over
                    // to the next stop.
                    step = 10;

                    // Skips positions within 100 of an edge and sockets already used by streets,
                    // bridges or hubs.
                    if (countryRoads[i].SocketPath[ix].IndexX >= edgeMargin && countryRoads[i].SocketPath[ix].IndexX < GenerationRules.Instance.Sockets.GetLength(0) - edgeMargin
                        && countryRoads[i].SocketPath[ix].IndexY >= edgeMargin && countryRoads[i].SocketPath[ix].IndexY < GenerationRules.Instance.Sockets.GetLength(1) - edgeMargin
                        && !countryRoads[i].SocketPath[ix].HasFlag(Socket.TypeFlags.Street) && !countryRoads[i].SocketPath[ix].HasFlag(Socket.TypeFlags.Bridge) && !countryRoads[i].SocketPath[ix].HasFlag(Socket.TypeFlags.Hub))
                    {
                        Lot lot;

                        // The offset to the next socket gives the road's direction, which chooses
                        // where lots go and which way they face.
                        neighbor = countryRoads[i].SocketPath[ix + 1].Index - countryRoads[i].SocketPath[ix].Index;
                        int height = Mathf.CeilToInt(countryRoads[i].SocketPath[ix].Height);
                        // On a straight road, one lot is tried two sockets to each side, facing
                        // opposite ways, e.g. rotation 2 above the road and 0 below it.
                        if (neighbor.x != 0 && neighbor.y == 0)
                        {
                            lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX, countryRoads[i].SocketPath[ix].IndexY + 2], GenerationRules.Instance.Seed, null, 2, "wilderness", "", true, height);

                            if (lot != null)
                            {
                                // The step grows to five times the lot's extent, e.g. a lot 6
                                // sockets wide moves the walk 30 sockets on.
                                step = lot.SizeInSockets.x * 5;
                                lots.Add(lot);
                                wildernessPOIs.Add(lot);
                            }
                            //Second lot facing the other way on the opposite side of the road.
                            lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX, countryRoads[i].SocketPath[ix].IndexY - 2], GenerationRules.Instance.Seed, null, 0, "wilderness", "", true, height);
                            if (lot != null)
                            {
                                step = Mathf.Max(step, lot.SizeInSockets.x * 5);
                                lots.Add(lot);
                                wildernessPOIs.Add(lot);
                            }


                        }
                        else if (neighbor.y != 0 && neighbor.x == 0)
                        {
                            // For a road running along z, lots are tried two sockets to each side
                            // in x, with rotations 1 and 3.
                            lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX + 2, countryRoads[i].SocketPath[ix].IndexY], GenerationRules.Instance.Seed, null, 1, "wilderness", "", true, height);
                            if (lot != null)
                            {
                                step = lot.SizeInSockets.y * 5;
                                lots.Add(lot);
                                wildernessPOIs.Add(lot);
                            }

                            //Second lot facing the other way on the opposite side of the road.
                            lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX - 2, countryRoads[i].SocketPath[ix].IndexY], GenerationRules.Instance.Seed, null, 3, "wilderness", "", true, height);
                            if (lot != null)
                            {
                                step = Mathf.Max(step, lot.SizeInSockets.y * 5);
                                lots.Add(lot);
                                wildernessPOIs.Add(lot);
                            }


                        }
                        else if ((neighbor.y > 0 && neighbor.x > 0) || (neighbor.y < 0 && neighbor.x < 0))
                        {
                            // On a diagonal the far side is tried only when the first lot fails,
                            // so at most one lot is placed per diagonal stop.
                            lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX - 2, countryRoads[i].SocketPath[ix].IndexY + 2], GenerationRules.Instance.Seed, null, 2, "wilderness", "", true, height);

                            if (lot != null)
                            {
                                // The step uses the geometric mean of the lot's size, truncated
                                // before scaling, e.g. 3 by 5 gives sqrt 15 = 3.87, then 3, then
                                // 15.
                                step = (int)Mathf.Sqrt(lot.SizeInSockets.x * lot.SizeInSockets.y) * 5;
                                lots.Add(lot);
                                wildernessPOIs.Add(lot);

                                Path pathfinder;
                                // A two-wide gravel driveway is laid along the row just below the
                                // lot's spawn corner, from one socket before it to its far edge.
                                pathfinder = new Path(GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x - 1, lot.SpawnSocketIndex.y - 1], GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x + lot.SizeInSockets.x, lot.SpawnSocketIndex.y - 1], 2, Socket.TypeFlags.GravelDriveway);
                                if (pathfinder != null)
                                    paths.Add(pathfinder);
                            }

                            else
                            {
                                //Second lot facing the other way on the opposite side of the road.
                                lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX + 2, countryRoads[i].SocketPath[ix].IndexY - 2], GenerationRules.Instance.Seed, null, 0, "wilderness", "", true, height);
                                if (lot != null)
                                {
                                    step = Mathf.Max(step, (int)Mathf.Sqrt(lot.SizeInSockets.x * lot.SizeInSockets.y) * 5);
                                    lots.Add(lot);
                                    wildernessPOIs.Add(lot);

                                    Path pathfinder = new Path(GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x - 2, lot.SpawnSocketIndex.y + lot.SizeInSockets.y], GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x + lot.SizeInSockets.x + 1, lot.SpawnSocketIndex.y + lot.SizeInSockets.y], 2, Socket.TypeFlags.GravelDriveway);
                                    if (pathfinder != null)
                                        paths.Add(pathfinder);
                                }
                            }





                        }
                        else if ((neighbor.y < 0 && neighbor.x > 0) || (neighbor.y > 0 && neighbor.x < 0))
                        {
                            // The other diagonal uses the opposite corner offsets, again with one
                            // lot per stop at most.
                            lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX + 2, countryRoads[i].SocketPath[ix].IndexY + 2], GenerationRules.Instance.Seed, null, 2, "wilderness", "", true, height);

                            if (lot != null)
                            {
                                step = (int)Mathf.Sqrt(lot.SizeInSockets.x * lot.SizeInSockets.y) * 5;
                                lots.Add(lot);
                                wildernessPOIs.Add(lot);

                                Path pathfinder = new Path(GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x - 2, lot.SpawnSocketIndex.y - 1], GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x + lot.SizeInSockets.x, lot.SpawnSocketIndex.y - 1], 2, Socket.TypeFlags.GravelDriveway);
                                if (pathfinder != null)
                                    paths.Add(pathfinder);
                            }
                            else
                            {
                                //Second lot facing the other way on the opposite side of the road.
                                lot = SocketUtils.PlaceRandomPOI(GenerationRules.Instance.Sockets[countryRoads[i].SocketPath[ix].IndexX - 2, countryRoads[i].SocketPath[ix].IndexY - 2], GenerationRules.Instance.Seed, null, 0, "wilderness", "", true, height);
                                if (lot != null)
                                {
                                    step = Mathf.Max(step, (int)Mathf.Sqrt(lot.SizeInSockets.x * lot.SizeInSockets.y) * 5);
                                    lots.Add(lot);
                                    wildernessPOIs.Add(lot);

                                    Path pathfinder = new Path(GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x - 1, lot.SpawnSocketIndex.y - 1], GenerationRules.Instance.Sockets[lot.SpawnSocketIndex.x + lot.SizeInSockets.x + 1, lot.SpawnSocketIndex.y - 1], 2, Socket.TypeFlags.GravelDriveway);
                                    if (pathfinder != null)
                                        paths.Add(pathfinder);
                                }
                            }

                        }

                        // Clears the local before ix advances; the next stop starts with no lot.
                        lot = null;


                    }
                    // Where no lot was placed, or the socket failed the checks, the walk moves on
                    // by the default 10.
                    ix += step;
                }
            }

        }

        /// <summary>
        /// Draws random grid indices away from the outer border and retries by recursion until a
        /// socket exists and is not water, street, bridge or lot, so each rejection adds one call
        /// depth.
        /// </summary>
        private Socket pickWildernessPosition()
        {
            int buffer = 1;

            // With buffer 1 the index is drawn from 1 up to the grid size minus one.
            int i = GenerationRules.Instance.Random.NextInt(buffer, GenerationRules.Instance.Sockets.GetLength(0) - buffer);
            int j = GenerationRules.Instance.Random.NextInt(buffer, GenerationRules.Instance.Sockets.GetLength(1) - buffer);
            Socket socket;

            if (!GenerationRules.Instance.TryGetSocketByGridPos(i, j, out socket))
            {
                return pickWildernessPosition();
            }
            if (socket.HasFlag(Socket.TypeFlags.Water))
            {
                return pickWildernessPosition();

            }
            if (socket.HasFlag(Socket.TypeFlags.Street))
            {
                return pickWildernessPosition();
            }
            if (socket.HasFlag(Socket.TypeFlags.Bridge))
            {
                return pickWildernessPosition();
            }
            if (socket.HasFlag(Socket.TypeFlags.Lot))
            {
                return pickWildernessPosition();
            }

            return socket;

        }



        /// <summary>
        /// Returns the live list, not a copy; after Cleanup it is null.
        /// </summary>
        public List<Path> GetPaths()
        {
            return paths;
        }

        public List<Lot> GetLots()
        {
            return lots;
        }

        public List<Path> GetHighways()
        {
            return highways;
        }


        /// <summary>
        /// Picks candidate cells on a coarse 8 by 8 grid over the world, sizes each as city, town
        /// or rural under per-size caps, and keeps builders whose bounds do not touch earlier ones
        /// and whose layout succeeds; afterwards each kept builder adds highways and lots.
        /// </summary>
        private void GenerateTowns()
        {
            MicroStopwatch townsStopWatch = new MicroStopwatch(true);

            // Eight by eight samples of HeightData, one per world eighth, used both to choose
            // cells and as the base height passed to the layout.
            float[,] townHeightMap = new float[8, 8];


            // Caps for a mid-sized world; worlds under 5000 get 1, 2 and 5, worlds over 10000 get
            // 4, 10 and 15.
            int maxCity = 2;
            int maxTown = 5;
            int maxRural = 10;
            if (GenerationRules.Instance.WorldSize < 5000)
            {
                maxCity = 1;
                maxTown = 2;
                maxRural = 5;
            }
            if (GenerationRules.Instance.WorldSize > 10000)
            {
                maxCity = 4;
                maxTown = 10;
                maxRural = 15;
            }

            int cityCount = 0;
            int townCount = 0;
            int ruralCount = 0;



            // Candidate cells in random order; because each cell is inserted at a random index,
            // the order of cells tried below depends on the seed.
            List<Vector2i> locations = new List<Vector2i>();

            //For i = X from recommended data
            for (int i = 0; i < townHeightMap.GetLength(0); i++)
            {
                // Fraction across the grid, e.g. cell 3 of 8 gives 0.375, which samples HeightData
                // at x 3072 in an 8192 world.
                float xPercentAcross = (i / (float)townHeightMap.GetLength(0));

                //For j = Y from recommended data
                for (int j = 0; j < townHeightMap.GetLength(1); j++)
                {
                    float yPercentAcross = (j / (float)townHeightMap.GetLength(1));
                    townHeightMap[i, j] = GenerationRules.Instance.HeightData[Mathf.FloorToInt(xPercentAcross * GenerationRules.Instance.WorldSize), Mathf.FloorToInt(yPercentAcross * GenerationRules.Instance.WorldSize)];

                    // Border cells are sampled but never become candidates, leaving at most 36
                    // inner cells.
                    if (i == 0 || j == 0 || i == townHeightMap.GetLength(0) - 1 || j == townHeightMap.GetLength(1) - 1)
                        continue;

                    //Optional: avoid placing cities in the ocean.
                    if (townHeightMap[i, j] <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel + 4)
                    {
                        // Cells with height at most 4 above water level are skipped.
                        continue;
                    }

                    //Skip locations more than 40 above sea level.
                    if (townHeightMap[i, j] > GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel + 40)
                    {
                        // Cells more than 40 above water level are skipped, so candidates lie in
                        // the band from water level + 4 to water level + 40.
                        continue;
                    }

                    // Insertion at a random index shuffles the list as it grows.
                    locations.Insert(GenerationRules.Instance.Random.NextInt(0, Mathf.Max(0, locations.Count - 1)), new Vector2i(i, j));
                }
            }

            //Checks for proper town spacing
            for (int i = 0; i < locations.Count; i++)
            {
                // x and z are coarse cell indices from 0 to 7, not socket indices.
                int x = locations[i].x;
                int z = locations[i].y;

                // The rule returned here is discarded; the builder below fetches its own rule for
                // the town socket.
                GenerationRules.Instance.CurrentRuleset.GetRandomCellRule(locations[i], GenerationRules.Instance.Seed);

                int cityMax = 1024;
                int townMax = 768;
                int ruralMax = 512;
                // Size in world units between 512 and 1024 decides the tier.
                int townSize = GenerationRules.Instance.Random.NextInt(ruralMax, cityMax);
                bool isCity = false;
                bool isTown = false;
                bool isRural = false;



                // The thresholds are 853.3 and 682.7, e.g. 900 becomes a city, 700 a town and 600
                // is left with no tier flag set.
                if (townSize >= ruralMax + (cityMax - ruralMax) * .66666666f)
                {
                    isCity = true;
                }
                else if (townSize >= ruralMax + (cityMax - ruralMax) * .33333333f)
                {
                    isTown = true;
                }

                // A city over its cap becomes a town of size 768, and a town over its cap becomes
                // rural with size 512, so a full city tier can cascade down to rural.
                if (isCity && cityCount >= maxCity)
                {
                    townSize = townMax;
                    isTown = true;
                    isCity = false;
                }
                // A city demoted above reaches this check as a town, so it can be demoted again.
                if (isTown && townCount >= maxTown)
                {
                    townSize = ruralMax;
                    isTown = false;
                    isRural = true;
                }

                // Only a demoted town has isRural set, so only it is dropped once the rural cap is
                // reached; a location sized below 682.7 reaches the else branch later and still
                // adds to ruralCount.
                if (isRural && ruralCount >= maxRural)
                    continue;

                // Centre of the coarse cell plus up to 128 units of jitter, e.g. cell 3 in an 8192
                // world gives 3072 + 512 = 3584, then ±128.
                int xSample = (x * (GenerationRules.Instance.WorldSize / 8)) + (GenerationRules.Instance.WorldSize / 8 / 2) + GenerationRules.Instance.Random.NextInt(-128, 128);
                int zSample = (z * (GenerationRules.Instance.WorldSize / 8)) + (GenerationRules.Instance.WorldSize / 8 / 2) + GenerationRules.Instance.Random.NextInt(-128, 128);



                Socket townSocket;
                // A sample point with no socket, or on water, is skipped without using up any cap.
                if (!GenerationRules.Instance.TryGetSocketByWorldPos(xSample, zSample, out townSocket, false))
                {
                    continue;
                }
                if (townSocket.HasFlag(Socket.TypeFlags.Water))
                {
                    continue;
                }

                // Name passed to the builder; isTown is tested last, so a demoted city is named
                // town.
                string townName = "rural";
                if (isCity)
                {
                    townName = "city";
                }
                if (isTown)
                {
                    townName = "town";

                }

                //This also gets the ruleset based off valid cells.
                townBuilder = new SocketTownBuilder(townSocket.Index, new Vector2i(townSize / 8, townSize / 8), WorldGenerationRules.Instance.CurrentRuleset.GetRandomCellRule(townSocket.Index, GenerationRules.Instance.Seed).GetRandomHubRule(new Vector2(townSocket.Index.x, townSocket.Index.y), GenerationRules.Instance.Seed), townName);

                // A candidate is rejected if any accepted town contains its centre or overlaps its
                // bounds.
                bool noOverlap = true;

                //Checks for town overlaps.
                for (int k = 0; k < TownBuilders.Count; k++)
                {
                    // The checks stop at the first conflict.
                    if (TownBuilders[k].townBounds.Contains(townBuilder.townBounds.center) || TownBuilders[k].townBounds.Overlaps(townBuilder.townBounds))
                    {
                        noOverlap = false;
                        break;
                    }
                }

                //Generates the town blueprint
                if (noOverlap && townBuilder.GenerateTownLayout(townHeightMap[x, z] + 1))
                {
                    // Caps count only accepted towns; a failed layout or overlap leaves the
                    // counters unchanged.
                    if (isCity)
                        cityCount++;
                    else if (isTown)
                        townCount++;
                    else
                        ruralCount++;

                    // Town paths go into paths at once, while the town highways are added in the
                    // second loop below.
                    TownBuilders.Add(townBuilder);
                    paths.AddRange(townBuilder.getPaths());
                }





                // Collects after each candidate, since rejected builders become garbage at this
                // point.
                System.GC.Collect();
            }

            //NOW, GO INTO THE TOWN BUILDERS TO GENERATE THE LOTS.

            for (int i = 0; i < TownBuilders.Count; i++)
            {
                // Highways are run for each builder only after every town exists, so the roads are
                // built knowing all town layouts.
                List<Path> townHighways = TownBuilders[i].RunHighway();
                paths.AddRange(townHighways);
                // Town highways join highways so GenerateCountryRoads, which runs after this
                // method, can branch from them.
                highways.AddRange(townHighways);

                TownBuilders[i].GenerateLots();
                lots.AddRange(TownBuilders[i].getLots());
                // The entry is nulled once its lots are copied, so TownBuilders keeps its length
                // but holds nulls after this loop.
                TownBuilders[i] = null;
            }

            townsStopWatch.Stop();
        }

        /// <summary>
        /// Reloads the game's XML data synchronously, but only when gameXMLsNeedCleanup is set;
        /// otherwise it does nothing.
        /// </summary>
        private void cleanup()
        {
            if (!this.gameXMLsNeedCleanup)
            {
                return;
            }
            WorldStaticData.Cleanup(null);
            ThreadManager.RunCoroutineSync(WorldStaticData.LoadAllXmlsCo(true, null));
        }

        /// <summary>
        /// Main-thread coroutine that turns the generated data into files under the user's
        /// GeneratedWorlds folder; on clients it yields between stages and at most every two
        /// seconds inside long loops, while on a dedicated server it never yields, so the run
        /// finishes in one call.
        /// </summary>
        public IEnumerator ExportGeneratedWorldData()
        {
            // Every yield in this method is skipped on dedicated servers, so no frame passes
            // between stages there.
            if (!GameManager.IsDedicatedServer)
                yield return null;

            MicroStopwatch generationStopwatchExport = new MicroStopwatch(true);



            // The folder name is the world name, e.g. a world named Alpha is written to
            // GeneratedWorlds/Alpha.
            string _worldpath = GamePrefs.GetString(EnumGamePrefs.UserDataFolder) + "/GeneratedWorlds/" + GenerationRules.Instance.WorldName;
            Directory.CreateDirectory(_worldpath);

            MicroStopwatch stopWatchDisplay = new MicroStopwatch(true);

            string writePercentReadout = "";

            int maxCount;
            int count;


            // Blends heights so terrain under lots and height-pinned sockets matches the socket
            // height; the blend overwrites HeightData in place, cell by cell.
            if (GenerationRules.Instance.GenerateTerrain)
            {
                if (!GameManager.IsDedicatedServer)
                    yield return null;

                // Progress counts cells, e.g. 67,108,864 for an 8192 world.
                maxCount = GenerationRules.Instance.HeightData.GetLength(0) * GenerationRules.Instance.HeightData.GetLength(1);
                count = 1;
                writePercentReadout = Localization.Get("xuiWorldGenerationWritingTerrain");
                for (int i = 0; i < GenerationRules.Instance.HeightData.GetLength(0); i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.HeightData.GetLength(1); j++)
                    {
                        Socket s;
                        // Cells without a socket are left untouched and not counted.
                        if (GenerationRules.Instance.TryGetSocketByWorldPos(i, j, out s, false))
                        {
                            float topLeft;
                            float topRight;
                            float botRight;
                            float botLeft;
                            // Corner values are the own socket and the neighbours at +z, +x+z and
                            // +x; a corner takes the socket's height only if that socket is a lot
                            // or uses socket height, else the cell's own height.
                            if (s.HasFlag(Socket.TypeFlags.Lot) || s.HasFlag(Socket.TypeFlags.UseSocketHeight))
                            {
                                topLeft = s.Height;
                            }
                            else
                            {
                                topLeft = GenerationRules.Instance.HeightData[i, j];

                            }
                            // All four corners start at the cell's own height, so a cell with no
                            // pinned neighbour keeps its height.
                            botLeft = GenerationRules.Instance.HeightData[i, j];
                            botRight = GenerationRules.Instance.HeightData[i, j];
                            topRight = GenerationRules.Instance.HeightData[i, j];


                            Socket s2;
                            // Out-of-grid neighbours keep the cell's own height as their corner
                            // value.
                            if (GenerationRules.Instance.TryGetSocketByGridPos(s.Index.x, s.Index.y + 1, out s2))
                            {
                                if (s2.HasFlag(Socket.TypeFlags.Lot) || s2.HasFlag(Socket.TypeFlags.UseSocketHeight))
                                {
                                    botLeft = s2.Height;
                                }
                            }

                            if (GenerationRules.Instance.TryGetSocketByGridPos(s.Index.x + 1, s.Index.y + 1, out s2))
                            {
                                if (s2.HasFlag(Socket.TypeFlags.Lot) || s2.HasFlag(Socket.TypeFlags.UseSocketHeight))
                                {
                                    botRight = s2.Height;
                                }
                            }

                            if (GenerationRules.Instance.TryGetSocketByGridPos(s.Index.x + 1, s.Index.y, out s2))
                            {
                                if (s2.HasFlag(Socket.TypeFlags.Lot) || s2.HasFlag(Socket.TypeFlags.UseSocketHeight))
                                {
                                    topRight = s2.Height;
                                }
                            }

                            // Fractions within the socket range from 0 to 0.875, e.g. cell 13
                            // gives 5 / 8 = 0.625.
                            GenerationRules.Instance.HeightData[i, j] = WorldGenerationEngine.Utils.XUtils.QuadLerp(topLeft, topRight, botRight, botLeft, Mathf.Clamp01((i % 8) / 8f), Mathf.Clamp01((j % 8) / 8f));

                            count++;
                            // The progress message and the yield happen at most once per two
                            // seconds.
                            if (stopWatchDisplay.ElapsedMilliseconds >= 2000)
                            {
                                stopWatchDisplay.ResetAndRestart();
                                GenerationManager.Instance.SetMessage(String.Format(writePercentReadout, (int)((count / (float)maxCount) * 100)), true);

                                if (!GameManager.IsDedicatedServer)
                                    yield return null;
                            }
                        }
                    }
                }
            }

            // Biome and radiation maps are painted only when biomes are generated.
            if (GenerationRules.Instance.GenerateBiomes)
            {

                //biome map
                if (!GameManager.IsDedicatedServer)
                    yield return null;

                // The count uses width × width, which matches the loop when the map is square.
                count = GenerationRules.Instance.BiomeMap.width * GenerationRules.Instance.BiomeMap.width;
                int pixelCount = 0;
                writePercentReadout = Localization.Get("xuiWorldGenerationWritingBiome");
                for (int i = 0; i < GenerationRules.Instance.BiomeMap.width; i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.BiomeMap.height; j++)
                    {
                        pixelCount++;

                        // Each pixel colour comes from BiomeColors indexed by the biome byte, so
                        // BiomeData must hold valid indices into that table.
                        Color biomeColor = GameUtils.UIntToColor(BiomeDefinition.BiomeColors[GenerationRules.Instance.BiomeData[i, j]], false);
                        GenerationRules.Instance.BiomeMap.SetPixel(i, j, biomeColor);

                        if (stopWatchDisplay.ElapsedMilliseconds >= 2000)
                        {
                            stopWatchDisplay.ResetAndRestart();
                            GenerationManager.Instance.SetMessage(String.Format(writePercentReadout, (int)((pixelCount / (float)count) * 100)), true);

                            if (!GameManager.IsDedicatedServer)
                                yield return null;
                        }
                    }
                }
                // Pixels are painted either way, but the PNG is written only when OutputBiomes is
                // set.
                if (GenerationRules.Instance.OutputBiomes)
                {
                    GenerationRules.Instance.BiomeMap.Apply();
                    byte[] biomePng = GenerationRules.Instance.BiomeMap.EncodeToPNG();
                    File.WriteAllBytes(_worldpath + "/biomes.png", biomePng);
                }

                //radiation map
                if (!GameManager.IsDedicatedServer)
                    yield return null;

                // Radiation uses the same square count as the biome map.
                count = GenerationRules.Instance.RadiationMap.width * GenerationRules.Instance.RadiationMap.width;
                pixelCount = 0;
                writePercentReadout = Localization.Get("xuiWorldGenerationWritingRadiation");
                for (int i = 0; i < GenerationRules.Instance.RadiationMap.width; i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.RadiationMap.height; j++)
                    {
                        pixelCount++;

                        // Values 0 to 3 map to black, green, blue and red; other values leave the
                        // pixel unchanged.
                        if (GenerationRules.Instance.RadiationData[i, j] == 0)
                        {
                            GenerationRules.Instance.RadiationMap.SetPixel(i, j, new Color(0, 0, 0));

                        }
                        else if (GenerationRules.Instance.RadiationData[i, j] == 1)
                        {
                            GenerationRules.Instance.RadiationMap.SetPixel(i, j, new Color(0, 1, 0f));
                        }
                        else if (GenerationRules.Instance.RadiationData[i, j] == 2)
                        {
                            GenerationRules.Instance.RadiationMap.SetPixel(i, j, new Color(0, 0f, 1));

                        }
                        else if (GenerationRules.Instance.RadiationData[i, j] == 3)
                        {
                            GenerationRules.Instance.RadiationMap.SetPixel(i, j, new Color(1f, 0f, 0));

                        }

                        //Paint the radiation zones onto the display texture in 16x16 blocks.
                        for(int k = 0; k < 16; k++)
                        {
                            // Each radiation entry also paints a 16 by 16 block on the display
                            // texture, skipping pixels beyond its size; value 0 paints nothing.
                            for(int l = 0; l < 16; l++)
                            {
                                if((i * 16) + k < GenerationRules.Instance.SplatMap3DisplayTex.width && (j * 16) + l < GenerationRules.Instance.SplatMap3DisplayTex.height)
                                {
                                    if(GenerationRules.Instance.RadiationData[i, j] == 1)
                                    {
                                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel((i * 16) + k, (j * 16) + l , new Color(0, 0, 1, 1));
                                    }
                                    else if (GenerationRules.Instance.RadiationData[i, j] == 2)
                                    {
                                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel((i * 16) + k, (j * 16) + l, new Color(1f, .5f, 0, 1));
                                    }
                                    else if (GenerationRules.Instance.RadiationData[i, j] == 3)
                                    {
                                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel((i * 16) + k, (j * 16) + l, new Color(1, 0f, 0f, 1));
                                    }

                                }
                            }
                        }

                        if (stopWatchDisplay.ElapsedMilliseconds >= 2000)
                        {
                            stopWatchDisplay.ResetAndRestart();
                            GenerationManager.Instance.SetMessage(String.Format(writePercentReadout, (int)((pixelCount / (float)count) * 100)), true);

                            if (!GameManager.IsDedicatedServer)
                                yield return null;
                        }
                    }
                }

                // Unlike the biome map, the radiation PNG is written whenever biomes are
                // generated.
                GenerationRules.Instance.RadiationMap.Apply();
                byte[] radiationPng = GenerationRules.Instance.RadiationMap.EncodeToPNG();
                File.WriteAllBytes(_worldpath + "/radiation.png", radiationPng);
            }





            if (!GameManager.IsDedicatedServer)
                yield return null;

            // A fresh road map for the whole world; each path draws into it, and nonzero entries
            // mark road cells.
            GenerationRules.Instance.SplatMap3Data = new byte[GenerationRules.Instance.WorldSize, GenerationRules.Instance.WorldSize];
            //variable road-widths
            for (int i = 0; i < paths.Count; i++)
            {
                // Paths are drawn in list order, so a later path overwrites values an earlier one
                // wrote on shared cells.
                paths[i].DrawPathToRoadMap();
            }

            // Replaces HeightData with terrain smoothed along the roads that were just drawn, so
            // it must follow the drawing loop.
            GenerationRules.Instance.HeightData = XUtils.SmoothRoadTerrain(5, GenerationRules.Instance.HeightData, GenerationRules.Instance.SplatMap3Data, 4);




            // Counts every world cell for the road map progress message.
            maxCount = GenerationRules.Instance.WorldSize * GenerationRules.Instance.WorldSize;
            count = 1;
            writePercentReadout = Localization.Get("xuiWorldGenerationWritingRoadmap");
            for (int i = 0; i < GenerationRules.Instance.WorldSize; i++)
            {
                for (int j = 0; j < GenerationRules.Instance.WorldSize; j++)
                {
                    Color detailColor = new Color(0, 0, 0, 0);
                    // 0 shows the debug overlays, 1 is asphalt, 2 is gravel, and other values give
                    // a transparent display pixel with no splat colour.
                    switch (GenerationRules.Instance.SplatMap3Data[i, j])
                    {
                        // Non-road cells draw the debug overlay, which also resets the display
                        // pixel to transparent first.
                        case 0:
                            drawDebugOverlayData(i, j);
                            break;
                        case 1:
                            detailColor = GenerationRules.Instance.ASPHALTGROUND;
                            GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(i, j, new Color(0.0f, 0.0f, 0.0f, 1f));
                            break;
                        case 2:
                            detailColor = GenerationRules.Instance.GRAVELGROUND;
                            GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(i, j, new Color(0.5f, 0.5f, 0.5f, 1f));
                            break;
                        default:
                            GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(i, j, new Color(0, 0, 0, 0f));
                            break;
                    }

                    // detailColor stays fully transparent for non-road cells and unknown values.
                    GenerationRules.Instance.SplatMap3.SetPixel(i, j, detailColor);

                    Socket s;
                    // Cells whose socket and own height are both at or below water level get a
                    // blue display pixel, overriding road and overlay colours.
                    if (GenerationRules.Instance.TryGetSocketByWorldPos(i, j, out s, false))
                    {
                        if (s.Height <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel && GenerationRules.Instance.HeightData[i, j] <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel)
                            GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(i, j, new Color(0, 0, 1, 1));
                    }
                    count++;
                    if (stopWatchDisplay.ElapsedMilliseconds >= 2000)
                    {
                        stopWatchDisplay.ResetAndRestart();
                        GenerationManager.Instance.SetMessage(String.Format(writePercentReadout, (int)((count / (float)maxCount) * 100)), true);

                        if (!GameManager.IsDedicatedServer)
                            yield return null;
                    }
                }
            }

            if (!GameManager.IsDedicatedServer)
                yield return null;

            // Textures are applied only after every pixel is set.
            GenerationRules.Instance.SplatMap3.Apply();
            GenerationRules.Instance.SplatMap3DisplayTex.Apply();

            GenerationRules.Instance.TerrainMap.Apply();
            // Writes the splat map either as TGA or as PNG, depending on SplatMap3AsTGA.
            if (GenerationRules.Instance.SplatMap3AsTGA)
            {
                GenerationRules.Instance.SplatMap3.EncodeToPNG();
                global::Utils.SaveTextureAsTGA(GenerationRules.Instance.SplatMap3, _worldpath + "/splat3.tga");
            }
            else
                File.WriteAllBytes(_worldpath + "/splat3.png", GenerationRules.Instance.SplatMap3.EncodeToPNG());

            // Height files, the socket map and the water sources are produced only when terrain
            // output is on.
            if (GenerationRules.Instance.OutputTerrain)
            {
                if (!GameManager.IsDedicatedServer)
                    yield return null;

                // Flattened copy in row order, index i + j × width, e.g. width 8192, i 3, j 2
                // gives 16387.
                float[] heightDataCopy = new float[GenerationRules.Instance.HeightData.GetLength(0) * GenerationRules.Instance.HeightData.GetLength(1)];
                count = GenerationRules.Instance.HeightData.GetLength(0) * GenerationRules.Instance.HeightData.GetLength(1);
                int pixelCount = 1;
                writePercentReadout = Localization.Get("xuiWorldGenerationWritingTerrainToFile");
                for (int i = 0; i < GenerationRules.Instance.HeightData.GetLength(0); i++)
                {
                    for (int j = 0; j < GenerationRules.Instance.HeightData.GetLength(1); j++)
                    {
                        // The raw copy is filled only when raw export is on; otherwise the array
                        // stays zero and is not written.
                        if (GenerationRules.Instance.ExportRawHeightmap)
                        {
                            heightDataCopy[i + (j * GenerationRules.Instance.HeightData.GetLength(0))] = GenerationRules.Instance.HeightData[i, j];
                        }

                        if (GenerationRules.Instance.ExportPNGHeightmap)
                        {
                            // Heights map onto greyscale by dividing by 255, e.g. height 51 gives
                            // 0.2.
                            float color = GenerationRules.Instance.HeightData[i, j] / 255f;
                            GenerationRules.Instance.TerrainMap.SetPixel(i, j, new UnityEngine.Color(color, color, color));
                        }

                        pixelCount++;

                        if (stopWatchDisplay.ElapsedMilliseconds >= 2000)
                        {
                            stopWatchDisplay.ResetAndRestart();
                            GenerationManager.Instance.SetMessage(String.Format(writePercentReadout, (int)((pixelCount / (float)count) * 100)), true);

                            if (!GameManager.IsDedicatedServer)
                                yield return null;
                        }
                    }
                }



                if (!GameManager.IsDedicatedServer)
                    yield return null;


                // One pixel per socket with its height as grey; it is built and applied here.
                Texture2D socketMap = new Texture2D(GenerationRules.Instance.Sockets.GetLength(0), GenerationRules.Instance.Sockets.GetLength(1));
                // Water sources are rebuilt from scratch, so this pass replaces any earlier list.
                GenerationRules.Instance.WaterSources.Clear();
                bool addWaterSource = false;
                // A socket becomes a water source if any of its 64 cells floors to at most water
                // level + 2.
                for (int x = 0; x < GenerationRules.Instance.Sockets.GetLength(0); x++)
                {
                    for (int z = 0; z < GenerationRules.Instance.Sockets.GetLength(1); z++)
                    {
                        addWaterSource = false;
                        socketMap.SetPixel(x, z, new UnityEngine.Color(GenerationRules.Instance.Sockets[x, z].Height / 255f, GenerationRules.Instance.Sockets[x, z].Height / 255f, GenerationRules.Instance.Sockets[x, z].Height / 255f));

                        for (int k = 0; k < 8; k++)
                        {
                            for (int l = 0; l < 8; l++)
                            {
                                int realx = x * 8 + k;
                                int realz = z * 8 + l;
                                {
                                    // This test reads HeightData after road smoothing, so roads
                                    // can change which sockets qualify.
                                    if (Mathf.FloorToInt(GenerationRules.Instance.HeightData[realx, realz]) <= GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel + 2)
                                    {
                                        addWaterSource = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (addWaterSource)
                        {
                            // Coordinates are shifted by half the world size so the map centre is
                            // 0, and bounds are padded by 8, e.g. Area min x 800 in an 8192 world
                            // gives minX 800 - 8 - 4096 = -3304.
                            GenerationRules.Instance.WaterSources.Add(new WaterInfo
                            {
                                pos = new Vector3i(GenerationRules.Instance.Sockets[x, z].Area.center.x - (GenerationRules.Instance.WorldSize / 2), GenerationRules.Instance.RuleInstance.CurrentTerrainGenerator.WaterLevel, GenerationRules.Instance.Sockets[x, z].Area.center.y - (GenerationRules.Instance.WorldSize / 2)),
                                minX = GenerationRules.Instance.Sockets[x, z].Area.min.x - 8 - (GenerationRules.Instance.WorldSize / 2),
                                minZ = GenerationRules.Instance.Sockets[x, z].Area.min.y - 8 - (GenerationRules.Instance.WorldSize / 2),
                                maxX = GenerationRules.Instance.Sockets[x, z].Area.max.x + 8 - (GenerationRules.Instance.WorldSize / 2),
                                maxZ = GenerationRules.Instance.Sockets[x, z].Area.max.y + 8 - (GenerationRules.Instance.WorldSize / 2),

                            });
                            // The Water flag is added here as well.
                            GenerationRules.Instance.Sockets[x, z].AddFlag(Socket.TypeFlags.Water);
                        }
                    }
                }

                socketMap.Apply();
                GenerationRules.Instance.TerrainMap.Apply();

                // Old height and socket files are deleted first so a format not written this time
                // does not remain from an earlier run.
                if (File.Exists(_worldpath + "/SocketDataTex.png"))
                    File.Delete(_worldpath + "/SocketDataTex.png");
                if (File.Exists(_worldpath + "/dtm.png"))
                    File.Delete(_worldpath + "/dtm.png");
                if (File.Exists(_worldpath + "/dtm.raw"))
                    File.Delete(_worldpath + "/dtm.raw");
                if (File.Exists(_worldpath + "/dtm.tga"))
                    File.Delete(_worldpath + "/dtm.tga");
                if (File.Exists(_worldpath + "/dtm_partial.tga"))
                    File.Delete(_worldpath + "/dtm_partial.tga");

                // The PNG and raw heightmaps are written independently, each by its own export
                // flag.
                if (GenerationRules.Instance.ExportPNGHeightmap)
                {
                    File.WriteAllBytes(_worldpath + "/dtm.png", GenerationRules.Instance.TerrainMap.EncodeToPNG());
                }

                if (GenerationRules.Instance.ExportRawHeightmap)
                {
                    global::Utils.SaveHeightMapRAW(_worldpath + "/dtm.raw", heightDataCopy, 65535);
                }

            }

            // The decorator holds every lot registered in GenerateWorld and writes them to the
            // world folder.
            if (GenerationRules.Instance.GeneratePOIs)
            {
                if (!GameManager.IsDedicatedServer)
                    yield return null;

                GenerationRules.Instance.PrefabDecorator.Save(_worldpath);
            }


            //Save Water Sources
            if (!GameManager.IsDedicatedServer)
                yield return null;

            // Writes whatever WaterSources holds; with terrain output off, the terrain pass above
            // did not rebuild it.
            saveWaterSources(_worldpath);

            if (!GameManager.IsDedicatedServer)
                yield return null;

            savePlayerSpawns(_worldpath);

            if (!GameManager.IsDedicatedServer)
                yield return null;

            // main.ttw is the file Generate looks for to decide that a world already exists.
            GameUtils.CreateRWGCountMainTTWFile(_worldpath, EnumChunkProviderId.ChunkDataDriven);

            if (!GameManager.IsDedicatedServer)
                yield return null;

            // Map info records the world size twice, e.g. "8192,8192", along with fixed mode and
            // scale values.
            new DynamicProperties
            {
                Values =
                {
                    ["Scale"] = "1",
                    ["HeightMapSize"] = string.Format("{0},{0}", GenerationRules.Instance.WorldSize),
                    ["Modes"] = "Survival,SurvivalSP,SurvivalMP,Creative",
                    ["FixedWaterLevel"] = "false",
                    ["RandomGeneratedWorld"] = "true",
                    ["GameVersion"] = Constants.cVersionInformation.SerializableString
                }
            }.Save("MapInfo", _worldpath, "map_info");

            generationStopwatchExport.Stop();
            // Stops the run timer started in Generate, so the total covers setup, the worker
            // thread and export.
            totalTime.Stop();

            if (!GameManager.IsDedicatedServer)
                yield return new WaitForSeconds(2);


            // The format skips index 0, so the world name is passed but only the minutes and
            // seconds are printed.
            SetMessage(String.Format("Generation took {1} minutes, {2} seconds", GenerationRules.Instance.WorldName, (int)totalTime.Elapsed.TotalMinutes, totalTime.Elapsed.Seconds), true);

            if (!GameManager.IsDedicatedServer)
                yield return new WaitForSeconds(2);

            // Writes a text summary of name, seed, biome weights and timings into the world
            // folder.
            StreamWriter sw = File.CreateText(_worldpath + "/GenerationInfo.txt");

           sw.WriteLine(String.Format("World Name: {0}", GenerationRules.Instance.WorldName));
           sw.WriteLine(String.Format("Original Seed: {0}", GenerationRules.Instance.OriginalSeedString));
           sw.WriteLine(String.Format("Biome Weight (Snow): {0}", GenerationRules.SnowWeight));
           sw.WriteLine(String.Format("Biome Weight (Pine): {0}", GenerationRules.PineForestWeight));
           sw.WriteLine(String.Format("Biome Weight (Burnt): {0}", GenerationRules.BurntForestWeight));
           sw.WriteLine(String.Format("Biome Weight (Desert): {0}", GenerationRules.DesertWeight));
           sw.WriteLine(String.Format("Biome Weight (Wasteland): {0}", GenerationRules.WastelandWeight));
           sw.WriteLine(String.Format("Data Export Time: {0} minutes {1} seconds", generationStopwatchExport.Elapsed.Minutes, generationStopwatchExport.Elapsed.Seconds));
           sw.WriteLine(String.Format("Total Generation Time: {0} minutes {1} seconds", (int)totalTime.Elapsed.TotalMinutes, totalTime.Elapsed.Seconds));
           sw.Flush();
           sw.Close();

            if (!GameManager.IsDedicatedServer)
                yield return null;

            // The progress window is closed before Cleanup resets the flags.
            if (!GameManager.IsDedicatedServer)
                XUiC_ProgressWindow.Close(LocalPlayerUI.primaryUI);



            // Cleanup nulls paths and lots and clears IsStarted, so this instance no longer holds
            // generated roads or lots.
            this.Cleanup();
            // With the preview window open, the preview is regenerated and Instance is kept;
            // otherwise Instance is released and the map is flagged ready to load.
            if (XUiC_WorldGenerationPreview.Instance != null && XUiC_WorldGenerationPreview.Instance.IsOpen)
            {
                XUiC_WorldGenerationPreview.Instance.GeneratePreview();

            }
            else
            {
                Instance = null;
                IsMapReadyToLoad = true;
            }
            yield break;

        }

        /// <summary>
        /// Paints one display pixel from the socket's flags; the drawing order sets priority, so
        /// later overlays replace earlier ones and the lot overlay wins whenever enabled.
        /// </summary>
        private void drawDebugOverlayData(int x, int y, Socket thisSocket = null)
        {
            // Starts transparent, so a cell with no socket or no matching overlay stays clear.
            GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, new Color(0.0f, 0.0f, 0.0f, 0f));


            // A passed socket skips the lookup; otherwise the socket at the cell's world position
            // is found, and if none exists nothing more is drawn.
            if (thisSocket != null || GenerationRules.Instance.TryGetSocketByWorldPos(x, y, out thisSocket, false))
            {
                //Hubs
                if (GenerationRules.Instance.DrawHubOverlay)
                {
                    // Hubs are drawn first, so any later overlay that matches replaces their cyan.
                    if (thisSocket.HasFlag(Socket.TypeFlags.Hub))
                    {
                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.cyan);
                    }
                }

                //Zones
                if (GenerationRules.Instance.DrawZoneOverlay)
                {
                    // Zones are tested in order, so a socket with several zone flags shows only
                    // the first match.
                    if (thisSocket.HasFlag(Socket.TypeFlags.Residential))
                    {
                        if (thisSocket.HasFlag(Socket.TypeFlags.New))
                        {
                            GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.green);
                        }
                        else
                        {
                            GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.green * UnityEngine.Color.grey);
                        }
                    }
                    else if (thisSocket.HasFlag(Socket.TypeFlags.Industrial))
                    {
                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.yellow + UnityEngine.Color.red);
                    }
                    else if (thisSocket.HasFlag(Socket.TypeFlags.Commercial))
                    {

                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.cyan);
                    }
                    else if (thisSocket.HasFlag(Socket.TypeFlags.Downtown))
                    {

                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.grey);
                    }
                }

                //Population Density
                if (GenerationRules.Instance.DrawPopulationDensity)
                {

                    // Average of smoothness and density, computed in int so it cannot overflow,
                    // e.g. 191 and 127 give 159.
                    byte gray = (byte)((thisSocket.Smoothness + thisSocket.PopulationDensity) / 2);
                    GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, new Color32(gray, gray, gray, 255));
                }

                //Roads - overrides colors of hubs and zones for legibility
                if (GenerationRules.Instance.DrawRoadDebugOverlay)
                {
                    // Roads draw white and roadsides yellow; lots then draw green in the same
                    // block.
                    if (thisSocket.HasFlag(Socket.TypeFlags.Road))
                    {
                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.white);
                    }
                    else if (thisSocket.HasFlag(Socket.TypeFlags.Roadside))
                    {
                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.yellow);
                    }

                    //Lots
                    if (thisSocket.HasFlag(Socket.TypeFlags.Lot))
                    {
                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.green);
                    }
                }

                // Drawn last, so lot red replaces every other overlay colour on lot sockets.
                if (GenerationRules.Instance.DrawLotOverlay)
                {
                    if (thisSocket.HasFlag(Socket.TypeFlags.Lot))
                    {
                        GenerationRules.Instance.SplatMap3DisplayTex.SetPixel(x, y, UnityEngine.Color.red);
                    }
                }
            }
        }

        /// <summary>
        /// Writes spawnpoints.xml with positions shifted so the map centre is 0, e.g. x 5000 in an
        /// 8192 world is written as 904.
        /// </summary>
        private void savePlayerSpawns(string _worldpath)
        {

            // The using block closes the file even if a write fails.
            using (StreamWriter sw = new StreamWriter(_worldpath + "/spawnpoints.xml"))
            {
                sw.WriteLine("<spawnpoints>");

                if (GenerationRules.Instance.PlayerSpawns != null)
                {
                    for (int i = 0; i < GenerationRules.Instance.PlayerSpawns.Count; i++)
                    {
                        GenerationRules.PlayerSpawn spawn = GenerationRules.Instance.PlayerSpawns[i];

                        // Rotation is written as a Y angle only, with X and Z fixed at 0.
                        string line = String.Format("    <spawnpoint position=\"{0},{1},{2}\" rotation=\"0,{3},0\"/>", (spawn.Position.x - GenerationRules.Instance.WorldSize / 2f).ToCultureInvariantString(), spawn.Position.y.ToCultureInvariantString(), (spawn.Position.z - GenerationRules.Instance.WorldSize / 2f).ToCultureInvariantString(), spawn.Rotation);

                        sw.WriteLine(line);
                    }
                }

                sw.WriteLine("</spawnpoints>");
            }
        }

        /// <summary>
        /// Writes water_info.xml with one element per water source; a bound equal to 0 is left out
        /// of its element.
        /// </summary>
        private void saveWaterSources(string _worldpath)
        {
            using (StreamWriter sw = new StreamWriter(_worldpath + "/water_info.xml"))
            {
                sw.WriteLine("<WaterSources>");
                if (GenerationRules.Instance.WaterSources != null)
                {
                    for (int i = 0; i < GenerationRules.Instance.WaterSources.Count; i++)
                    {
                        WaterInfo waterInfo = GenerationRules.Instance.WaterSources[i];
                        // The position is written as three comma-separated numbers in one
                        // attribute.
                        string line = "    <Water pos=\"" + waterInfo.pos.x + ", " + waterInfo.pos.y + ", " + waterInfo.pos.z + "\"";
                        // A bound that is exactly 0 is omitted, so a source whose padded edge
                        // lands on the map centre line loses that attribute.
                        if (waterInfo.minX != 0)
                        {
                            line += " minx=\"" + waterInfo.minX + "\"";
                        }
                        if (waterInfo.maxX != 0)
                        {
                            line += " maxx=\"" + waterInfo.maxX + "\"";
                        }
                        if (waterInfo.minZ != 0)
                        {
                            line += " minz=\"" + waterInfo.minZ + "\"";
                        }
                        if (waterInfo.maxZ != 0)
                        {
                            line += " maxz=\"" + waterInfo.maxZ + "\"";
                        }
                        line += "/>";
                        sw.WriteLine(line);
                    }
                }
                sw.WriteLine("</WaterSources>");
            }
        }

        /// <summary>
        /// Polls the raw isFinished field, so it starts export whenever the flag is set, whether or
        /// not IsStarted is true.
        /// </summary>
        public static void Update()
        {
            // Clearing the flag before starting the coroutine keeps the next Update from starting
            // a second export.
            if (isFinished)
            {
                isFinished = false;
                GameManager.Instance.StartCoroutine(Instance.ExportGeneratedWorldData());
            }

        }

        /// <summary>
        /// Coroutine that prepares a run and hands it to a background thread: it creates the
        /// manager and rules, stops early if a finished world already exists, picks a ruleset by
        /// size, seeds the generators, loads stamp caches and then starts startThread.
        /// </summary>
        public static IEnumerator Generate( string _worldSeedString, int _worldSize = 8192, string _ruleset = "vanillaSmall", bool _autoExport = true, bool _useProgressShadow = false, bool _genHighways = true, bool _genHubs = true, bool _genWilderness = true)
        {
            IsMapReadyToLoad = false;

            // A new manager replaces Instance, so state from a previous run is no longer reachable
            // through it.
            Instance = new GenerationManager();

            GenerationRules.Instance = new GenerationRules(_worldSeedString, _worldSize);

            //Ensure Preview isn't capturing.
            PrefabPreviewManager.ReadyToDisplay = false;


            // Shows the seed string's hash code; the rules are already built at this point, so the
            // world name is available.
            Instance.SetMessage(String.Format(Localization.Get("xuiWorldGenerationCounty"), GenerationRules.Instance.WorldName, (_worldSeedString).GetHashCode(), _worldSize), false);

            // Clients pause twice for two seconds, four in total, so the message stays visible;
            // dedicated servers skip both.
            if(!GameManager.IsDedicatedServer) {
                yield return new WaitForSeconds(2f);
            }

            if (!GameManager.IsDedicatedServer)
                yield return new WaitForSeconds(2f);

            // Stamps loaded here are unloaded by InitializeSocketData after the biome pass.
            StampManager.LoadStamps();

            PathAbstractions.AbstractedLocation location = PathAbstractions.GetLocation(PathAbstractions.WorldsSearchPaths, GenerationRules.Instance.WorldName);
            // The existing-world check runs only when the world generation window is closed.
            if (XUiC_WorldGenerationWindowGroup.Instance == null || !XUiC_WorldGenerationWindowGroup.Instance.IsOpen)
            {

                // A world folder that already holds main.ttw counts as done: flags are set, auto
                // export is switched off and the coroutine ends without starting the thread.
                if (location.Type != PathAbstractions.EAbstractedLocationType.None && File.Exists(location.FullPath + "/main.ttw"))
                {
                    Instance.SetMessage(String.Format(Localization.Get("xuiWorldGenerationExists"), GenerationRules.Instance.WorldName), false);
                    isFinished = true;
                    IsMapReadyToLoad = true;
                    GenerationRules.Instance.ExportDataAutomatically = false;
                    yield break;
                }
            }

            // Decides in onFinish whether export starts at once or waits for Update.
            GenerationRules.Instance.ExportDataAutomatically = _autoExport;




            // Ruleset is chosen by size, e.g. 4096 gives vanillaSmall, 8192 gives vanillaMedium
            // and 9000 or more gives vanillaLarge.
            string ruleset = "vanillaSmall";
            if (_worldSize >= 6000)
                ruleset = "vanillaMedium";
            if (_worldSize >= 9000)
                ruleset = "vanillaLarge";

            // The run timer and IsStarted are set only after the existing-world exit, so that path
            // reports no run in progress.
            totalTime = new MicroStopwatch(true);
            IsStarted = true;



            WorldGenerationRules.Instance.RulesetName = ruleset;

            if (!GameManager.IsDedicatedServer)
                yield return new WaitForEndOfFrame();



            //These shouldn't be needed anymore, but I will leave the limits just in case
            GenerationRules.SnowWeight = Mathf.Max(0, GenerationRules.SnowWeight);
            // Pine forest keeps a weight of at least 1, while the other weights are only kept from
            // going negative.
            GenerationRules.PineForestWeight = Mathf.Max(1, GenerationRules.PineForestWeight);
            GenerationRules.BurntForestWeight = Mathf.Max(0, GenerationRules.BurntForestWeight);
            GenerationRules.DesertWeight = Mathf.Max(0, GenerationRules.DesertWeight);
            GenerationRules.WastelandWeight = Mathf.Max(0, GenerationRules.WastelandWeight);

            // Both generators get the world size and seed before their stamp caches load.
            WorldGenerationRules.Instance.CurrentTerrainGenerator.WorldSize = GenerationRules.Instance.WorldSize;

            WorldGenerationRules.Instance.CurrentBiomeGenerator.WorldSize = GenerationRules.Instance.WorldSize;

            WorldGenerationRules.Instance.CurrentTerrainGenerator.SetSeed(GenerationRules.Instance.Seed);
            WorldGenerationRules.Instance.CurrentBiomeGenerator.SetSeed(GenerationRules.Instance.Seed);

            // Each cache load is yielded in turn, terrain before biome.
            yield return WorldGenerationRules.Instance.CurrentTerrainGenerator.InitializeStampCache();
            yield return WorldGenerationRules.Instance.CurrentBiomeGenerator.InitializeStampCache();

            if (!GameManager.IsDedicatedServer)
                yield return new WaitForEndOfFrame();

            // Starts startThread through ThreadManager and ends this coroutine at once.
            ThreadManager.StartCoroutine(startThread());



            yield break;
        }


        /// <summary>
        /// Waits frame by frame while the biome generator reports CACHINGDATA, then starts a thread
        /// named RWG that runs GenerateWorld and calls onFinish at the end; Abort relies on that
        /// name to detect calls from inside the thread.
        /// </summary>
        public static IEnumerator startThread()
        {
            // Starting before caching ends would let the biome pass read the generator while it is
            // still loading.
            while (WorldGenerationRules.Instance.CurrentBiomeGenerator.CACHINGDATA)
            {
                yield return new WaitForEndOfFrame();
            }

            //Start World Generation in a new thread
            worldGenerationThread = ThreadManager.StartThread("RWG", new ThreadManager.ThreadFunctionDelegate(Instance.GenerateWorld), System.Threading.ThreadPriority.Normal, null, onFinish, false);

            yield break;
        }

        /// <summary>
        /// Waits for the generation thread unless called from that thread itself, then clears the
        /// manager and drops Instance; when nothing is running it does nothing.
        /// </summary>
        public static void Abort()
        {
            if (Instance != null && worldGenerationThread != null)
            {
                // Waits for the thread to end before clearing the lists it may still be writing
                // to, unless the generation thread aborts itself.
                if (System.Threading.Thread.CurrentThread.Name != "RWG")
                    worldGenerationThread.WaitForEnd();
                // Cleanup nulls paths and lots and resets the flags before Instance is dropped.
                Instance.Cleanup();
                Instance = null;
            }

        }

        /// <summary>
        /// Completion callback for the generation thread; if Abort already cleared Instance it does
        /// nothing, so an aborted run is not exported.
        /// </summary>
        private static void onFinish(ThreadManager.ThreadInfo _ti, Exception _e)
        {
            if (Instance != null)
            {
                // Waits for the thread before touching the results it produced.
                _ti.WaitForEnd();


                // Auto export starts the coroutine through a main-thread task; otherwise
                // isFinished is set and Update starts export later.
                if(GenerationRules.Instance.ExportDataAutomatically)
                    ThreadManager.AddSingleTaskMainThread("silent_tmp", (ThreadManager.TaskInfo _taskInfo) =>
                    {
                        isFinished = false;
                        GameManager.Instance.StartCoroutine(Instance.ExportGeneratedWorldData());

                    }, null);
                else
                    isFinished = true;



                // Set here for both export paths; Generate cleared it at the start of the run.
                PrefabPreviewManager.ReadyToDisplay = true;
            }
        }
        #endregion
    }
}
