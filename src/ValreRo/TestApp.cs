/*
 * Parses the switches /input, /output, /length, /action and /? through ApplicationCommandLine,
 * then deletes, copies or renames the input path. Main registers the switches before Run parses
 * them and stores the key check result in LongPath.licensed; each action checks that flag and
 * falls back to a registry check. ProccessCmdArg copies the parsed values into the input, output,
 * length and lptAction fields that the action methods read. File operations try System.IO first
 * and, when an exception occurs, fall back to LongPath helpers, native calls or CopyRename.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

// usage:
/*
 * remove   ValreRo TestApp.exe /input "\\?\D:\Folder" /action remove
 * delete   ValreRo TestApp.exe /input "\\?\D:\Folder\WinZip\WinZip\FilesToOpen.lst" /action delete
 * copy     ValreRo TestApp.exe /input "\\?\D:\Folder" "\\?\E:\NewFoderName" /action copy
 * truncate ValreRo TestApp.exe /action remove /input "\\?\D:\Folder1"
*/
namespace ValreRo
{

    internal class TestApp
    {
        /// <summary>
        /// Holds the switch definitions. InitializeArguments must fill it before Run parses,
        /// otherwise every prefixed argument is rejected as invalid.
        /// </summary>
        private ValreRo.ApplicationSupport.ApplicationCommandLine _appCmdLine = new ApplicationSupport.ApplicationCommandLine();

        /// <summary>
        /// Stays Invalid unless /action names an enum member; Run then prints help.
        /// </summary>
        public LptAction lptAction = LptAction.Invalid;

        /// <summary>
        /// Static so the static RenameFileA can read it. It is the number of characters trimmed
        /// from the end of each file name on remove, set by /length, and stays 0 when the switch is
        /// absent.
        /// </summary>
        public static int length = 0;
        public string input;
        public string output;

        /// <summary>
        /// Flag values passed to MoveFileEx; only COPY_ALLOWED and DELAY_UNTIL_REBOOT are used
        /// here.
        /// </summary>
        enum MoveFileFlags
        {
            MOVEFILE_REPLACE_EXISTING = 0x00000001,
            MOVEFILE_COPY_ALLOWED = 0x00000002,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004,
            MOVEFILE_WRITE_THROUGH = 0x00000008,
            MOVEFILE_CREATE_HARDLINK = 0x00000010,
            MOVEFILE_FAIL_IF_NOT_TRACKABLE = 0x00000020
        }

        /// <summary>
        /// MoveFileEx reports failure by returning false rather than throwing, and SetLastError
        /// keeps the Win32 error code available.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);


        /// <summary>
        /// ForceDeleteLockedFile ignores the int this returns.
        /// </summary>
        [DllImport("DeleteLocked.dll", CharSet = CharSet.Ansi)]
        public static extern int DeleteLockFile(string lpFileName);


        /// <summary>
        /// Thrown by ProccessCmdArg for /? so that Run prints help without an error message.
        /// </summary>
        private class CmdLineArgException : Exception { }

        /// <summary>
        /// Matched by name without regard to case in ProccessCmdArg, so "/action copy" selects
        /// Copy. Enum.Parse also accepts numeric text, so "1" also selects Copy. Truncate has no
        /// handler and is treated like Invalid.
        /// </summary>
        public enum LptAction
        {
            Delete = 0,
            Copy = 1,
            Remove = 2,
            Truncate = 3,
            Invalid = 4

        }

