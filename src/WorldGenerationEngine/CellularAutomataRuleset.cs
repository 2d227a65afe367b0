/*
 * Abstract base for grid rules run in four phases (Init, PreProcess, Process, PostProcess) over a
 * byte grid, sharing a seeded generator that subclass constructors create and the byte codes of
 * the five biomes.
 */
using WorldGenerationEngine.Utils;
namespace WorldGenerationEngine
{
    public abstract class CellularAutomataRuleset
    {
        protected RandomNumberGenerator rngTemp;

        //Biomes
        protected static readonly byte DESERT = 5;
        protected static readonly byte PINE_FOREST = 3;
        protected static readonly byte BURNT_FOREST = 9;
        protected static readonly byte SNOW = 1;
        protected static readonly byte WASTELAND = 8;

        public abstract void Init(byte[,] dataArray);

        public abstract void PreProcess(byte[,] dataArray);

        public abstract void Process(byte[,] dataArray);

        public abstract void PostProcess(byte[,] dataArray);
    }
}
