using System;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    /// <summary>
    /// A repeatable sequence of random numbers in [0, 1): after ResetRandom the same numbers come
    /// again, so a drawing built from them looks the same each time it is built.
    /// </summary>
    public static class JSRandom
    {
        private const int Seed = 1;
        private static Random _random = new Random(Seed);

        public static void ResetRandom()
        {
            _random = new Random(Seed);
        }

        public static float NextRandom()
        {
            return (float)_random.NextDouble();
        }
    }
}
