// Stands in for the CAD host's API (the application, its plug-in slots and its libraries): only
// the members that the plug-in calls, enough to let the plug-in's code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TFlex.Model;

namespace TFlex
{
    public static class Application
    {
        /// <summary>
        /// The setting that names the libraries: "Name=folder" pairs separated by ';'.
        /// </summary>
        public const string LibrariesSetting = "CAD_LIBRARIES";

        private static MainWindow s_mainWindow;
        private static readonly List<Document> s_documents = new List<Document>();

        public static Document ActiveDocument { get; set; }

        public static MainWindow ActiveMainWindow
        {
            get { return s_mainWindow ?? (s_mainWindow = new MainWindow()); }
        }

        public static Version Version
        {
            get { return typeof(Application).Assembly.GetName().Version; }
        }

        public static Settings Settings { get; } = new Settings();

        public static LibraryConfigurations LibraryConfigurations
        {
            get { return new LibraryConfigurations(Environment.GetEnvironmentVariable(LibrariesSetting)); }
        }

        /// <summary>
        /// The prototype is ignored here and every new document starts empty, whereas the host
        /// builds the new document from the named prototype.
        /// </summary>
        public static Document NewDocument(string prototype)
        {
            return NewDocument(true);
        }

        public static Document NewDocument(bool visible)
        {
            s_documents.Add(ActiveDocument = new Document());
            return ActiveDocument;
        }

        /// <summary>
        /// A closed document is forgotten, and the last one still open becomes the active one.
        /// </summary>
        internal static void Close(Document document)
        {
            s_documents.Remove(document);
            ActiveDocument = s_documents.LastOrDefault();
        }

        public static void InitializeCustomLicense(int slot)
        {
        }

        /// <summary>
        /// No licence can be had here: the answer is always no.
        /// </summary>
        public static bool GetCustomLicenseStatus(int slot)
        {
            return false;
        }
    }

    public class Settings
    {
        public FileSettings Files { get; } = new FileSettings();
    }

    public class FileSettings
    {
        public string Prototype3DAssemblyName { get; set; }
    }

    public class Library
    {
        public string Name { get; internal set; }
        public string FullPath { get; internal set; }
    }

    public class LibraryConfiguration
    {
        internal readonly List<Library> Libraries = new List<Library>();

        public int Count
        {
            get { return Libraries.Count; }
        }

        public Library GetLibrary(int index)
        {
            return Libraries[index];
        }
    }

    public class LibraryConfigurations
    {
        private readonly LibraryConfiguration m_configuration = new LibraryConfiguration();

        internal LibraryConfigurations(string setting)
        {
            foreach (string pair in (setting ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                m_configuration.Libraries.Add(new Library
                {
                    Name = parts[0],
                    FullPath = Path.GetFullPath(parts[1]).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar
                });
            }
        }

        public int Count
        {
            get { return 1; }
        }

        public LibraryConfiguration GetLibraryConfiguration(int index)
        {
            return m_configuration;
        }

        /// <summary>
        /// Resolves a "&lt;Library&gt;file" path; any other path is returned as it is.
        /// </summary>
        internal string Resolve(string path)
        {
            if (!path.StartsWith("<"))
                return path;
            int end = path.IndexOf('>');
            Library library = m_configuration.Libraries.FirstOrDefault(l => l.Name == path.Substring(1, end - 1));
            return library == null ? path : library.FullPath + path.Substring(end + 1);
        }
    }

    public abstract class PluginFactory
    {
        public abstract Plugin CreateInstance();
        public abstract Guid ID { get; }
        public abstract string Name { get; }
    }

    public abstract class Plugin
    {
        protected Plugin(PluginFactory factory)
        {
        }

        protected internal virtual void OnInitialize()
        {
        }

        protected internal virtual void OnCreateTools()
        {
        }

        protected internal virtual void OnCommand(Document document, int id)
        {
        }

        protected internal virtual void ShowingImportDialogEventHandler(ShowingImportExportDialogEventArgs args)
        {
        }

        protected internal virtual void ImportDialogShownEventHandler(ImportExportDialogShownEventArgs args)
        {
        }

        protected void RegisterCommand(int id, string name, object icon, object toolbarIcon)
        {
        }
    }

    public class Menu
    {
        internal readonly List<KeyValuePair<int, string>> Items = new List<KeyValuePair<int, string>>();

        public void CreatePopup()
        {
        }

        public void Append(int id, string text, Plugin plugin)
        {
            Items.Add(new KeyValuePair<int, string>(id, text));
        }
    }

    public class MainWindow
    {
        public enum InsertMenuPosition
        {
            InFileAfterClose
        }

        internal class SubMenu
        {
            public string Caption;
            public Menu Menu;
            public Plugin Plugin;
        }

        internal readonly List<SubMenu> SubMenus = new List<SubMenu>();

        public void InsertPluginSubMenu(string caption, Menu menu, InsertMenuPosition position, Plugin plugin)
        {
            SubMenus.Add(new SubMenu { Caption = caption, Menu = menu, Plugin = plugin });
        }
    }

    public class ShowingImportExportDialogEventArgs : EventArgs
    {
        internal readonly List<string> Filters = new List<string>();

        public void AddFilter(string filter, int index)
        {
            Filters.Add(filter);
        }
    }

    public class ImportExportDialogShownEventArgs : EventArgs
    {
        public ImportExportDialogShownEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        public bool Cancel { get; set; }

        public Document ImportedDocument { get; private set; }

        public void SetImportedDocument(Document document)
        {
            ImportedDocument = document;
        }
    }
}
