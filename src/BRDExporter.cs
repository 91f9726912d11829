using System;
using TFlex;
using TFlex.Model;

using BRDImport;

namespace BRDExporter
{
    ///<summary> Фабрика, создающая главный класс плагина. </summary>
    public class Factory : PluginFactory
    {
        #region PluginFactory Members

        ///<summary> Создает интерфейс плагина. </summary>
        ///<returns> Созданный интерфейс плагина. </returns>
        public override Plugin CreateInstance()
        {
            return new BRDExporterPlugin(this);
        }

        ///<summary> Идентификатор плагина в гуидовской форме. </summary>
        ///<returns> Идентификатор плагина в гуидовской форме. </returns>
        public override Guid ID
        {
            get { return new Guid("{8EACF798-0490-482d-9BFB-877C79CBB9DA}"); }
        }

        ///<summary> Имя плагина. </summary>
        ///<returns> Имя плагина. </returns>
        public override string Name
        {
            get { return Strings.IDS_AppName; }
        }

        #endregion
    }

    ///<summary> Плагин, импортирующий данные о плате. </summary>
    internal class BRDExporterPlugin : Plugin
    {
        public BRDExporterPlugin(Factory factory) : base(factory)
        {
        }

        #region Plugin Members.

        /// <summary> Вызывается при инициализации плагина. </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Registers custom licence slot 0; the import handler later checks the same slot
            // before running.
            Application.InitializeCustomLicense(0);//Initialize the license
        }

        /// <summary> Вызывается при добавлении в главное меню пунктов, связанных с плагином. </summary>
        protected override void OnCreateTools()
        {
            base.OnCreateTools();

            Menu menu = new Menu();
            menu.CreatePopup();

            // The command is registered before being appended so the menu item is bound to a known
            // id.
            RegisterCommand((int)Commands.ExportIDF, Strings.IDS_LibElems, null, null);
            menu.Append((int)Commands.ExportIDF, Strings.IDS_LibElems, this);
            
            // The submenu goes into the File menu after Close.
            Application.ActiveMainWindow.InsertPluginSubMenu(Strings.IDS_Boards, menu, MainWindow.InsertMenuPosition.InFileAfterClose, this);
        }

        ///<summary> Вызывается при вызове команды меню или панели. </summary>
        protected override void OnCommand(Document pDocument, int id)
        {
            switch ((Commands)id)
            {
                case Commands.ExportIDF:
                    {
                        IDFImport pRealisation = new IDFImport();
                        // A null path lets the importer choose the file itself, unlike the
                        // import-dialog path below.
                        pRealisation.Run(null);
                        break;
                    }
                // This case runs only if the id is raised elsewhere; this plug-in's menu adds
                // ExportIDF alone.
                case Commands.LibraryEditor:
                    {
                        LibraryDlg pDlg = new LibraryDlg();
                        pDlg.ShowDialog();
                        break;
                    }
                default:
                    break;
            }
            base.OnCommand(pDocument, id);
        }

        /// <summary> Вызывается при показе диалога импорта. </summary>
        protected override void ShowingImportDialogEventHandler(ShowingImportExportDialogEventArgs args)
        {
            args.AddFilter(Strings.IDS_AppFilesFilter, 0);
        }

        /// <summary> Вызывается после показа диалога импорта. </summary>
        protected override void ImportDialogShownEventHandler(ImportExportDialogShownEventArgs args)
        {
            // Without the licence no import runs and the dialog is not cancelled; only a message
            // is shown.
            if (Application.GetCustomLicenseStatus(0))
            {
                IDFImport pIDFImport = new IDFImport();
                IDFImport.ImportResult iResult = pIDFImport.Run(args.FilePath);
                // Cancel is passed back to the dialog; on success the active document becomes the
                // imported result. Other results change neither.
                if (iResult == IDFImport.ImportResult.Cancel)
                    args.Cancel = true;
                if (iResult == IDFImport.ImportResult.Ok)
                    args.SetImportedDocument(Application.ActiveDocument);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Strings.IDS_NoLicenceFound);
            }
        }


        #endregion
    }

}
