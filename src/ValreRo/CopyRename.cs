using System.Runtime.InteropServices;

namespace ValreRo
{
    internal class CopyRename
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool CopyFile(string lpExistingFileName, string lpNewFileName, bool bFailIfExists);

        public CopyRename()
        {
        }

        // copies a "\\?\" path that System.IO refuses, overwriting as File.Copy(..., true) does
        public bool XCopy(string source, string destination)
        {
            return CopyFile(source, destination, false);
        }
    }
}
