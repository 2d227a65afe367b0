namespace WorldGenerationEngine
{
    /// <summary>
    /// Base of the terrain and biome generators: a seed and a value per world position.
    /// </summary>
    public abstract class TGMAbstract
    {
        public bool IsSeedSet;

        public abstract void SetSeed(int _seed);

        public abstract float GetValue(float _x, float _z, float _biomeIntens);
    }
}
