using System.IO;
using System.Linq;
using Xunit;

namespace ValreRo.Tests
{
    // the actions behind the licence gate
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
                Assert.False(app.Delete(file));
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

                Assert.True(app.Copy(file, output));
                Assert.True(app.Copy(Path.Combine(temp.Path, "tree"), output));
                Assert.Equal("one", File.ReadAllText(Path.Combine(output, "a.txt")));
                Assert.Equal("two", File.ReadAllText(Path.Combine(output, "tree", "sub", "b.txt")));
            }
        }
    }
}