        /// <summary>
        /// Reads license.txt from the working directory. A missing file yields "0", and text that
        /// does not parse leaves key at 0 because TryParse zeroes it on failure; either way the
        /// number is then tested by LPTKey.IsKeyOk.
        /// </summary>
        static bool KeyCheck()
        {
            string txt = File.Exists("license.txt") ? File.ReadAllText("license.txt") : "0";
            long key;
            long.TryParse(txt, out key);
            LPTKey kd = new LPTKey();
            if (kd.IsKeyOk(key))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region main

        [STAThread]
        static void Main(string[] args)
        {
            // The order matters: switches must be registered before Run parses, and
            // LongPath.licensed must be set before any action reads it.
            TestApp ta = new TestApp();
            ta.InitializeArguments();
            LongPath.licensed = KeyCheck();
            ta.Run(args);
        }

        public void InitializeArguments()
        {
            _appCmdLine.AddArg(new ApplicationSupport.CommandLineArgument("?", "prints help"));
            _appCmdLine.AddArg(new ApplicationSupport.DataCommandLineArgument("input", "/input inputFolder"));
            _appCmdLine.AddArg(new ApplicationSupport.DataCommandLineArgument("output", "/output outputFolder"));
            _appCmdLine.AddArg(new ApplicationSupport.DataCommandLineArgument("length", "/length length"));
            _appCmdLine.AddArg(new ApplicationSupport.DataCommandLineArgument("action", "/action delete OR copy OR remove"));

        }

        /// <summary>
        /// Parse errors from ApplicationCommandLine arrive as CommandlineException and print a
        /// hint. /? arrives as CmdLineArgException and prints help. Anything else, including an
        /// unhandled selected switch, reaches the catch-all, which prints the message and stack
        /// trace.
        /// </summary>
        public void Run(string[] args)
        {
            WriteOutWelcomeMessage();


            try
            {
                // parse the cmd line
                _appCmdLine.ParseCmdLineToArgs(args);

                // Must run after parsing, because it reads the Selected flags and data that
                // parsing set.
                ProccessCmdArg();

                switch (lptAction)
                {
                    case LptAction.Delete: Delete(); break;
                    case LptAction.Copy: Copy(); break;
                    case LptAction.Remove: Remove(); break;
                    // Truncate has no implementation and falls through to the Invalid handling.
                    case LptAction.Truncate:
                    case LptAction.Invalid:
                        Console.WriteLine("You haven't specified right action to be performed");
                        PrintHelp();
                        break;
                }

                #region printing help
            }
            catch (CmdLineArgException)
            {
                PrintHelp();
            }
            catch (ApplicationSupport.CommandlineException ce)
            {
                Console.WriteLine(ce.Message);
                Console.WriteLine("try /? for help");
            }
            #endregion
            #region catch all
            catch (Exception e)
            {
                Console.WriteLine("this wasnt meant to happen");
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
            #endregion
        }

        /// <summary>
        /// Used by Delete; Copy and Remove call RegRegister.existKey directly.
        /// </summary>
        private static bool IsRegistered()
        {
            return RegRegister.existKey();
        }

        /// <summary>
        /// Passing the parent directory makes the destination equal the input itself. For example,
        /// "D:\Folder" gives the parent "D:\", and RenameFile rebuilds "D:\Folder", so the tree is
        /// walked in place and each file is renamed beside itself. All exceptions are swallowed.
        /// </summary>
        void Remove()
        {
            if (!LongPath.licensed)
            {
                if (!RegRegister.existKey())
                {
                    PrintLmeMenu();
                    return;
                }
            }
            try
            {
                Console.WriteLine("Renaming: " + input);
                RenameFile(input, Path.GetDirectoryName(input));
            }
            catch { }
        }


        /// <summary>
        /// Walks Src recursively, creating Dst when it is missing, and hands each file to
        /// RenameFile, which for a file ignores the destination and renames it in its own
        /// directory. Each entry's errors are swallowed so one failure does not stop the rest; an
        /// empty Dst throws on indexing and is caught by the outer catch.
        /// </summary>
        public static void renameDirectory(string Src, string Dst)
        {
            try
            {
                if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                    Dst += Path.DirectorySeparatorChar;

                if (!System.IO.Directory.Exists(Dst))
                    System.IO.Directory.CreateDirectory(Dst);

                String[] Files = System.IO.Directory.GetFileSystemEntries(Src);
                foreach (string Element in Files)
                {
                    try
                    {
                        if (System.IO.Directory.Exists(Element))
                            renameDirectory(Element, Dst + Path.GetFileName(Element));
                        else
                            RenameFile(Element, Dst + Path.GetFileName(Element));
                    }
                    catch { }
                }
            }
            catch { }
        }
        /// <summary>
        /// Directories recurse through renameDirectory, and files are renamed in place by
        /// RenameFileA. This returns true even when RenameFileA fails, because its result is not
        /// checked. If isFile throws for a missing path, the catch returns false.
        /// </summary>
        static protected bool RenameFile(string sourcefilePath, String destinationDirectory)
        {

            try
            {
                if (!isFile(sourcefilePath))
                {
                    renameDirectory(sourcefilePath, Path.Combine(destinationDirectory, Path.GetFileName(sourcefilePath)));

                }
                else
                {
                    RenameFileA(sourcefilePath);
                }

                return true;
            }
            #region catch all
            catch (Exception)
            {
                try
                {
                    CopyRename c = new CopyRename();
                }
                catch
                { }
            }
            #endregion
            return false;
        }

        /// <summary>
        /// Without /output, Path.Combine receives null inside CopyFileA and throws again from its
        /// catch, so the message is printed here.
        /// </summary>
        void Copy()
        {
            if (!LongPath.licensed)
            {
                if (!RegRegister.existKey())
                {
                    PrintLmeMenu();
                    return;
                }
            }
            try
            {
                Console.WriteLine("Copying: " + input);
                CopyFileA(input, output);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Removes the last length characters of the name before the extension and moves the file
        /// within its directory. For example, "C:\a\report_old.txt" with length 4 becomes
        /// "C:\a\report.txt". A length greater than the name length, or a negative length, makes
        /// Substring throw ArgumentOutOfRangeException, which the ArgumentException catch turns
        /// into false.
        /// </summary>
        static protected bool RenameFileA(string sourcefilePath)
        {
            try
            {
                string name = Path.GetFileNameWithoutExtension(sourcefilePath);
                name = name.Substring(0, name.Length - length);

                string newPath = Path.GetDirectoryName(sourcefilePath) + "\\" + name + Path.GetExtension(sourcefilePath);
                // A failed move returns false here without throwing.
                return MoveFileEx(sourcefilePath, newPath, MoveFileFlags.MOVEFILE_COPY_ALLOWED);
            }
#region catch all
            catch (ArgumentException)
            {
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (PathTooLongException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception)
            {
            }
#endregion
            return false;
        }




        /// <summary>
        /// Recursive copy that overwrites existing files. Unlike renameDirectory, any exception
        /// aborts the copy and propagates to CopyFileA.
        /// </summary>
        public static void copyDirectory(string Src, string Dst)
        {
            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                Dst += Path.DirectorySeparatorChar;

            if (!System.IO.Directory.Exists(Dst))
                System.IO.Directory.CreateDirectory(Dst);

            String[] Files = System.IO.Directory.GetFileSystemEntries(Src);
            foreach (string Element in Files)
            {
                if (System.IO.Directory.Exists(Element))
                    copyDirectory(Element, Dst + Path.GetFileName(Element));
                else
                    System.IO.File.Copy(Element, Dst + Path.GetFileName(Element), true);
            }
        }
        /// <summary>
        /// Copies the source into destinationDirectory under its own name, so "D:\Folder" with
        /// output "E:\Backup" becomes "E:\Backup\Folder".
        /// </summary>
        protected bool CopyFileA(string sourcefilePath, String destinationDirectory)
        {
            try
            {
                if (!isFile(sourcefilePath))
                    copyDirectory(sourcefilePath, Path.Combine(destinationDirectory, Path.GetFileName(sourcefilePath)));
                else
                    System.IO.File.Copy(sourcefilePath, Path.Combine(destinationDirectory, Path.GetFileName(sourcefilePath)), true);

                return true;
            }
            #region catch all
            catch (Exception)
            {

                CopyRename c = new CopyRename();
                // On any failure this retries through CopyRename.XCopy with the source in
                // LongPath's prefixed form, and still returns false afterward.
                c.XCopy(LongPath.Prefixed(sourcefilePath), Path.Combine(destinationDirectory, Path.GetFileName(sourcefilePath)));
            }
#endregion
            return false;
        }

        #region File helpers

        #region delete folders

        /// <summary>
        /// Deletes a file, or a directory with all its contents. FileNotFoundException and
        /// PathTooLongException derive from IOException, so they must stay above its catch; C#
        /// rejects a catch placed after a base-type catch.
        /// </summary>
        protected bool DeleteFile(string filePath)
        {

            try
            {
                if (!isFile(filePath))
                {
                    System.IO.Directory.Delete(filePath, true);
                }
                else
                {
                    System.IO.File.Delete(filePath);
                }

                return true;
            }
            #region catch all
            catch (ArgumentException)
            {
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (PathTooLongException)
            {
                // On a path that is too long, each entry that LongPath finds under the prefixed
                // path is deleted, then the folder itself.
                System.Collections.Generic.List<string> lst = LongPath.FindFilesAndDirs(LongPath.Prefixed(filePath));
                foreach (string fl in lst)
                {
                    LongPath.DeleteFolderPathTooLong(fl);
                }
              return LongPath.DeleteFolderPathTooLong(LongPath.Prefixed(filePath));
            }
            catch (System.IO.IOException)  //File is locked
            {

                // An IOException on a file is treated as a lock and passed to the native deleter;
                // a directory gets the same long-path sweep as above.
                if (isFile(filePath))
                {
                    
                    return ForceDeleteLockedFile(filePath);
                }
                else
                {
                    System.Collections.Generic.List<string> lst = LongPath.FindFilesAndDirs(LongPath.Prefixed(filePath));
                    foreach (string fl in lst)
                    {
                        LongPath.DeleteFolderPathTooLong(fl);
                    }
                    return LongPath.DeleteFolderPathTooLong(LongPath.Prefixed(filePath));
                }

            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception)
            {
            }
            #endregion

            return false;
        }


        /// <summary>
        /// GetAttributes throws for a missing path, and callers rely on their own catch blocks for
        /// that. Anything without the Directory flag counts as a file. A null path throws
        /// ArgumentNullException, which DeleteFile's ArgumentException catch turns into false.
        /// </summary>
        static protected bool isFile(string filePath)
        {

            FileAttributes attr = System.IO.File.GetAttributes(filePath);
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
            {
                return false;
            }
            return true;
        }

        protected bool DeleteLockedFile(string filePath)
        {
            try
            {
                // A null target with DELAY_UNTIL_REBOOT asks Windows to delete the file at the
                // next restart. The method returns true whatever MoveFileEx returns.
                MoveFileEx(filePath, null, MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);

                return true;
            }
            catch
            {
            }

            return false;

        }

        protected bool ForceDeleteLockedFile(string filePath)
        {
            try
            {
                // The result counts as success whenever the native call does not throw, whatever
                // value it returns.
                DeleteLockFile(filePath);
                
                return true;
            }
            catch(Exception)
            {
            }

            return false;

        }

        protected bool DeletePathTooLong(string filePath)
        {
            try
            {
                // The \\?\ prefix makes Windows skip path normalization and the usual length
                // limit, so "C:\x" becomes "\\?\C:\x".
                string fileFullPath = "\\\\?\\" + filePath;

                LongPath.DeleteFile(fileFullPath);
                return true;

            }
            catch
            {
            }
            return false;
        }

        #endregion


        #endregion


        #endregion

        #region stuff

        /// <summary>
        /// Printed before parsing, so it appears even when the arguments are rejected.
        /// </summary>
        void WriteOutWelcomeMessage()
        {
            Console.WriteLine("ValreRo( www.vendor.example )");
        }

        void PrintHelp()
        {
            // Lists every registered switch with a "-" in front and its help text. Hashtable
            // enumeration does not follow registration order.
            foreach (ApplicationSupport.CommandLineArgument cmdArg in _appCmdLine)
            {
                Console.WriteLine("-{0}   {1}", cmdArg.Argument, cmdArg.ToString());
            }
        }

        /// <summary>
        /// Walks the registered arguments and acts only on those that parsing marked Selected. Each
        /// data switch is cast with "as", which yields a DataCommandLineArgument for all four
        /// registered data switches.
        /// </summary>
        private void ProccessCmdArg()
        {
            foreach (ApplicationSupport.CommandLineArgument cmdArg in _appCmdLine)
            {
                // if this command arg is selected we need to act.
                if (cmdArg.Selected)
                {
                    string arg = cmdArg.Argument;

                    // decide on what they wanted
                    switch (arg)
                    {

                        // /length
                        case "length":
                            {
                                // TryParse writes 0 on failure, so "/length abc" gives 0 and
                                // removal leaves the names unchanged.
                                int.TryParse((cmdArg as ApplicationSupport.DataCommandLineArgument).Data, out length);

                                break;
                            }

                        // /input
                        case "input":
                            {
                                input = (cmdArg as ApplicationSupport.DataCommandLineArgument).Data;
                                break;
                            }

                        case "output":
                            {
                                output = (cmdArg as ApplicationSupport.DataCommandLineArgument).Data;
                                break;
                            }
                        case "action":
                            try
                            {
                                // Case is ignored, so "DELETE" and "delete" both work. An unknown
                                // name throws, the exception is swallowed, and lptAction keeps its
                                // previous value, which is Invalid by default.
                                lptAction = (LptAction)Enum.Parse(typeof(LptAction), (cmdArg as ApplicationSupport.DataCommandLineArgument).Data, true);
                            }
                            catch (Exception)
                            { // Couldn't Parse. Invalid argument
                            }
                            break;
                        // /?
                        case "?":
                            throw new CmdLineArgException();
                        // Reached only when a switch is registered in InitializeArguments without
                        // a matching case here.
                        default:
                            throw new Exception(
                                string.Format("found an weird arugment {0}", arg));
                        }
                }
            }
        }

        /// <summary>
        /// Printed by each action when neither the key check nor the registry check passes.
        /// </summary>
        static void PrintLmeMenu()
        {
            Console.WriteLine("Please buy full version to perform operation :(.  www.vendor.example/Order.html");
        }

        /// <summary>
        /// The result of DeleteFile is ignored, so failures produce no output beyond the "Deleting"
        /// line.
        /// </summary>
        void Delete()
        {
            if (!LongPath.licensed)
            {
                if (!IsRegistered())
                {
                    PrintLmeMenu();
                    return;
                }
            }
            Console.WriteLine("Deleting: " + input);
            DeleteFile(input);
        }
        #endregion
    }
}
