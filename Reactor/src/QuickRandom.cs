/*
 * Pre-generates a table of 50000 ints and 50000 floats from System.Random, then hands them out in
 * turn. Ints and floats use separate indices, and both wrap to the start of the table. Init must
 * run before any getter, since only Init creates the arrays, and each sequence repeats after 50000
 * reads.
 */
using System;

namespace Reactor
{
    namespace Maths
    {
        public static class QuickRandom
        {
            private static Random rand = new Random();
            public static void Init()
            {
                randomInts = new int[randomNumberLimit];
                randomFloats = new float[randomNumberLimit];
                for (int i = 0; i < randomNumberLimit; i++)
                {
                    randomInts[i] = rand.Next();
                    randomFloats[i] = (float)rand.NextDouble();
                }
                halfMaxInt = Int32.MaxValue / 2;
            }
            static int randomNumberLimit = 50000;
            static int[] randomInts;
            static float[] randomFloats;
            static int currentIndex = 0;

            public static int GetRandInt()
            {
                // The index is incremented before the read, so the first value returned comes from
                // slot 1, and slot 0 is read only after a wrap.
                currentIndex++; if (currentIndex >= randomNumberLimit) { currentIndex = 0; }
                return randomInts[currentIndex];
            }
            public static int GetRandInt(int max)
            {
                // A max of zero or less returns 0 without advancing the index.
                if (max <= 0)
                {
                    return 0;
                }

                currentIndex++; if (currentIndex >= randomNumberLimit) { currentIndex = 0; }

                // Random.Next never returns a negative value, so the result lies in 0..max-1. For
                // example, 123457 % 10 gives 7.
                return randomInts[currentIndex] % max;
            }

            public static int GetRandInt(int min, int max)
            {
                currentIndex++; if (currentIndex >= randomNumberLimit) { currentIndex = 0; }
                int temp = randomInts[currentIndex];

                // For example, min 5 and max 10 give a limit of 5, and a table value of 12 gives
                // 12 % 5 + 5 = 7, so results run from 5 to 9. When min equals max, max is
                // returned.
                int limit = (max - min);
                if (limit == 0)
                { // Could devide by 0, so we just return the min/max value
                    return max;
                }
                int ret = (temp % limit) + min;
                return ret;
            }

            static int currentFloatIndex = 0;
            static int halfMaxInt = 0;
            public static float GetRandFloat()
            {
                currentFloatIndex++; if (currentFloatIndex >= randomNumberLimit) { currentFloatIndex = 0; }
                return randomFloats[currentFloatIndex];
            }


        }
    }
}
