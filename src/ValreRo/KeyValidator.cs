/*
 * Wraps a check of one fixed number against LPTKey in a private static method.
 */
namespace ValreRo
{
    internal class KeyValidator
    {
        public KeyValidator()
        {
        }

        private static bool
            isValid()
        {
            LPTKey kd = new LPTKey();
            return kd.IsKeyOk(34543545);
        }
    }
}
