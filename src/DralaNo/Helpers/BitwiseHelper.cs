/*
 * Sets, tests and clears flag bits on nullable int and long values. Or treats null as no bits set,
 * HasBit gives false for it, and And and RemoveBit return null unchanged.
 */
namespace DralaNo.Helpers
{
    public static class BitwiseHelper
    {
        public static int? Or(int? a, int b)
        {
            if (a == null)
                return b;

            return a.GetValueOrDefault() | b;
        }

        public static long? Or(long? a, long b)
        {
            if (a == null)
                return b;

            return a.GetValueOrDefault() | b;
        }

        public static int? And(int? a, int b)
        {
            return a & b;
        }

        public static bool HasBit(int? a, int b)
        {
            if (a == null)
                return false;

            // True only when every bit of b is set, so b = 0 is true for any non-null a.
            return (a.Value & b) == b;
        }

        public static bool HasBit(long? a, long b)
        {
            if (a == null)
                return false;

            return (a.Value & b) == b;
        }

        public static int? RemoveBit(int? a, int b)
        {
            if (HasBit(a, b))
            {
                // Runs only when all the bits are set, so XOR clears them: 6 with bit 2 removed
                // gives 4.
                return a.GetValueOrDefault() ^ b;
            }

            return a;
        }

        public static long? RemoveBit(long? a, long b)
        {
            if (HasBit(a, b))
            {
                return a.GetValueOrDefault() ^ b;
            }

            return a;
        }
    }
}
