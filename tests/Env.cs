using System;
using System.IO;

namespace BRDExporter.Tests
{
    /// <summary>
    /// Points the per-user data and the host's "Electric" library at folders of the tests' own.
    /// </summary>
    static class Env
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "brd-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Electric = Path.Combine(Root, "Electric") + Path.DirectorySeparatorChar;

        static Env()
        {
            Directory.CreateDirectory(Electric);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "user"));
            Environment.SetEnvironmentVariable(TFlex.Application.LibrariesSetting, "Electric=" + Electric);
        }

        public static string Folder()
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Runs the action while the host names no libraries.
        /// </summary>
        public static void WithoutLibraries(Action action)
        {
            string libraries = Environment.GetEnvironmentVariable(TFlex.Application.LibrariesSetting);
            Environment.SetEnvironmentVariable(TFlex.Application.LibrariesSetting, null);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable(TFlex.Application.LibrariesSetting, libraries);
            }
        }

        /// <summary>
        /// Copies the tests' data files into a new folder and gives that folder.
        /// </summary>
        public static string Data(params string[] names)
        {
            string folder = Folder();
            foreach (string name in names)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), Path.Combine(folder, name));
            return folder;
        }

        /// <summary>
        /// A new copy of the empty database that ships with the plug-in.
        /// </summary>
        public static IDFDBTables Database()
        {
            string file = Path.Combine(Folder(), "electric.mdb");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(IDFDBTables).Assembly.Location), "electric.mdb"), file);
            return new IDFDBTables { FileName = file };
        }
    }
}
