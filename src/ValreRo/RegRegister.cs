/*
 * Reads the registration value from the current user's registry. A missing key gives false without
 * consulting Validator.
 */
using Microsoft.Win32;

namespace ValreRo
{
    internal class RegRegister
    {
        // the registration key beside license.txt: HKEY_CURRENT_USER\Software\ValreRo, value Key
        public static bool existKey()
        {
            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\ValreRo"))
            {
                return regKey != null && Validator.IsValid(System.Convert.ToString(regKey.GetValue("Key")));
            }
        }
    }
}
