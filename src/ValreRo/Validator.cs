/*
 * Static helpers that check a key, given as a string or a number, through LPTKey, and supply the
 * constant factor used in LPTKey's sum.
 */
namespace ValreRo
{
    static class Validator
    {
        /// <summary>
        /// Any parse failure, including null, empty or overflowing text, returns false instead of
        /// throwing.
        /// </summary>
        public static bool IsValid(string text)
        {
            try
            {
                long key = long.Parse(text);
                return IsValid(key);
            }
            catch
            {
                return false;
            }
        }
        public static bool IsValid(long text)
        {
            int k=7;
            k = k + 1;
            k /= 2;


            LPTKey kd = new LPTKey();
            return kd.IsKeyOk(text);
        }

        /// <summary>
        /// Returns the same value on every call, because it depends only on constants.
        /// </summary>
        internal static long GetNumber()
        {
            long l1 = 3454645656;
            long l2 = 56876876865;

            long n = l1 ^ 34543 ^ l2;
            return n;
        }
    }
}
