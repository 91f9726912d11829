/*
 * Exercises the IDFDBTables component store on a database from Env.Database: adding, finding,
 * replacing, listing, deleting, library paths and converting an older table layout. Row flattens a
 * component to part, case, path and configuration, in that order, so it can be compared with a
 * plain array. Nodes is checked only after ReadAllComponents, which fills it from the table.
 */
using System.IO;
using System.Windows.Forms;
using BRDImport;
using Mono.Data.Sqlite;
using Xunit;

namespace BRDExporter.Tests
{
    public class DatabaseTests
    {
        static string[] Row(IDFDBComponent component)
        {
            return new[] { component.PartName, component.CaseName, component.Path, component.Configuration };
        }

        [Fact]
        public void ComponentIsAddedFoundReplacedListedAndDeleted()
        {
            IDFDBTables database = Env.Database();
            database.CreateComponent(new IDFDBComponent { PartName = "RC0805", CaseName = "RES_0805", Path = "/models/rc.grb", Configuration = "Default" });

            var byPart = new IDFDBComponent { PartName = "RC0805" };
            // With true the search goes by PartName and fills the other fields of the ref
            // argument. With false it goes by CaseName and fills PartName. An unknown part gives
            // false.
            Assert.True(database.FindElement(ref byPart, true));
            Assert.Equal(new[] { "RC0805", "RES_0805", "/models/rc.grb", "Default" }, Row(byPart));
            var byCase = new IDFDBComponent { CaseName = "RES_0805" };
            Assert.True(database.FindElement(ref byCase, false));
            Assert.Equal("RC0805", byCase.PartName);
            var missing = new IDFDBComponent { PartName = "SOIC8" };
            Assert.False(database.FindElement(ref missing, true));

            // A path under the Electric library (Env.Electric) is stored with the library name in
            // place of its folder, as "<Electric>rc.grb". The replace keeps a single row for the
            // part.
            database.ReplaceComponent(new IDFDBComponent { PartName = "RC0805", CaseName = "R", Path = Env.Electric + "rc.grb", Configuration = "Big" });
            Assert.True(database.ReadAllComponents());
            Assert.Equal(new[] { "RC0805", "R", "<Electric>rc.grb", "Big" }, Row(Assert.Single(database.Nodes)));
            // Without the "Electric" library the row is replaced with its path as given.
            Env.WithoutLibraries(() => database.ReplaceComponent(new IDFDBComponent { PartName = "RC0805", CaseName = "R", Path = Env.Electric + "rc.grb", Configuration = "Big" }));
            database.ReadAllComponents();
            Assert.Equal(new[] { "RC0805", "R", Env.Electric + "rc.grb", "Big" }, Row(Assert.Single(database.Nodes)));

            // Only PartName is given, and the whole row is removed.
            database.DeleteComponent(new IDFDBComponent { PartName = "RC0805" });
            database.ReadAllComponents();
            Assert.Empty(database.Nodes);
        }

        [Fact]
        public void WithoutTheSettingsFileTheDefaultConnectionServesSilently()
        {
            IDFDBTables database = Env.Database();
            // Settings.txt beside the IDFDBTables assembly is moved aside for this test. The
            // finally block always moves it back, so the other tests still find it.
            string settings = Path.Combine(Path.GetDirectoryName(typeof(IDFDBTables).Assembly.Location), "Settings.txt");
            File.Move(settings, settings + ".off");
            try
            {
                // The answer to any message box is left over when none is shown.
                Assert.Equal(1, Ui.Answer(() => Assert.True(database.ReadAllComponents()), new[] { Ui.Message("") }));
            }
            finally
            {
                File.Move(settings + ".off", settings);
            }
        }

        [Fact]
        public void NewComponentInTheElectricLibraryIsKeptByLibraryName()
        {
            IDFDBTables database = Env.Database();
            // One path lies under the Electric library and one does not. The test expects the rows
            // to be read back in the order they were added.
            database.AddNewComponent(new IDFDBComponent { PartName = "U1", CaseName = "SO8", Path = Env.Electric + "so8.grb", Configuration = "Default" });
            database.AddNewComponent(new IDFDBComponent { PartName = "U2", CaseName = "SO14", Path = "/models/so14.grb", Configuration = "Default" });

            database.ReadAllComponents();
            Assert.Equal("<Electric>so8.grb", database.Nodes[0].Path);
            // FullPath turns the stored library name back into the library folder.
            Assert.Equal(Env.Electric + "so8.grb", database.Nodes[0].FullPath);
            Assert.Equal("/models/so14.grb", database.Nodes[1].Path);
        }

        [Fact]
        public void OnlyTheOldLayoutIsConverted()
        {
            IDFDBTables current = Env.Database();
            current.CreateComponent(new IDFDBComponent { PartName = "RC0805", CaseName = "RES_0805", Path = "/models/rc.grb", Configuration = "Default" });
            // A table already in the current layout is left as it is, and the call still returns
            // true.
            Assert.True(current.ConvertOldTable());
            current.ReadAllComponents();
            Assert.Equal(new[] { "RC0805", "RES_0805", "/models/rc.grb", "Default" }, Row(Assert.Single(current.Nodes)));

            string file = Path.Combine(Env.Folder(), "old.mdb");
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // The old layout has no CaseName column. The using block disposes the connection
                // before IDFDBTables opens the same file.
                command.CommandText = "CREATE TABLE Components (PartName TEXT NOT NULL, Path TEXT NOT NULL, Configuration TEXT NOT NULL);" +
                    "INSERT INTO Components VALUES ('RC0805', '/models/rc.grb', 'Default')";
                command.ExecuteNonQuery();
            }
            var old = new IDFDBTables { FileName = file };
            bool converted = false;
            // The conversion runs with the IDS_ERROR_NewDBVersion message and the Yes result
            // listed beside it.
            Ui.Run(() => converted = old.ConvertOldTable(), Ui.Message(Strings.IDS_ERROR_NewDBVersion, DialogResult.Yes));
            Assert.True(converted);
            old.ReadAllComponents();
            // The converted row gets a single space as its CaseName, and the other three fields
            // are kept.
            Assert.Equal(new[] { "RC0805", " ", "/models/rc.grb", "Default" }, Row(Assert.Single(old.Nodes)));
        }
    }
}
