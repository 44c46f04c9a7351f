/*
 * Tests how paths are shortened for recent-file display, reaching the RecentFile members by
 * reflection, and checks the case-insensitive text match used for search.
 */
using System;
using IsoConfigEditor;
using Xunit;

namespace IsoConfigEditor.Tests
{
    public class RecentFileTests
    {
        // RecentFile is internal: reached through reflection.
        static string Shorten(string path, int maxLength) =>
            (string)Type.GetType("IsoConfigEditor.RecentFile, IsoConfigEditor").GetMethod("ShortenPathname").Invoke(null, new object[] { path, maxLength });

        /// <summary>
        /// Builds a RecentFile for the path and reads its DisplayPath property.
        /// </summary>
        static string DisplayPath(string path)
        {
            Type recentFile = Type.GetType("IsoConfigEditor.RecentFile, IsoConfigEditor");
            return (string)recentFile.GetProperty("DisplayPath").GetValue(Activator.CreateInstance(recentFile, path));
        }

        [Fact]
        public void DisplayPathKeepsAShortPath()
        {
            Assert.Equal("/plant/iso/IsoConfig.xml", DisplayPath("/plant/iso/IsoConfig.xml"));
        }

        [Fact]
        public void LongDirectoriesAreDroppedAroundTheLongest()
        {
            // The result uses backslashes after the root, keeps the first two and the last
            // directories, and replaces the rest with "...". It comes to 43 characters, within the
            // limit of 50.
            string path = "/plant/projects/northwind/a-very-long-directory-name-for-the-project/config/isometric/IsoConfig.xml";
            Assert.Equal("/plant\\projects\\...\\isometric\\IsoConfig.xml", Shorten(path, 50));
        }

        [Fact]
        public void ALongFileNameIsCut()
        {
            // The 64-character file name is cut to 42 letters plus "...", so "/...\" plus 42 plus
            // "..." makes exactly 50. In the limit-8 case "a.xml" is kept whole, giving 10
            // characters.
            string path = "/plant/iso/" + new string('n', 60) + ".xml";
            Assert.Equal("/...\\" + new string('n', 42) + "...", Shorten(path, 50));
            Assert.Equal("/...\\a.xml", Shorten("/plant/iso/a.xml", 8));
        }

        [Fact]
        public void SearchTextMatchesInAnyCase()
        {
            Assert.True("<Pipe Size=\"2\"/>".Contains("pipe", StringComparison.InvariantCultureIgnoreCase));
            // An empty search string matches any text.
            Assert.True("Pipe".Contains("", StringComparison.InvariantCultureIgnoreCase));
            Assert.False("Pipe".Contains("Flange", StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
