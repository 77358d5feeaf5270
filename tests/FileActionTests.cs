/*
 * Exercises delete, copy and rename through TestAppProbe, plus LongPath and CopyRename directly.
 * Each test works inside its own TempFolder, which is removed afterwards.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ValreRo.Tests
{
    // the actions behind the licence gate, with the stand-ins of stubs/ for kernel32 and DeleteLocked
    public class FileActionTests
    {
        [Fact]
        public void DeleteRemovesAFileAndAFolderTree()
        {
            using (TempFolder temp = new TempFolder())
            {
                TestAppProbe app = new TestAppProbe();
                string file = temp.File("a.txt");
                temp.File("tree/sub/b.txt");

                Assert.True(app.Delete(file));
                Assert.True(app.Delete(Path.Combine(temp.Path, "tree")));
                Assert.Empty(Directory.GetFileSystemEntries(temp.Path));
                // The file is already gone, so a second delete must report failure.
                Assert.False(app.Delete(file));

                // a path too long for System.IO, given with its \\?\ prefix as the usage shows
                string deep = Path.Combine(temp.Path, string.Join("/", Enumerable.Repeat("folder", 40)));
                temp.File(deep + "/c.txt");
                // Slashes are turned into backslashes because paths with the "\\?\" prefix are
                // passed on without normalisation.
                Assert.True(app.Delete("\\\\?\\" + deep.Replace('/', '\\')));
                Assert.False(Directory.Exists(deep));
            }
        }

        [Fact]
        public void CopyPutsAFileAndAFolderTreeInTheOutputFolder()
        {
            using (TempFolder temp = new TempFolder())
            {
                TestAppProbe app = new TestAppProbe();
                string file = temp.File("a.txt", "one");
                temp.File("tree/sub/b.txt", "two");
                string output = Path.Combine(temp.Path, "out");
                Directory.CreateDirectory(output);

                // Copying into an output folder keeps the source's name, so the file lands as
                // out\a.txt.
                Assert.True(app.Copy(file, output));
                Assert.True(app.Copy(Path.Combine(temp.Path, "tree"), output));
                Assert.Equal("one", File.ReadAllText(Path.Combine(output, "a.txt")));
                Assert.Equal("two", File.ReadAllText(Path.Combine(output, "tree", "sub", "b.txt")));

                // a part that cannot be copied fails the copy, and the fallback copies the rest
                temp.File("tree/a.txt", "three");
                Directory.Delete(Path.Combine(output, "tree"), true);
                // A file named sub sits where the copy must create a folder, so making that folder
                // and copying b.txt into it both fail.
                temp.File("out/tree/sub", "a file where the copy needs a folder");
                Assert.False(app.Copy(Path.Combine(temp.Path, "tree"), output));
                Assert.Equal("three", File.ReadAllText(Path.Combine(output, "tree", "a.txt")));
            }
        }

        [Fact]
        public void RemoveShortensEveryFileNameKeepingExtensions()
        {
            using (TempFolder temp = new TempFolder())
            {
                temp.File("folder/report123.txt");
                temp.File("folder/sub/notes456.md");
                // length is static, so it stays set for later code. With 3, "report123" loses its
                // last three characters and becomes "report".
                TestApp.length = 3;

                Assert.True(TestAppProbe.Rename(Path.Combine(temp.Path, "folder"), temp.Path));

                Assert.True(File.Exists(Path.Combine(temp.Path, "folder", "report.txt")));
                Assert.True(File.Exists(Path.Combine(temp.Path, "folder", "sub", "notes.md")));
                // Exactly two files confirms that the files were renamed in place, leaving neither
                // an old name behind nor a copy in the destination.
                Assert.Equal(2, Directory.GetFiles(temp.Path, "*", SearchOption.AllDirectories).Length);
            }
        }

        [Fact]
        public void LongPathListsFoldersAfterTheirContentsAndDeletesThemAll()
        {
            using (TempFolder temp = new TempFolder())
            {
                temp.File("top.txt");
                temp.File("a/b/deep.txt");
                string root = "\\\\?\\" + temp.Path;

                var entries = LongPath.FindFilesAndDirs(root);

                // There are four entries: top.txt, a, a\b and a\b\deep.txt.
                Assert.Equal(4, entries.Count);
                Assert.True(entries.IndexOf(root + "\\a\\b\\deep.txt") < entries.IndexOf(root + "\\a\\b"));
                Assert.True(entries.IndexOf(root + "\\a\\b") < entries.IndexOf(root + "\\a"));
                Assert.Contains(root + "\\top.txt", entries);
                // All deletes in list order and stops at the first failure, so this passes only if
                // every folder follows its contents.
                Assert.True(entries.All(LongPath.DeleteFolderPathTooLong));
                // The root is empty by now, so RemoveDirectory can take it. TempFolder's Dispose
                // then finds nothing to delete.
                Assert.True(LongPath.DeleteFolderPathTooLong(root));
                Assert.False(Directory.Exists(temp.Path));
            }
        }

        [Fact]
        public void XCopyAndForceDeleteWorkOnTheirFiles()
        {
            using (TempFolder temp = new TempFolder())
            {
                string file = temp.File("a.txt", "locked");
                string copy = Path.Combine(temp.Path, "b.txt");

                Assert.True(new CopyRename().XCopy("\\\\?\\" + file, copy));
                Assert.Equal("locked", File.ReadAllText(copy));
                Assert.True(new TestAppProbe().ForceDelete(file));
                Assert.False(File.Exists(file));
            }
        }
    }
}
