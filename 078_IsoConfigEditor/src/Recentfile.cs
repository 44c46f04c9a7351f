using System;
using System.Linq;
using System.IO;

namespace IsoConfigEditor
{
    /// <summary>
    /// Shorten path name to a fixed display length.
    /// </summary>
    class RecentFile
    {
        public String DisplayPath
        {
            get
            {
                // The display text is capped near 50 characters.
                return ShortenPathname(Filepath, 50);
            }
        }

        public String Filepath = "";

        public RecentFile(String filepath)
        {
            Filepath = filepath;
        }

        /// <summary>
        /// code to shorten path
        /// </summary>
        public static string ShortenPathname(string pathname, int maxLength)
        {
            if (pathname.Length <= maxLength)
                return pathname;

            // otherwise, try to squeeze it
            string root = Path.GetPathRoot(pathname);
            // A drive root such as "C:\" already ends in a separator. A longer root, such as a UNC
            // share, does not, so one is appended.
            if (root.Length > 3)
                root += Path.DirectorySeparatorChar;

            // Splits on both separator kinds. The last element is the file name.
            string[] elements = pathname.Substring(root.Length).Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            int filenameIndex = elements.GetLength(0) - 1;

            if (elements.GetLength(0) == 1) // pathname is just a root and filename
            {
                if (elements[0].Length > 5) // long filename
                {
                    // The result keeps only 3 characters of the name plus "...".
                    if (root.Length + 6 >= maxLength) // the root is too long, just cut it off
                        return root + elements[0].Substring(0, 3) + "...";
                    return pathname.Substring(0, maxLength - 3) + "...";
                }
            }
            else // more than just a root and filename
            {
                // The 4 reserves room for the "...\" that replaces the directories.
                if (root.Length + 4 + elements[filenameIndex].Length > maxLength) // long filename
                {
                    root += "...\\";

                    int len = elements[filenameIndex].Length;
                    // A short name is kept whole, even if the result still exceeds maxLength.
                    if (len < 6)
                        return root + elements[filenameIndex];

                    // pathname is still too long, show only a bit of the filename
                    int remainingLength;
                    if (root.Length + 6 >= maxLength)
                        remainingLength = 3;
                    else
                        remainingLength = maxLength - root.Length - 3;

                    return root + elements[filenameIndex].Substring(0, remainingLength) + "...";
                }
                else if (elements.GetLength(0) == 2)
                {
                    // pathname is just a long root and a filename
                    return root + "...\\" + elements[1];
                }

                // long path, show a couple of directories
                int charCounter = 0;
                // Finds the longest directory, excluding the file name. On ties, the first one
                // wins.
                int longestIndex = 0;
                for (int i = 0; i < filenameIndex; i++)
                {
                    if (elements[i].Length > charCounter)
                    {
                        longestIndex = i;
                        charCounter = elements[i].Length;
                    }
                }

                // shorten longest
                int len1 = pathname.Length - charCounter + 3;
                // now try to remove other elements from the end
                int end = longestIndex + 1;
                // Alternately drops a directory left and right of the gap. The loop stops once the
                // estimate fits or nothing more can be dropped, so the result may still be too
                // long.
                while (len1 > maxLength)
                {
                    if (longestIndex > 0)
                        len1 -= (elements[--longestIndex].Length - 1);
                    if (len1 <= maxLength)
                        break;
                    if (end < filenameIndex)
                        len1 -= (elements[++end].Length - 1);
                    if (longestIndex == 0 && end == filenameIndex)
                        break;
                }

                for (int i = 0; i < longestIndex; i++)
                {
                    root += elements[i] + "\\";
                }

                root += "...\\";

                for (int i = end; i < filenameIndex; i++)
                {
                    root += elements[i] + "\\";
                }

                return root + elements[filenameIndex];
            }

            // A bare root plus a name of 5 characters or fewer is returned unchanged, even when
            // over maxLength.
            return pathname;
        }
    }
}
