using System;
using System.IO;

namespace ConfigParserAndValidator.Tests
{
    static class TestFiles
    {
        /// <summary>
        /// Writes the text to a file of the given name in a new temp folder and returns its path.
        /// </summary>
        internal static String Write(String name, String text)
        {
            String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            String path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
