/*
 * Lists, prefixes and deletes paths through kernel32 so that paths past the System.IO length limit
 * can be handled. FindFilesAndDirs walks a folder recursively, opening and closing one find handle
 * per folder level. It returns full paths in post-order, so deleting them in list order with
 * DeleteFolderPathTooLong empties each folder before removing it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValreRo
{
    // long-path helpers: kernel32 takes "\\?\" paths that System.IO refuses
    internal static class LongPath
    {
        public static bool licensed = false;

        const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Field order and sizes follow the Unicode Win32 WIN32_FIND_DATA layout, with a MAX_PATH
        /// (260) name buffer and a 14-character short name. Changing them would garble the
        /// marshalled results.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct WIN32_FIND_DATA
        {
            public int dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public int nFileSizeHigh;
            public int nFileSizeLow;
            public int dwReserved0;
            public int dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool FindClose(IntPtr hFindFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern bool DeleteFile(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool RemoveDirectory(string lpPathName);

        // every file and folder under dirName, each folder after its own contents
        public static List<string> FindFilesAndDirs(string dirName)
        {
            List<string> results = new List<string>();
            WIN32_FIND_DATA findData;
            // The "\\*" pattern asks for every entry directly inside dirName. A missing path, a
            // file or a denied folder gives an invalid handle and an empty list.
            IntPtr findHandle = FindFirstFile(dirName + "\\*", out findData);
            if (findHandle == INVALID_HANDLE_VALUE)
                return results;

            do
            {
                // Skipping the "." and ".." entries stops the walk from recursing into the same
                // folder or its parent. Inside do-while, continue still runs FindNextFile.
                if (findData.cFileName == "." || findData.cFileName == "..")
                    continue;

                string fullPath = dirName + "\\" + findData.cFileName;
                // A subfolder's contents are added before the subfolder itself, which gives the
                // post-order the deletion relies on.
                if ((findData.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
                    results.AddRange(FindFilesAndDirs(fullPath));
                results.Add(fullPath);
            }
            while (FindNextFile(findHandle, out findData));

            // The handle is closed only after the last FindNextFile. Recursive calls close their
            // own handles first.
            FindClose(findHandle);
            return results;
        }

        // path with the "\\?\" prefix, which a path given as the usage shows already carries
        public static string Prefixed(string path)
        {
            // For example, "C:\a" becomes "\\?\C:\a", while "\\?\C:\a" is returned unchanged, so
            // the prefix is never doubled.
            return path.StartsWith("\\\\?\\") ? path : "\\\\?\\" + path;
        }

        // deletes the file, or the empty folder, at path
        public static bool DeleteFolderPathTooLong(string path)
        {
            // DeleteFile fails on a folder and RemoveDirectory fails on a non-empty one, so a
            // folder's contents must be removed first. If both calls fail, the result is false.
            return DeleteFile(path) || RemoveDirectory(path);
        }
    }
}
