using System;

namespace Carbon.Localization
{
    /// <summary>
    /// Random loc IDs that fit in a long, since lookups parse IDs with Convert.ToInt64.
    /// </summary>
    public static class RandomIDGenerator
    {
        private static readonly Random kRandom = new Random();

        public static ulong Generate()
        {
            byte[] bytes = new byte[8];
            lock (kRandom)
                kRandom.NextBytes(bytes);
            return BitConverter.ToUInt64(bytes, 0) & long.MaxValue;
        }
    }
}
