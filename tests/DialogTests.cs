/*
 * Drives the application's forms in process. It covers the library editor's add, edit and delete
 * buttons, the folder search that marks found parts, and the host window's File menu and the
 * import it starts. Controls are reached by their designer names, such as listView1 or button2.
 * Menu items are picked by index, so these tests depend on the menu order checked in
 * HostFileMenuHoldsTheBoardsSubmenuAfterClose.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRDImport;
using Host;
using Xunit;

namespace BRDExporter.Tests
{
    public class DialogTests
    {
        static ListViewItem Item(ListView list, string part)
        {
            // SingleOrDefault gives null when no item has the text and throws when two do, so a
            // part name has to stay unique in the list.
            return list.Items.Cast<ListViewItem>().SingleOrDefault(i => i.Text == part);
        }

        [Fact]
        public void LibraryEditorListsAddsEditsAndDeletes()
        {
            // A fresh GUID keeps the part name apart from rows the library already holds. That is
            // also why every count is compared with before.
            string part = "P" + Guid.NewGuid().ToString("N");
            var dialog = new LibraryDlg();
            Ui.Show(dialog, () =>
            {
                ListView list = Ui.Find<ListView>(dialog, "listView1");
                int before = list.Items.Count;
                Ui.Find<TextBox>(dialog, "textBox1").Text = part;
                Ui.Find<TextBox>(dialog, "textBox2").Text = "C" + part;
                Ui.Find<TextBox>(dialog, "textBox3").Text = "<Electric>a.grb";
                Ui.Press(dialog, "button2");
                Assert.Equal(before + 1, list.Items.Count);
                // A second add with the same name leaves the count unchanged. IDS_ERROR_SameItem
                // is the message listed for it.
                Ui.Press(dialog, "button2");
                Assert.Equal(before + 1, list.Items.Count);

                // Selecting the row loads its fields into the text boxes, with the path still in
                // its <Electric> form.
                Item(list, part).Selected = true;
                Assert.Equal("<Electric>a.grb", Ui.Find<TextBox>(dialog, "textBox3").Text);
                Ui.Find<TextBox>(dialog, "textBox3").Text = Env.Electric + "b.grb";
                // button4 saves the edit. The full library path typed in is shown back as
                // "<Electric>b.grb", and the configuration stays "Default".
                Ui.Press(dialog, "button4");
                Assert.Equal(new[] { part, "C" + part, "<Electric>b.grb", "Default" }, Item(list, part).SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

                Item(list, part).Selected = true;
                // button3 removes the selected row, so the lookup then finds nothing.
                Ui.Press(dialog, "button3");
                Assert.Null(Item(list, part));

                Ui.Find<TextBox>(dialog, "textBox1").Text = "";
                // An empty part name adds nothing and goes with IDS_ERROR_NullItemName, which
                // leaves the list at its starting count.
                Ui.Press(dialog, "button2");
                Assert.Equal(before, list.Items.Count);
            },
            Ui.Message(Strings.IDS_ERROR_SameItem),
            Ui.Message(Strings.IDS_ERROR_NullItemName));
        }

        [Fact]
        public void FolderSearchMarksThePartsFoundThere()
        {
            string folder = Env.Folder();
            File.WriteAllText(Path.Combine(folder, "RC0805.grb"), "");
            // Only RC0805 has a file in the folder, and it starts marked as generated.
            var table = new IDFAssemblageTable { Nodes = new[] { new IDFAssemblageElement { PartName = "RC0805", IsGenerated = true }, new IDFAssemblageElement { PartName = "LM358_D" } } };
            var dialog = new SearchDlg { AsmTable = table, Path = folder };

            // The search ends with OK. The found part gets the full path of its file and loses the
            // generated mark, while LM358_D stays unfound.
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.True(table.Nodes[0].IsFounded && !table.Nodes[0].IsGenerated);
            Assert.Equal(Path.Combine(folder, "RC0805.grb"), table.Nodes[0].Path);
            Assert.False(table.Nodes[1].IsFounded);
        }

        [Fact]
        public void HostFileMenuHoldsTheBoardsSubmenuAfterClose()
        {
            var host = new HostWindow(new Factory());
            ToolStripItem[] items = host.FileMenu.DropDownItems.Cast<ToolStripItem>().ToArray();
            // The items stand in the order Close, Boards submenu, Import..., and the Boards
            // submenu holds exactly one item.
            Assert.Equal(new[] { "Close", Strings.IDS_Boards, "Import..." }, items.Select(i => i.Text));
            Assert.Equal(Strings.IDS_LibElems, Assert.Single(((ToolStripMenuItem)items[1]).DropDownItems.Cast<ToolStripItem>()).Text);
        }

        [Fact]
        public void MenuImportOpensTheChosenBoardAndAsksForAMissingLibrary()
        {
            string folder = Env.Data("board.emn", "board.emp");
            string board = Path.Combine(folder, "board.brd");
            // The board file gets the .brd extension. After it is chosen, IDS_ERROR_WrongIDFLib is
            // listed and the .emp library file is then chosen.
            File.Move(Path.Combine(folder, "board.emn"), board);
            var host = new HostWindow(new Factory());
            string[] shown = null;
            // DropDownItems[1] is the Boards submenu, and its only item is the one clicked.
            Ui.Run(() => ((ToolStripMenuItem)host.FileMenu.DropDownItems[1]).DropDownItems[0].PerformClick(),
                Ui.OpenFile(board),
                Ui.Message(Strings.IDS_ERROR_WrongIDFLib),
                Ui.OpenFile(Path.Combine(folder, "board.emp")),
                Ui.Form<ImportDialog>(dialog =>
                {
                    // The dialog shows the chosen board path and the name TestBoard from the board
                    // header. It is closed without importing.
                    shown = new[] { Ui.Find<TextBox>(dialog, "FileName").Text, Ui.Find<TextBox>(dialog, "textBox5").Text };
                    dialog.Close();
                }));
            Assert.Equal(new[] { board, "TestBoard" }, shown);
        }

        [Fact]
        public void HostImportIsRefusedWithoutTheLicence()
        {
            string folder = Env.Data("board.emn", "board.emp");
            var host = new HostWindow(new Factory());
            string filter = null;
            Func<Form, bool> open = Ui.OpenFile(Path.Combine(folder, "board.emn"));
            Ui.Run(() => host.FileMenu.DropDownItems[2].PerformClick(),
                form =>
                {
                    // The file dialog's filter text is taken from its first ComboBox before the
                    // dialog is handed to the file chooser.
                    filter = form.Controls.Cast<Control>().FirstOrDefault(c => c.GetType() == typeof(ComboBox))?.Text;
                    return open(form);
                },
                Ui.Message(Strings.IDS_NoLicenceFound));
            // The selected filter is the part of IDS_AppFilesFilter before its first '|'. Once the
            // licence is refused, no board.grb is written.
            Assert.Equal(Strings.IDS_AppFilesFilter.Split('|')[0], filter);
            Assert.False(File.Exists(Path.Combine(folder, "board.grb")));
        }
    }
}
