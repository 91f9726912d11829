// Stands in for the CAD host program's part in running a plug-in: it creates the plug-in through
// its Factory and initializes it; its File menu holds Close, what the plug-in inserted after it,
// and Import..., which asks the plug-in for its filters and hands it the chosen file.
using System;
using System.Linq;
using System.Windows.Forms;
using TFlex;

namespace Host
{
    public class HostWindow : Form
    {
        private readonly Plugin m_plugin;

        public HostWindow(PluginFactory factory)
        {
            Text = factory.Name;
            Width = 480;
            m_plugin = factory.CreateInstance();
            m_plugin.OnInitialize();
            m_plugin.OnCreateTools();

            FileMenu = new ToolStripMenuItem("File");
            FileMenu.DropDownItems.Add("Close", null, (s, e) => Close());
            foreach (MainWindow.SubMenu sub in TFlex.Application.ActiveMainWindow.SubMenus.Where(m => m.Plugin == m_plugin))
            {
                var item = new ToolStripMenuItem(sub.Caption);
                foreach (var command in sub.Menu.Items)
                    item.DropDownItems.Add(command.Value, null, (s, e) => m_plugin.OnCommand(TFlex.Application.ActiveDocument, command.Key));
                FileMenu.DropDownItems.Add(item);
            }
            FileMenu.DropDownItems.Add("Import...", null, (s, e) => Import());
            var menu = new MenuStrip();
            menu.Items.Add(FileMenu);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        public ToolStripMenuItem FileMenu { get; private set; }

        private void Import()
        {
            var showing = new ShowingImportExportDialogEventArgs();
            m_plugin.ShowingImportDialogEventHandler(showing);
            var dialog = new OpenFileDialog { Filter = string.Join("|", showing.Filters) };
            if (dialog.ShowDialog(this) == DialogResult.OK)
                Import(dialog.FileName);
        }

        /// <summary>
        /// Hands the chosen file to the plug-in, as the host's import dialog does once it is shown.
        /// </summary>
        public ImportExportDialogShownEventArgs Import(string path)
        {
            var shown = new ImportExportDialogShownEventArgs(path);
            m_plugin.ImportDialogShownEventHandler(shown);
            return shown;
        }

        [STAThread]
        public static void Main()
        {
            System.Windows.Forms.Application.Run(new HostWindow(new BRDExporter.Factory()));
        }
    }
}
