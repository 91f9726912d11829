/*
 * Runs the IDF import on the board.emn and board.emp sample from Env.Data, both end to end and in
 * pieces. Dialog builds an ImportDialog with a translator over both texts and a table generator.
 * Its FileNameEx points at the board file, and the outputs are saved in the same folder. The other
 * tests call the translator in a fixed order: header, then outline, holes or placement, then
 * SetLibrary, then electrical data. They pass the result to IDFAsmTableGenerator and then to
 * TFConstructor through the Labels subclass. Results are checked in the saved text listings, where
 * Has looks for a fragment anywhere in a line.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRDImport;
using Xunit;

namespace BRDExporter.Tests
{
    public class ImportTests
    {
        static ImportDialog Dialog(string folder)
        {
            var dialog = new ImportDialog();
            // The board text is passed first and the library text second.
            dialog.Translator = new IDFTranslator(File.ReadAllText(Path.Combine(folder, "board.emn")), File.ReadAllText(Path.Combine(folder, "board.emp")));
            dialog.Generator = new IDFAsmTableGenerator();
            dialog.FileNameEx = Path.Combine(folder, "board.emn");
            return dialog;
        }

        static void Has(string[] listing, string text)
        {
            // The searched fragment is the assertion message, so a failure names what is missing.
            Assert.True(listing.Any(l => l.Contains(text)), text);
        }

        [Fact]
        public void ImportBuildsAndSavesTheBoard()
        {
            string folder = Env.Data("board.emn", "board.emp");
            ImportDialog dialog = Dialog(folder);
            Ui.Show(dialog, () =>
            {
                // The first part row is selected and given R.grb as its file and "1.2", which
                // shows up below as R.grb's ForwardLength=1.2. Item 1 of listView2 is unchecked.
                Ui.Find<CheckBox>(dialog, "checkBox1").Checked = true;
                Ui.Find<ListView>(dialog, "listView2").Items[1].Checked = false;
                Ui.Find<ListView>(dialog, "listView1").Items[0].Selected = true;
                Ui.Find<TextBox>(dialog, "textBox1").Text = Path.Combine(folder, "R.grb");
                Ui.Find<TextBox>(dialog, "textBox2").Text = "1.2";
                Ui.Press(dialog, "m_bImport");
            });

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            // A successful import closes the dialog with OK and saves board_board.grb and
            // board.grb beside the board file.
            Assert.True(File.Exists(Path.Combine(folder, "board_board.grb")));
            string[] board = File.ReadAllLines(Path.Combine(folder, "board.grb"));
            Has(board, "ConstructionOutline Start=(100; 60) End=(0; 60)");
            // The rectangular edge gives four straight segments on the board page, one of them
            // from (100; 60) to (0; 60).
            Assert.Equal(4, board.Count(l => l.Contains("ConstructionOutline") && l.EndsWith("Page=#3")));
            Has(board, "CircleOutline Center=(50; 30) Radius=5 ");
            // Besides the cut-out of radius 5, circles of radius 1.6 and 0.4 are drawn at (5; 55)
            // and (35; 10). Nothing is centred at (70; 20).
            Has(board, "CircleOutline Center=(5; 55) Radius=1.6 ");
            Has(board, "CircleOutline Center=(35; 10) Radius=0.4 ");
            Assert.DoesNotContain(board, l => l.Contains("Center=(70; 20)"));
            // The board is extruded by its thickness of 1.6 in the reverse direction, with the
            // green material.
            Has(board, "ForwardLength=1.6 Reverse=True Material=\"0, 255, 0\"");
            foreach (string part in new[] { "R.grb", "LM358_D.grb" })
                Has(File.ReadAllLines(Path.Combine(folder, part)), "Variable Value=0 External=True Hidden=True Name=\"legacySymmetry\"");
            Has(File.ReadAllLines(Path.Combine(folder, "R.grb")), "ForwardLength=1.2 Reverse=False Material=\"0, 0, 255\"");
            // R1, placed at (32.5; 10) on the top with angle 0, is inserted with its position
            // negated and a zero turn.
            Has(board, "/R.grb\" IncludeInNewBom=SelfAndChildren Transformations=[{move X -32.5; move Y -10}, {turn Z 0}, {}]");
            // U1, placed at (60; 25) on the bottom with rotation 90, also gets move Z -1.6, the
            // board thickness. A map negating X and Z then comes before the turn of 90.
            Has(board, "LM358_D.grb\" IncludeInNewBom=SelfAndChildren Transformations=[{move X -60; move Y -25; move Z -1.6}, " +
                "{map [[-1, 0, 0, 0], [0, 1, 0, 0], [0, 0, -1, 0], [0, 0, 0, 1]]; turn Z 90}, {}]");
            // Each part carries its reference designator under PositionDesignationGuid. Text is
            // drawn for R1, U1 and the board name.
            Has(board, TFConstructor.PositionDesignationGuid + "=R1");
            Has(board, TFConstructor.PositionDesignationGuid + "=U1");
            foreach (string label in new[] { "R1", "U1", "TestBoard" })
                Has(board, "LineText TextValue=\"" + label + "\"");
        }

        [Fact]
        public void ImportRefusesBadSettingsBeforeBuilding()
        {
            string folder = Env.Data("board.emn", "board.emp");
            ImportDialog dialog = Dialog(folder);
            Ui.Show(dialog, () =>
            {
                // Three bad settings are tried in turn, each corrected before the next: an output
                // folder that does not exist, an empty board name and a thickness of "abc". The
                // three messages are listed in that order.
                TextBox output = Ui.Find<TextBox>(dialog, "textBox3");
                output.Text = Path.Combine(folder, "missing");
                Ui.Press(dialog, "m_bImport");
                output.Text = folder;
                Ui.Find<TextBox>(dialog, "textBox5").Text = "";
                Ui.Press(dialog, "m_bImport");
                Ui.Find<TextBox>(dialog, "textBox5").Text = "TestBoard";
                Ui.Find<TextBox>(dialog, "textBox4").Text = "abc";
                Ui.Press(dialog, "m_bImport");
                // After every refusal the dialog stays open.
                Assert.True(dialog.Visible);
            },
            Ui.Message(Strings.IDS_FolderWriteProtected),
            Ui.Message(Strings.IDS_ERROR_NullPlateName),
            Ui.Message("Неверное значение толщины платы."));

            // No .grb file exists afterwards, so every refusal happens before anything is built or
            // saved.
            Assert.Empty(Directory.GetFiles(folder, "*.grb"));
        }

        [Fact]
        public void AddToLibraryWithoutTheLibraryKeepsThePartsInTheOutputFolder()
        {
            string folder = Env.Data("board.emn", "board.emp");
            ImportDialog dialog = Dialog(folder);
            // Everything runs with the libraries absent, and IDS_NotFindElConfig is listed three
            // times.
            Env.WithoutLibraries(() => Ui.Show(dialog, () =>
            {
                CheckBox addToLibrary = Ui.Find<CheckBox>(dialog, "checkBox4"), generate = Ui.Find<CheckBox>(dialog, "checkBox3"),
                    searchFolder = Ui.Find<CheckBox>(dialog, "checkBox6"), searchLibrary = Ui.Find<CheckBox>(dialog, "checkBox2");
                addToLibrary.Checked = true;
                generate.Checked = false;
                // generate is cleared and then set again, so its CheckedChanged handler runs even
                // if the box started checked, because that event fires only on a change.
                generate.Checked = true;
                searchFolder.Checked = true;
                Ui.Find<RadioButton>(dialog, "radioButton2").Checked = true;
                // With the folder search and radioButton2 on, the first part's file column shows
                // RES_0805.grb inside the output folder.
                Assert.Equal(Path.Combine(folder, "RES_0805.grb"), Ui.Find<ListView>(dialog, "listView1").Items[0].SubItems[1].Text);

                // The choices that the dialog keeps go back to those that the other tests start from.
                addToLibrary.Checked = false;
                searchLibrary.Checked = false;
                searchFolder.Checked = false;
                Ui.Find<RadioButton>(dialog, "radioButton1").Checked = true;
            },
            Ui.Message(Strings.IDS_NotFindElConfig), Ui.Message(Strings.IDS_NotFindElConfig), Ui.Message(Strings.IDS_NotFindElConfig)));
        }

        [Fact]
        public void AsmTableTakesEachPartFromDatabaseFolderOrGeneration()
        {
            string folder = Env.Data("board.emn", "board.emp");
            // An empty LM358_D.grb gives U1 a file in the folder.
            File.WriteAllText(Path.Combine(folder, "LM358_D.grb"), "");
            var translator = new IDFTranslator(File.ReadAllText(Path.Combine(folder, "board.emn")), File.ReadAllText(Path.Combine(folder, "board.emp")));
            translator.GetHeader(out IDFHeader header);
            translator.GetPlacement(header, out IDFPlacement placement);
            // SetLibrary switches the translator to the library text before GetElectrical, which
            // still receives the board header.
            translator.SetLibrary();
            translator.GetElectrical(header, out IDFElectrical electrical);
            IDFDBTables database = Env.Database();
            // The database holds only RC0805, with a path under the Electric library.
            database.CreateComponent(new IDFDBComponent { PartName = "RC0805", CaseName = "RES_0805", Path = "<Electric>rc.grb", Configuration = "Default" });
            var generator = new IDFAsmTableGenerator { Placement = placement, Electrical = electrical };

            IDFAssemblageTable table = null;
            // RC0805 is taken from the database with its stored path, and LM358_D from the folder.
            // Neither is marked generated.
            generator.CreateAsmTable(folder, true, true, true, ref table, database, true);
            Assert.True(table.Nodes[0].IsLibFounded && !table.Nodes[0].IsFounded && !table.Nodes[0].IsGenerated);
            Assert.Equal("<Electric>rc.grb", table.Nodes[0].Path);
            Assert.True(table.Nodes[1].IsFounded && !table.Nodes[1].IsLibFounded && !table.Nodes[1].IsGenerated);
            Assert.Equal(Path.Combine(folder, "LM358_D.grb"), table.Nodes[1].Path);

            // Refreshing the same table without the database generates what the folder lacks.
            generator.CreateAsmTable(folder, true, true, false, ref table, database, true);
            // RC0805 loses its database mark and is generated under the folder with its part name.
            // LM358_D is still found in the folder.
            Assert.True(table.Nodes[0].IsGenerated && !table.Nodes[0].IsLibFounded);
            Assert.Equal(Path.Combine(folder, "RC0805.grb"), table.Nodes[0].Path);
            Assert.True(table.Nodes[1].IsFounded);

            // A placement with no parts gives a table with none, as often as it is asked for.
            IDFAssemblageTable none = null;
            var empty = new IDFAsmTableGenerator { Placement = new IDFPlacement(), Electrical = electrical };
            // Both calls on the empty placement return true and leave Nodes null.
            Assert.True(empty.CreateAsmTable(folder, true, true, true, ref none, database, true));
            Assert.True(empty.CreateAsmTable(folder, true, true, true, ref none, database, true));
            Assert.Null(none.Nodes);
        }

        /// <summary>
        /// Wraps three TFConstructor placement methods so each gives an array of x, y and angle, or
        /// null when the method returns false.
        /// </summary>
        class Labels : TFConstructor
        {
            public double[] In3D(IDFHeader header, IDFPlacementNode node, IDFAssemblageTable table)
            {
                return GetNodePlacement3D(header, node, table, out double x, out double y, out double angle, true) ? new[] { x, y, angle } : null;
            }

            public double[] ByDefault(IDFHeader header, IDFPlacementNode node, IDFDrilledHoles holes, IDFElectrical electrical)
            {
                return GetNodePlacementDefault(header, node, holes, electrical, out double x, out double y, out double angle) ? new[] { x, y, angle } : null;
            }

            public double[] ByHoles(IDFPlacementNode node, IDFDrilledHoles holes)
            {
                return GetNodePlacementByDrilledHoles(node, holes, node.UserReference, out double x, out double y, out double angle) ? new[] { x, y, angle } : null;
            }
        }

        [Fact]
        public void LabelPositionFallsBackFromPartToOutlineToHoles()
        {
            string folder = Env.Data("board.emn", "board.emp");
            // An empty document saved as RC0805.grb gives R1 a part file, while U1 has none.
            TFlex.Application.NewDocument(true).SaveAs(Path.Combine(folder, "RC0805.grb"));
            var translator = new IDFTranslator(File.ReadAllText(Path.Combine(folder, "board.emn")), File.ReadAllText(Path.Combine(folder, "board.emp")));
            translator.GetHeader(out IDFHeader header);
            translator.GetOutline(header, out IDFBoardOutline outline);
            translator.GetDrilledHoles(header, out IDFDrilledHoles holes);
            translator.GetPlacement(header, out IDFPlacement placement);
            translator.SetLibrary();
            translator.GetElectrical(header, out IDFElectrical electrical);
            IDFAssemblageTable table = null;
            // The table is built from the folder alone, with a null database.
            new IDFAsmTableGenerator { Placement = placement, Electrical = electrical }.CreateAsmTable(folder, true, false, false, ref table, null, true);
            var labels = new Labels { StatusDialog = new SearchDlg() };
            labels.CreatePage();
            // The placement is drawn before any label position is asked for.
            labels.DrawPlacement(header, outline, holes, placement, table, true);
            IDFPlacementNode r1 = placement.Nodes[0], u1 = placement.Nodes[1];

            // R1's part gives (32.5, 10) at angle 0. U1, having no part file, gives null.
            Assert.Equal(new[] { 32.5, 10, 0 }, labels.In3D(header, r1, table));
            Assert.Null(labels.In3D(header, u1, table));
            // The default position comes out 1 above R1's y of 10. With an empty electrical set
            // the method returns false.
            Assert.Equal(new[] { 32.5, 11, 0 }, labels.ByDefault(header, r1, holes, electrical));
            Assert.Null(labels.ByDefault(header, r1, holes, new IDFElectrical { Nodes = new IDFElectricalNode[0] }));
            // From the drilled holes R1 gets y = 10.4, and U1 gets null.
            Assert.Equal(new[] { 32.5, 10.4, 0 }, labels.ByHoles(r1, holes));
            Assert.Null(labels.ByHoles(u1, holes));
        }
    }
}
