/*
 * Copies a file or a whole folder tree through kernel32 calls, so that "\\?\" paths too long for
 * System.IO can be copied. For a folder, XCopy takes LongPath's listing, in which each folder
 * comes after its contents, and reverses it so every folder is made before anything inside it. It
 * then creates or copies each entry under the destination, and it reports whether every step
 * worked.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValreRo
{
    internal class CopyRename
    {
        const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        const uint INVALID_FILE_ATTRIBUTES = 0xFFFFFFFF;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool CopyFile(string lpExistingFileName, string lpNewFileName, bool bFailIfExists);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern uint GetFileAttributes(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool CreateDirectory(string lpPathName, IntPtr lpSecurityAttributes);

        public CopyRename()
        {
        }

        /// <summary>
        /// GetFileAttributes gives INVALID_FILE_ATTRIBUTES for a missing or unreachable path, so
        /// such a path counts as not a folder.
        /// </summary>
        static bool IsFolder(string path)
        {
            uint attributes = GetFileAttributes(path);
            return attributes != INVALID_FILE_ATTRIBUTES && (attributes & FILE_ATTRIBUTE_DIRECTORY) != 0;
        }

        // the folder at path, made unless it is there
        static bool MakeFolder(string path)
        {
            // CreateDirectory fails when something already exists at the path, so an existing
            // folder still counts as success through IsFolder, while a file sitting there gives
            // false.
            return CreateDirectory(path, IntPtr.Zero) || IsFolder(path);
        }

        // copies a "\\?\" path that System.IO refuses, a file or a folder with all it holds,
        // overwriting as File.Copy(..., true) does
        public bool XCopy(string source, string destination)
        {
            // A missing source also takes this branch, and CopyFile then fails and returns false.
            if (!IsFolder(source))
                return CopyFile(source, destination, false);

            List<string> entries = LongPath.FindFilesAndDirs(source);
            entries.Reverse(); // each folder before its contents
            bool copied = MakeFolder(destination);
            foreach (string entry in entries)
            {
                // The target keeps the part of the entry below the source. For example, source
                // "\\?\C:\a" and entry "\\?\C:\a\x\y.txt" give destination + "\x\y.txt".
                string target = destination + entry.Substring(source.Length);
                // The non-short-circuit &= keeps the loop going after a failure, so the remaining
                // entries are still copied while the result stays false.
                copied &= IsFolder(entry) ? MakeFolder(target) : CopyFile(entry, target, false);
            }
            return copied;
        }
    }
}
