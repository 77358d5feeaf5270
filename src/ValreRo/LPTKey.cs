/*
 * Tests a key by building an expected value from constants and comparing it with the supplied
 * number.
 */
namespace ValreRo
{
    internal class LPTKey
    {
        public static
            string ABC = "vbvcvbcnbvnbvnbvnb";
        public static
            string ABC2 = "tryuvbcvbvcbvcbvcbytuiuiuoiuo";
        public LPTKey()
        {
        }


        public bool IsKeyOk(long key)
        {
            long l1 = 435426789476756845;
            long l2 = 3454989080809808;

            long l3 = 23432543543;
            
            long l4 = 0;
            // Adds the character codes of ABC, so changing that string changes the expected key.
            foreach (char c in ABC)
            {
                l4 += c;
            }

            long l5 = 824308095678543548;
            // The * operator binds tighter than ^, so only l5 is multiplied by GetNumber(); an
            // overflow wraps silently in the default unchecked context.
            long sum = l1 ^ (l2 * 2 / 5 / 2) ^ l3 ^ l4 ^ l5 * Validator.GetNumber();


            Validator.GetNumber();


            return sum == key; ;
        }
    }
}
