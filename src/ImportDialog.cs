/*
 * Shows the options for turning one IDF board file into a drawing, then runs the build. The caller
 * sets Translator, Generator and FileNameEx before the form loads. ImportDialog_Load reads the
 * board header, outline, holes, placement and the library's electrical data, builds the assemblage
 * table through the generator, and fills the controls from static fields that keep the choices
 * between openings. Most option handlers rebuild that table with CreateAsmTable and redraw
 * listView1 through SetListView. m_bImport_Click checks the input, counts the progress steps and
 * opens a modal status dialog, and Process then draws and saves the .grb files through a
 * TFConstructor.
 */
using BRDImport;
using BRDExporter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace BRDExporter
{
    /// <summary>
    /// The form's controls double as the import settings. Process reads the check boxes and text
    /// boxes directly while building, so their state at that moment decides what is drawn and
    /// saved.
    /// </summary>
    public class ImportDialog : System.Windows.Forms.Form
    {

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Disabled box holding the IDF file path from FileNameEx. The starting output folder and
        /// both .grb file names are derived from its text.
        /// </summary>
        private System.Windows.Forms.TextBox FileName;
        /// <summary>
        /// Sets DialogResult.Cancel and closes. It is also the form's CancelButton, so Esc does the
        /// same, and it is disabled once an import has started.
        /// </summary>
        private System.Windows.Forms.Button m_bCancel;
        private System.Windows.Forms.Button m_bImport;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Checked from bCreatePlate and locked when the board outline was read. While checked it
        /// enables the hole list and the separate outline save.
        /// </summary>
        private System.Windows.Forms.CheckBox OutlineCheck;
        /// <summary>
        /// Enabled only when placement data was read. Its state decides whether checkBox2 and
        /// checkBox6 can be used and whether Process draws the placement.
        /// </summary>
        private System.Windows.Forms.CheckBox PlacementCheck;
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// While checked, Process also saves the outline stage as a separate _board.grb file. It is
        /// enabled only while OutlineCheck is checked.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.GroupBox groupBox4;
        /// <summary>
        /// Passed as the fourth argument of every CreateAsmTable call and kept in bSearchLib.
        /// Unchecking it unchecks checkBox4, and checking checkBox4 checks it.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox2;
        /// <summary>
        /// Passed as the third argument of every CreateAsmTable call and kept in bGenElements.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.GroupBox groupBox5;
        /// <summary>
        /// Lists only the table nodes found neither in the folder nor in the library. Row order
        /// follows node order with the found nodes skipped.
        /// </summary>
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Path editor for the selected row. It is enabled only for a single selection, and both
        /// typing and Enter write to the node's Path.
        /// </summary>
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Height editor in millimetres, applied to every selected row.
        /// </summary>
        private System.Windows.Forms.TextBox textBox2;
        /// <summary>
        /// Kept in bAddToLib. While checked, generated models are marked IsWriteToLibrary and their
        /// paths point into the Electric library folder.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Output folder for the .grb files and, unless checkBox4 is set, for the generated models.
        /// It is changed only through button2.
        /// </summary>
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Second cancel button with no click handler. It closes the form through its DialogResult
        /// when the form is shown modally.
        /// </summary>
        private System.Windows.Forms.Button button3;
        /// <summary>
        /// Always holds five hole-type rows in a fixed order. m_bImport_Click and Process index
        /// Items[0] to Items[4] directly.
        /// </summary>
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Board thickness in millimetres. Load converts it from the board's units, and import
        /// converts it back.
        /// </summary>
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Kept in bGenNames. When checked, Process draws element marks and one more progress step
        /// is counted.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox5;
        /// <summary>
        /// Kept in bGenName. When checked, Process draws the plate mark and one more progress step
        /// is counted.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox7;
        private System.Windows.Forms.Button button4;
        /// <summary>
        /// Passed as the second argument of every CreateAsmTable call and kept in bSearchPath.
        /// </summary>
        private CheckBox checkBox6;
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Source of every IDF section read in ImportDialog_Load. It must be set through Translator
        /// before the form loads.
        /// </summary>
        private IDFTranslator m_idfTranslator;
        /// <summary>
        /// Receives the placement and the library's electrical data in Load, then rebuilds
        /// m_idfAsmTable whenever an option that affects the table changes.
        /// </summary>
        private IDFAsmTableGenerator m_idfGenerator;
        private IDFHeader m_idfHeader;
        private IDFBoardOutline m_idfBoardOutline;
        private IDFRouteOutline m_idfRouteOutline;
        private IDFPlaceKeepout m_idfPlaceKeepout;
        private IDFDrilledHoles m_idfDrilledHoles;
        private IDFPlacement m_idfPlacement;
        /// <summary>
        /// Header read after SetLibrary. It is passed to GetElectrical and later to CreateFragments
        /// in Process.
        /// </summary>
        private IDFHeader m_idfLibHeader;
        private IDFElectrical m_idfElectrical;
        /// <summary>
        /// Replaced by each CreateAsmTable call through its ref parameter. Its Nodes may be null,
        /// which every loop over it tests first.
        /// </summary>
        private IDFAssemblageTable m_idfAsmTable;
        /// <summary>
        /// Table node of the last single-row selection with electrical data. textBox1_KeyDown
        /// writes the path to it.
        /// </summary>
        private IDFAssemblageElement m_idfElement;
        private IDFDBTables m_idfDbTables;
        /// <summary>
        /// Created anew by each m_bImport_Click. Process reads it and its StatusDialog, so Process
        /// needs that click to have run.
        /// </summary>
        private TFConstructor tfc;
        /// <summary>
        /// One flag per table node, indexed by list row, recording which rows are selected.
        /// SetListView uses it to restore the selection after a redraw.
        /// </summary>
        private bool[] nSelection;
        /// <summary>
        /// True while SetListView rebuilds the list, so listView1_SelectedIndexChanged ignores the
        /// selection changes it causes.
        /// </summary>
        private bool bIsListRedraw;
        /// <summary>
        /// Set only by the radio handler, so the rebuild that follows skips restoring the old
        /// selection by index.
        /// </summary>
        private bool bListChange;
        /// <summary>
        /// The static flags keep the user's choices across openings of the dialog for the life of
        /// the process. Load copies them into the controls and the handlers copy them back.
        /// bCreatePlate is only ever read.
        /// </summary>
        private static bool bCreatePlate = true;
        private static bool bSavePlate = false;
        /// <summary>
        /// One flag per listView2 row, in row order. They are saved on import only while the list
        /// was enabled.
        /// </summary>
        private static bool bDrill1 = true;
        private static bool bDrill2 = true;
        private static bool bDrill3 = true;
        private static bool bDrill4 = true;
        private static bool bDrill5 = true;
        private static bool bCreateElements = true;
        private static bool bSearchLib = false;
        private static bool bSearchPath = false;
        private static bool bGenElements = true;
        private static bool bGenNames = true;
        private static bool bGenName = true;
        private static bool bPartName = true;
        private static bool bAddToLib = false;

        /// <summary>
        /// Font for the element and plate marks, Arial 10 until button4 replaces it.
        /// </summary>
        System.Drawing.Font m_mFont;
        /// <summary>
        /// Maximum of the status progress bar, counted by m_bImport_Click from the steps the chosen
        /// options will run.
        /// </summary>
        int nMax;
        private GroupBox groupBox7;
        /// <summary>
        /// Checked means rows and lookups use part names; otherwise they use case names, which is
        /// radioButton2. The choice is passed to CreateAsmTable, FindNode and the drawing calls.
        /// </summary>
        private RadioButton radioButton1;
        private RadioButton radioButton2;

        /// <summary>
        /// IDF file path given through FileNameEx and copied into FileName on load.
        /// </summary>
        private string m_sName;
        private Label label8;
        /// <summary>
        /// Plate name, taken from the IDF header on load. Import refuses an empty value and writes
        /// the text back to m_idfHeader.Name.
        /// </summary>
        private TextBox textBox5;
        private System.Windows.Forms.Button button5;
        /// <summary>
        /// Starts checked in the designer. It alone decides whether route outlines are drawn and
        /// counted as a progress step.
        /// </summary>
        private CheckBox RouteOutlineChB;
        /// <summary>
        /// Starts checked in the designer. It alone decides whether place keepout outlines are
        /// drawn and counted as a progress step.
        /// </summary>
        private CheckBox PlaceKeepoutOutlineChB;

        public ImportDialog()
		{
			//
			// Обязательный для конструктора форм вызов
			//
			InitializeComponent();
            // Default mark font. button4_Click may replace it, and Process passes it to
            // DrawElementMark and DrawPlateMark.
            m_mFont = new System.Drawing.Font("Arial", 10);
        }

        /// <summary>
        /// Must be set before the form is shown, since ImportDialog_Load reads the header through
        /// it first.
        /// </summary>
        public virtual IDFTranslator Translator
        {
            set
            {
                m_idfTranslator = value;
            }
            get
            {
                return m_idfTranslator;
            }
        }

        /// <summary>
        /// Must be set before the form is shown. Load gives it its inputs and builds the first
        /// table with it.
        /// </summary>
        public virtual IDFAsmTableGenerator Generator
        {
            set
            {
                m_idfGenerator = value;
            }
            get
            {
                return m_idfGenerator;
            }
        }

        /// <summary>
        /// Write-only. Load copies the value into FileName, from which the output folder and the
        /// .grb names are derived.
        /// </summary>
        public string FileNameEx
        {
            set
            {
                m_sName = value;
            }
        }

        /// <summary>
        /// Refills listView1 after the caller has cleared it. listView1.Clear also removes the
        /// columns, so they are added again here each time.
        /// </summary>
        protected virtual void SetListView()
        {
            // Setting Selected below raises SelectedIndexChanged. This flag makes that handler
            // return at once, so it does not overwrite nSelection during the restore.
            bIsListRedraw = true;
            listView1.Columns.Add(new System.Windows.Forms.ColumnHeader());
            // The first column is titled by part name or by case name to match the mode the table
            // was built with.
            if (radioButton1.Checked)
            {
                listView1.Columns[0].Text = "Имя элемента";
            }
            else
            {
                listView1.Columns[0].Text = "Имя корпуса";
            }
            listView1.Columns[0].Width = 120;
            listView1.Columns.Add(new System.Windows.Forms.ColumnHeader());
            listView1.Columns[1].Text = "Имя файла элемента";
            listView1.Columns[1].Width = 280;
            listView1.Columns.Add(new System.Windows.Forms.ColumnHeader());
            listView1.Columns[2].Text = "Высота";
            listView1.Columns[2].Width = 48;

            // Построение списка
            if (m_idfAsmTable.Nodes != null)
            {
                IDFElectricalNode node;
                for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                {
                    if ((m_idfAsmTable.Nodes[i].IsFounded == false) && (m_idfAsmTable.Nodes[i].IsLibFounded == false))
                    {
                        // Generated nodes show their model path and height. The others show only
                        // the name, with two empty columns.
                        if (m_idfAsmTable.Nodes[i].IsGenerated == true)
                        {
                            m_idfElectrical.FindNode(m_idfAsmTable.Nodes[i].PartName, out node);
                            if (radioButton1.Checked)
                            {
                                // Height is shown in millimetres. Millimetre nodes are shown as
                                // stored; others are scaled by 0.0254, so a height of 200 shows as
                                // 5.08.
                                double dHeight = (node.Units == UnitsDefenition.Millimeters ? 1 : 0.0254) * node.Height;
                                listView1.Items.Add(new System.Windows.Forms.ListViewItem(new string[] { m_idfAsmTable.Nodes[i].PartName, m_idfAsmTable.Nodes[i].Path, dHeight.ToString() })); 
                            }
                            else
                            {
                                double dHeight = (node.Units == UnitsDefenition.Millimeters ? 1 : 0.0254) * node.Height;
                                listView1.Items.Add(new System.Windows.Forms.ListViewItem(new string[] { m_idfAsmTable.Nodes[i].CaseName, m_idfAsmTable.Nodes[i].Path, dHeight.ToString() }));
                            }
                        }
                        else
                        {
                            if (radioButton1.Checked) { listView1.Items.Add(new System.Windows.Forms.ListViewItem(new string[] { m_idfAsmTable.Nodes[i].PartName, "", "" })); }
                            else { listView1.Items.Add(new System.Windows.Forms.ListViewItem(new string[] { m_idfAsmTable.Nodes[i].CaseName, "", "" })); }
                        }
                    }
                }
            }
            listView1.SuspendLayout();
            // After a part/case switch the rows may differ, so the saved selection is not
            // reapplied. Otherwise row i takes nSelection[i].
            if (!bListChange)
            {
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    listView1.Items[i].Selected = nSelection[i];
                }
            }
            listView1.ResumeLayout();
            // Reset here, so only the rebuild right after a radio switch skips restoring the
            // selection.
            bListChange = false;
            bIsListRedraw = false;
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Код, автоматически созданный конструктором форм Windows

		/// <summary>
		/// Требуемый метод для поддержки конструктора - не изменяйте
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.FileName = new System.Windows.Forms.TextBox();
            this.m_bCancel = new System.Windows.Forms.Button();
            this.m_bImport = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.button4 = new System.Windows.Forms.Button();
            this.checkBox7 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.button5 = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.PlacementCheck = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.PlaceKeepoutOutlineChB = new System.Windows.Forms.CheckBox();
            this.RouteOutlineChB = new System.Windows.Forms.CheckBox();
            this.listView2 = new System.Windows.Forms.ListView();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.OutlineCheck = new System.Windows.Forms.CheckBox();
            this.button3 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.textBox5);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.FileName);
            this.groupBox1.Location = new System.Drawing.Point(280, 48);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(256, 112);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = Strings.IDS_IDFFileInfo;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 40);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(64, 16);
            this.label8.TabIndex = 8;
            this.label8.Text = Strings.IDS_PlateName;
            // 
            // textBox5
            // 
            this.textBox5.Location = new System.Drawing.Point(72, 40);
            this.textBox5.Name = "textBox5";
            this.textBox5.Size = new System.Drawing.Size(176, 20);
            this.textBox5.TabIndex = 7;
            this.textBox5.Text = "";
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(8, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 40);
            this.label2.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = Strings.IDS_FileName;
            // 
            // FileName
            // 
            this.FileName.Enabled = false;
            this.FileName.Location = new System.Drawing.Point(72, 16);
            this.FileName.Name = "FileName";
            this.FileName.Size = new System.Drawing.Size(176, 20);
            this.FileName.TabIndex = 0;
            this.FileName.Text = "";
            // 
            // m_bCancel
            // 
            this.m_bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_bCancel.Location = new System.Drawing.Point(480, 649);
            this.m_bCancel.Name = "m_bCancel";
            this.m_bCancel.Size = new System.Drawing.Size(72, 24);
            this.m_bCancel.TabIndex = 1;
            this.m_bCancel.Text = Strings.IDS_Cancel;
            this.m_bCancel.Click += new System.EventHandler(this.m_bCancel_Click);
            // 
            // m_bImport
            // 
            this.m_bImport.Location = new System.Drawing.Point(360, 685);
            this.m_bImport.Name = "m_bImport";
            this.m_bImport.Size = new System.Drawing.Size(104, 24);
            this.m_bImport.TabIndex = 2;
            this.m_bImport.Text = Strings.IDS_Import;
            this.m_bImport.Click += new System.EventHandler(this.m_bImport_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox6);
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Controls.Add(this.textBox3);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.groupBox4);
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Location = new System.Drawing.Point(8, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(544, 672);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = Strings.IDS_CreationSettings;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.textBox4);
            this.groupBox6.Controls.Add(this.label6);
            this.groupBox6.Location = new System.Drawing.Point(280, 168);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(256, 106);
            this.groupBox6.TabIndex = 8;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = Strings.IDS_AdditionalSettings;
            // 
            // textBox4
            // 
            this.textBox4.AcceptsReturn = true;
            this.textBox4.Location = new System.Drawing.Point(112, 24);
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new System.Drawing.Size(136, 20);
            this.textBox4.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(16, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(88, 16);
            this.label6.TabIndex = 0;
            this.label6.Text = Strings.IDS_PlateHeight;
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(512, 16);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(24, 24);
            this.button2.TabIndex = 7;
            this.button2.Text = "...";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBox3
            // 
            this.textBox3.Enabled = false;
            this.textBox3.Location = new System.Drawing.Point(144, 16);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(360, 20);
            this.textBox3.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 19);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(128, 16);
            this.label5.TabIndex = 5;
            this.label5.Text = Strings.IDS_AssemblyFolderName;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.groupBox7);
            this.groupBox4.Controls.Add(this.button4);
            this.groupBox4.Controls.Add(this.checkBox7);
            this.groupBox4.Controls.Add(this.checkBox5);
            this.groupBox4.Controls.Add(this.checkBox6);
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Controls.Add(this.checkBox3);
            this.groupBox4.Controls.Add(this.checkBox2);
            this.groupBox4.Controls.Add(this.PlacementCheck);
            this.groupBox4.Location = new System.Drawing.Point(16, 280);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(520, 384);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = Strings.IDS_PlateItemSettings;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.radioButton2);
            this.groupBox7.Controls.Add(this.radioButton1);
            this.groupBox7.Location = new System.Drawing.Point(312, 16);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(200, 64);
            this.groupBox7.TabIndex = 11;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = Strings.IDS_CreatePlateItemBy;
            // 
            // radioButton2
            // 
            this.radioButton2.Location = new System.Drawing.Point(32, 40);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(160, 16);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = Strings.IDS_CreateByCase;
            // 
            // radioButton1
            // 
            this.radioButton1.Location = new System.Drawing.Point(32, 22);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(160, 16);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.Text = Strings.IDS_CreateByPart;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(384, 104);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(120, 24);
            this.button4.TabIndex = 10;
            this.button4.Text = Strings.IDS_ChangeFont;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // checkBox7
            // 
            this.checkBox7.Location = new System.Drawing.Point(32, 112);
            this.checkBox7.Name = "checkBox7";
            this.checkBox7.Size = new System.Drawing.Size(344, 16);
            this.checkBox7.TabIndex = 9;
            this.checkBox7.Text = Strings.IDS_GeneratePlateName;
            this.checkBox7.CheckedChanged += new System.EventHandler(this.checkBox7_CheckedChanged);
            // 
            // checkBox5
            // 
            this.checkBox5.Location = new System.Drawing.Point(32, 96);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new System.Drawing.Size(344, 16);
            this.checkBox5.TabIndex = 8;
            this.checkBox5.Text = Strings.IDS_GeneratePlateItemName;
            this.checkBox5.CheckedChanged += new System.EventHandler(this.checkBox5_CheckedChanged);
            // 
            // checkBox6
            // 
            this.checkBox6.Location = new System.Drawing.Point(32, 64);
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.Size = new System.Drawing.Size(272, 16);
            this.checkBox6.TabIndex = 7;
            this.checkBox6.Text = Strings.IDS_FindPlateItemInFolder;
            this.checkBox6.CheckedChanged += new System.EventHandler(this.checkBox6_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.button5);
            this.groupBox5.Controls.Add(this.label7);
            this.groupBox5.Controls.Add(this.checkBox4);
            this.groupBox5.Controls.Add(this.textBox2);
            this.groupBox5.Controls.Add(this.label4);
            this.groupBox5.Controls.Add(this.textBox1);
            this.groupBox5.Controls.Add(this.label3);
            this.groupBox5.Controls.Add(this.listView1);
            this.groupBox5.Location = new System.Drawing.Point(16, 136);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(496, 240);
            this.groupBox5.TabIndex = 5;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = Strings.IDS_UnfoudedItemSettings;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(336, 200);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(152, 24);
            this.button5.TabIndex = 9;
            this.button5.Text = Strings.IDS_ItemLib;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(216, 188);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(24, 16);
            this.label7.TabIndex = 8;
            // 
            // checkBox4
            // 
            this.checkBox4.Location = new System.Drawing.Point(23, 208);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new System.Drawing.Size(305, 16);
            this.checkBox4.TabIndex = 7;
            this.checkBox4.Text = Strings.IDS_AddItemsToLib;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // textBox2
            // 
            this.textBox2.AcceptsReturn = true;
            this.textBox2.Location = new System.Drawing.Point(104, 184);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(112, 20);
            this.textBox2.TabIndex = 5;
            this.textBox2.TextChanged += new System.EventHandler(this.textBox2_TextChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(31, 184);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 16);
            this.label4.TabIndex = 4;
            this.label4.Text = Strings.IDS_HeightSize;
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.Location = new System.Drawing.Point(104, 160);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(384, 20);
            this.textBox1.TabIndex = 2;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(31, 160);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 16);
            this.label3.TabIndex = 1;
            this.label3.Text = Strings.IDS_FileNameSize;
            // 
            // listView1
            // 
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(15, 24);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(472, 128);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // checkBox3
            // 
            this.checkBox3.Location = new System.Drawing.Point(32, 80);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(480, 16);
            this.checkBox3.TabIndex = 4;
            this.checkBox3.Text = Strings.IDS_GenerateItem;
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // checkBox2
            // 
            this.checkBox2.Location = new System.Drawing.Point(32, 48);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(272, 16);
            this.checkBox2.TabIndex = 3;
            this.checkBox2.Text = Strings.IDS_FindItemInLib;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // PlacementCheck
            // 
            this.PlacementCheck.Location = new System.Drawing.Point(16, 24);
            this.PlacementCheck.Name = "PlacementCheck";
            this.PlacementCheck.Size = new System.Drawing.Size(288, 16);
            this.PlacementCheck.TabIndex = 2;
            this.PlacementCheck.Text = Strings.IDS_CreatePlateItems;
            this.PlacementCheck.CheckedChanged += new System.EventHandler(this.PlacementCheck_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.PlaceKeepoutOutlineChB);
            this.groupBox3.Controls.Add(this.RouteOutlineChB);
            this.groupBox3.Controls.Add(this.listView2);
            this.groupBox3.Controls.Add(this.checkBox1);
            this.groupBox3.Controls.Add(this.OutlineCheck);
            this.groupBox3.Location = new System.Drawing.Point(16, 48);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(256, 226);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = Strings.IDS_CreateSettings;
            // 
            // PlaceKeepoutOutlineChB
            // 
            this.PlaceKeepoutOutlineChB.Checked = true;
            this.PlaceKeepoutOutlineChB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.PlaceKeepoutOutlineChB.Location = new System.Drawing.Point(12, 192);
            this.PlaceKeepoutOutlineChB.Name = "PlaceKeepoutOutlineChB";
            this.PlaceKeepoutOutlineChB.Size = new System.Drawing.Size(240, 31);
            this.PlaceKeepoutOutlineChB.TabIndex = 5;
            this.PlaceKeepoutOutlineChB.Text = Strings.IDS_ImportPlaceKeepoutOutlines;
            // 
            // RouteOutlineChB
            // 
            this.RouteOutlineChB.Checked = true;
            this.RouteOutlineChB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.RouteOutlineChB.Location = new System.Drawing.Point(12, 174);
            this.RouteOutlineChB.Name = "RouteOutlineChB";
            this.RouteOutlineChB.Size = new System.Drawing.Size(232, 16);
            this.RouteOutlineChB.TabIndex = 4;
            this.RouteOutlineChB.Text = Strings.IDS_ImportRouteOutlines;
            // 
            // listView2
            // 
            this.listView2.CheckBoxes = true;
            this.listView2.HideSelection = false;
            this.listView2.Location = new System.Drawing.Point(24, 64);
            this.listView2.MultiSelect = false;
            this.listView2.Name = "listView2";
            this.listView2.Size = new System.Drawing.Size(224, 104);
            this.listView2.TabIndex = 3;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = System.Windows.Forms.View.Details;
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(32, 45);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(220, 16);
            this.checkBox1.TabIndex = 2;
            this.checkBox1.Text = Strings.IDS_SavePlateInFile;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // OutlineCheck
            // 
            this.OutlineCheck.Location = new System.Drawing.Point(16, 24);
            this.OutlineCheck.Name = "OutlineCheck";
            this.OutlineCheck.Size = new System.Drawing.Size(232, 16);
            this.OutlineCheck.TabIndex = 0;
            this.OutlineCheck.Text = Strings.IDS_CreatePlate;
            this.OutlineCheck.CheckedChanged += new System.EventHandler(this.OutlineCheck_CheckedChanged);
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button3.Location = new System.Drawing.Point(480, 685);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(72, 24);
            this.button3.TabIndex = 1;
            this.button3.Text = Strings.IDS_Cancel;
            // 
            // ImportDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_bCancel;
            this.ClientSize = new System.Drawing.Size(562, 716);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.m_bImport);
            this.Controls.Add(this.m_bCancel);
            this.Controls.Add(this.button3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ImportDialog";
            this.Text = BRDImport.Strings.IDS_AppName;
            this.Load += new System.EventHandler(this.ImportDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// The per-user copy of the parts database, copied from the assembly's folder when it is
        /// missing. The library editor opens the same file.
        /// </summary>
        internal static string GetDatabaseFileName()
        {
            // The folder name includes the running application's major version, so each major
            // version keeps its own copy of the database.
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"Top Systems\\T-FLEX Печатные платы {TFlex.Application.Version.Major}\\electric.mdb");
            if (!File.Exists(fileName))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                // The copy happens only when the per-user file is missing. CreateDirectory does
                // nothing if the folder already exists, and File.Copy throws if the assembly
                // folder has no electric.mdb.
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ImportDialog).Assembly.Location), "electric.mdb"), fileName);
            }
            // The path is lower-cased. Windows paths compare without regard to case, so it still
            // names the same file.
            return fileName.ToLower();
        }

        void ImportDialog_Load(object sender, System.EventArgs e)
        {
            // No selection array exists until the table has been built further down.
            nSelection = null;

            // Without a readable header nothing else can be read, so the dialog is cancelled and
            // closed before any control is filled.
            if (!m_idfTranslator.GetHeader(out m_idfHeader))
            {
                System.Windows.Forms.MessageBox.Show(BRDImport.Strings.IDS_ERROR_WrongIDFHeader, BRDImport.Strings.IDS_ERROR);
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // The database is set up before any CreateAsmTable or library-path call, since all of
            // them use it.
            m_idfDbTables = new IDFDBTables();
            m_idfDbTables.FileName = GetDatabaseFileName();

            // If the conversion fails, the dialog closes with Cancel and shows no message of its
            // own.
            if (!m_idfDbTables.ConvertOldTable())
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            FileName.Text = m_sName;
            string sDate = string.Format(Strings.IDS_CreateDate, m_idfHeader.Date);
            label2.Text = sDate;
            textBox5.Text = m_idfHeader.Name;
            // The output folder starts as the folder of the IDF file.
            textBox3.Text = Path.GetDirectoryName(FileName.Text);

            // A board outline is required. When it is present, the plate box takes bCreatePlate
            // and is locked; without it an error is shown and the form closes.
            if (m_idfTranslator.GetOutline(m_idfHeader, out m_idfBoardOutline))
            {
                OutlineCheck.Checked = bCreatePlate;
                OutlineCheck.Enabled = false;
                
            }
            else
            {
                MessageBox.Show(
                    Strings.IDS_ERROR_NoPlateData,
                    Strings.IDS_ERROR,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Close();
                return;
            }

            // external outlines
            m_idfTranslator.GetRouteOutline(m_idfHeader, out m_idfRouteOutline);
            // Whether these outlines are drawn depends only on RouteOutlineChB and
            // PlaceKeepoutOutlineChB, which start checked in the designer.
            m_idfTranslator.GetPlaceKeepout(m_idfHeader, out m_idfPlaceKeepout);

            // Both branches build the same five rows, so later code can always index them. Without
            // drilled holes the list is disabled and all rows are unchecked.
            if (m_idfTranslator.GetDrilledHoles(m_idfHeader, out m_idfDrilledHoles))
            {
                listView2.Enabled = true;

                listView2.Columns.Add(new System.Windows.Forms.ColumnHeader());
                listView2.Columns[0].Text = BRDImport.Strings.IDS_DrillType;
                listView2.Columns[0].Width = listView2.Width - 22;
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_PIN));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_VIA));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_Mount));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_Util));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_User));

                listView2.Items[0].Checked = bDrill1;
                listView2.Items[1].Checked = bDrill2;
                listView2.Items[2].Checked = bDrill3;
                listView2.Items[3].Checked = bDrill4;
                listView2.Items[4].Checked = bDrill5;
            }
            else
            {
                listView2.Enabled = false;

                listView2.Columns.Add(new System.Windows.Forms.ColumnHeader());
                listView2.Columns[0].Text = BRDImport.Strings.IDS_DrillType;
                listView2.Columns[0].Width = listView2.Width - 22;
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_PIN));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_VIA));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_Mount));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_Util));
                listView2.Items.Add(new System.Windows.Forms.ListViewItem(BRDImport.Strings.IDS_Drill_User));

                listView2.Items[0].Checked = false;
                listView2.Items[1].Checked = false;
                listView2.Items[2].Checked = false;
                listView2.Items[3].Checked = false;
                listView2.Items[4].Checked = false;
            }

            // Without placement data, PlacementCheck is unchecked and disabled, and both radio
            // buttons are disabled, so no items can be created.
            if (m_idfTranslator.GetPlacement(m_idfHeader, out m_idfPlacement))
            {
                PlacementCheck.Checked = bCreateElements;
                PlacementCheck.Enabled = true;
                radioButton1.Enabled = true;
                radioButton2.Enabled = true;
            }
            else
            {
                PlacementCheck.Checked = false;
                PlacementCheck.Enabled = false;
                radioButton1.Enabled = false;
                radioButton2.Enabled = false;
            }

            // GetHeader after SetLibrary fills m_idfLibHeader, the header used for the electrical
            // data below and for CreateFragments in Process.
            m_idfTranslator.SetLibrary();
            if (!m_idfTranslator.GetHeader(out m_idfLibHeader))
            {
                groupBox3.Enabled = false;
            }
            // groupBox3 ends up enabled only when the electrical data was read, whatever the
            // header result above.
            if (m_idfTranslator.GetElectrical(m_idfLibHeader, out m_idfElectrical))
            {
                groupBox3.Enabled = true;
            }
            else
            {
                groupBox3.Enabled = false;
            }

            // The generator needs both inputs before CreateAsmTable, and every later rebuild
            // reuses them.
            m_idfGenerator.Placement = m_idfPlacement;
            m_idfGenerator.Electrical = m_idfElectrical;
            // First build, using the output folder and the check boxes as the designer left them.
            // The saved choices are applied only below.
            m_idfGenerator.CreateAsmTable(
                textBox3.Text,
                checkBox6.Checked,
                checkBox3.Checked,
                checkBox2.Checked,
                ref m_idfAsmTable,
                m_idfDbTables,
                radioButton1.Checked);

            if (m_idfAsmTable.Nodes != null)
            {
                // One slot per node. SetListView adds at most one row per node, so every row index
                // fits.
                nSelection = new bool[m_idfAsmTable.Nodes.Length];
                for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                {
                    nSelection[i] = false;
                }
            }

            // Either branch ends with radioButton1_CheckedChanged rebuilding the table for the
            // saved part/case choice and filling listView1 for the first time.
            if (bPartName == true)
            {
                radioButton1.Checked = true;
            }
            else
            {
                radioButton2.Checked = true;
                // The first button was not checked, so its handler did not run.
                radioButton1_CheckedChanged(radioButton1, EventArgs.Empty);
            }

            // Saved choices apply only when items can be created. Each assignment that changes a
            // box runs its handler, and several of those rebuild the table again.
            if (PlacementCheck.Enabled && PlacementCheck.Checked)
            {
                checkBox3.Checked = bGenElements;
                checkBox5.Checked = bGenNames;
                checkBox7.Checked = bGenName;
                checkBox6.Checked = bSearchPath;
                checkBox2.Checked = bSearchLib;
            }
            if (OutlineCheck.Enabled && OutlineCheck.Checked)
            {
                checkBox1.Checked = bSavePlate;
            }

            // Thickness is shown in millimetres. A board in Mills is scaled by 25.4/1000, so 62
            // shows as 1.5748; other units are shown as stored.
            double koeff;
            if (m_idfHeader.Units == UnitsDefenition.Mills)
            {
                koeff = 25.4 / 1000.0;
            }
            else
            {
                koeff = 1.0;
            }

            // Invariant culture writes a dot, which m_bImport_Click turns back into a comma before
            // parsing.
            textBox4.Text = (koeff * m_idfBoardOutline.Thickness).ToString(System.Globalization.CultureInfo.InvariantCulture);

            // The path and height boxes stay off until a row is selected in listView1.
            textBox1.Enabled = false;
            textBox2.Enabled = false;

            label7.Text = "";

            // Checking checkBox4 also checks checkBox2 through its handler and moves generated
            // models into the library folder.
            checkBox4.Checked = bAddToLib;
            checkBox1.Checked = bSavePlate;
    }

        private void m_bCancel_Click(object sender, System.EventArgs e)
        {
            // Same effect as button3 and as Esc through CancelButton.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void m_bImport_Click(object sender, System.EventArgs e)
        {
            // Writability probe: a file is written to the output folder and then deleted. Any
            // failure shows the write-protected message and stops the import before anything else
            // changes.
            string sTestName = textBox3.Text + "\\test.txt";
            try
            {
                File.WriteAllText(sTestName, "text");
            }
            catch
            {
                MessageBox.Show(BRDImport.Strings.IDS_FolderWriteProtected, BRDImport.Strings.IDS_ERROR);
                return;
            }
            File.Delete(sTestName);

            // An empty plate name is refused and focus returns to the box. A non-empty name
            // replaces the header name used when drawing.
            if (textBox5.Text == "")
            {
                MessageBox.Show(Strings.IDS_ERROR_NullPlateName, Strings.IDS_ERROR);
                textBox5.Focus();
                return;
            }
            m_idfHeader.Name = textBox5.Text;
            try
            {
                // Преобразование значения высоты платы
                string sVal = textBox4.Text;
                // An empty or "0" thickness ends the import without a message.
                if ((sVal == "") || (sVal == "0"))
                {
                    return;
                }
                // Dot and comma are both accepted as the decimal mark: dots become commas, and the
                // culture below reads the comma, so "1.6" and "1,6" both give 1.6.
                sVal = sVal.Replace('.', ','); 
                System.Globalization.CultureInfo _culture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.InvariantCulture.LCID);
                _culture.NumberFormat.NumberDecimalSeparator = ",";
                double val;

                // Text that does not parse, or a value of zero or less, is rejected with a
                // message, and focus returns to the box.
                if (!double.TryParse(sVal,
                                    System.Globalization.NumberStyles.Any, 
                                    _culture.NumberFormat,
                                    out val) || val <= 0)
                {
                    System.Windows.Forms.MessageBox.Show("Неверное значение толщины платы.");
                    textBox4.Focus();
                    return;
                }
                // The millimetre value goes back to the board's units. For Mills, 1.6 becomes 1.6
                // × 1000 / 25.4 ≈ 62.99; other units are stored as entered.
                double koeff;
                if (m_idfHeader.Units == UnitsDefenition.Mills)
                {
                    koeff = 1000.0 / 25.4;
                }
                else
                {
                    koeff = 1.0;
                }
                m_idfBoardOutline.Thickness = koeff * val;
            }
            catch
            {
            }

            // Counts progress steps: 2 fixed, plus one per generated node, one for holes, one per
            // chosen outline, one per placement node, and one per mark. For example, 3 generated
            // nodes, holes, both outlines, 10 placed parts and both marks give 2+3+1+2+10+2 = 20.
            nMax = 2;
            if (m_idfAsmTable.Nodes != null)
            {
                for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                {
                    if (m_idfAsmTable.Nodes[i].IsGenerated)
                    {
                        nMax++;
                    }
                }
            }
            {
                int nMask;

                // The checked rows are combined with bitwise OR into the HoleType mask that
                // Process passes to DrawDrilledHoles. No checked row gives 0, which adds no step.
                nMask = ((listView2.Items[0].Checked == true ? (int)HoleType.Pin : 0) |
                        (listView2.Items[1].Checked == true ? (int)HoleType.Via : 0) |
                        (listView2.Items[2].Checked == true ? (int)HoleType.Mounting : 0) |
                        (listView2.Items[3].Checked == true ? (int)HoleType.Tooling : 0) |
                        (listView2.Items[4].Checked == true ? (int)HoleType.UserDefined : 0));

                if (nMask != 0)
                {
                    nMax++;
                }

            }
            if (RouteOutlineChB.Checked == true)
            {
                nMax++;
            }
            if (PlaceKeepoutOutlineChB.Checked == true)
            {
                nMax++;
            }
            // m_idfPlacement is read only when PlacementCheck is checked, which Load allows only
            // after placement data was read.
            if (PlacementCheck.Checked)
            {
                nMax += m_idfPlacement.Nodes.Length;
            }
            if (checkBox5.Checked == true)
            {
                nMax++;
            }
            // Kept for the next opening like the other choices; a box that this board could not
            // offer keeps the earlier choice.
            if (PlacementCheck.Enabled)
                bCreateElements = PlacementCheck.Checked;
            if (listView2.Enabled)
            {
                bDrill1 = listView2.Items[0].Checked;
                bDrill2 = listView2.Items[1].Checked;
                bDrill3 = listView2.Items[2].Checked;
                bDrill4 = listView2.Items[3].Checked;
                bDrill5 = listView2.Items[4].Checked;
            }
            if (checkBox7.Checked == true)
            {
                nMax++;
            }

            // Both buttons are disabled while the status dialog is open.
            m_bImport.Enabled = false;
            m_bCancel.Enabled = false;

            // A new constructor is created for each import. Process reads tfc and its
            // StatusDialog, so it relies on this point having run.
            tfc = new TFConstructor();
            tfc.StatusDialog = new SearchDlg();
            tfc.StatusDialog.Text = BRDImport.Strings.IDS_GeneratingPlate;
            tfc.StatusDialog.ProgressBar.Minimum = 0;
            tfc.StatusDialog.ProgressBar.Maximum = nMax;
            tfc.StatusDialog.ProgressBar.Value = 0;
            // The status dialog gets this form. ShowDialog returns only when that dialog closes,
            // which Process does as its last step.
            tfc.StatusDialog.ImportDialog = this;
            tfc.StatusDialog.ShowDialog();
        }

        /// <summary>
        /// Sets DialogResult.OK and closes the form first, then still reads its controls to decide
        /// each drawing step.
        /// </summary>
        public void Process()
        {
            DialogResult = DialogResult.OK;
            Visible = false;
            Close();

            // Order of work: page, library fragments, outline with holes, route and keepout
            // outlines, placement, marks, and finally the save.
            tfc.CreatePage();
            // The library's electrical data was read, as groupBox3 shows; the group itself can't
            // be asked here, since under Mono the progress dialog's modal loop disables this form.
            if (m_idfElectrical.Nodes != null)
            {
                // Fragments are made from the library header, the assemblage table and the
                // database, and only when the library has electrical nodes.
                tfc.CreateFragments(m_idfLibHeader, m_idfAsmTable, m_idfDbTables, m_idfElectrical);
            }

            if (OutlineCheck.Checked == true)
            {
                // The outline is drawn first, the holes inside it next, then
                // CompleteOutlineDrawing. The optional save stores this stage before any outlines,
                // parts or marks are added.
                tfc.DrawOutline(m_idfHeader, m_idfBoardOutline);

                {
                    int nMask;

                    nMask = ((listView2.Items[0].Checked == true ? (int)HoleType.Pin : 0) |
                            (listView2.Items[1].Checked == true ? (int)HoleType.Via : 0) |
                            (listView2.Items[2].Checked == true ? (int)HoleType.Mounting : 0) |
                            (listView2.Items[3].Checked == true ? (int)HoleType.Tooling : 0) |
                            (listView2.Items[4].Checked == true ? (int)HoleType.UserDefined : 0));

                    if (nMask != 0)
                    {
                        tfc.DrawDrilledHoles(m_idfHeader, m_idfBoardOutline, m_idfDrilledHoles, nMask);
                    }

                }

                tfc.CompleteOutlineDrawing(m_idfHeader, m_idfBoardOutline);

                if (checkBox1.Checked == true)
                {
                    // For a FileName whose base name is plate, the outline file becomes
                    // plate_board.grb in the output folder.
                    string sOutlineFileName = Path.GetFileNameWithoutExtension(FileName.Text) + "_board.grb";
                    tfc.SaveAs(textBox3.Text + Path.DirectorySeparatorChar.ToString() + sOutlineFileName);
                }
            }

            if (RouteOutlineChB.Checked == true)
            {
                // Route and keepout outlines use the board thickness, which m_bImport_Click may
                // have just replaced with the entered value.
                tfc.DrawRouteOutlines(m_idfHeader, m_idfRouteOutline, m_idfBoardOutline.Thickness);
            }

            if (PlaceKeepoutOutlineChB.Checked == true)
            {
                tfc.DrawPlaceKeepoutOutlines(m_idfHeader, m_idfPlaceKeepout, m_idfBoardOutline.Thickness);
            }

            if (PlacementCheck.Checked)
			{
				// The last argument chooses part names (true) or case names (false), the same flag
				// the table was built with.
				tfc.DrawPlacement(m_idfHeader, m_idfBoardOutline, m_idfDrilledHoles, m_idfPlacement, m_idfAsmTable, radioButton1.Checked);
			}

			if (checkBox5.Checked == true)
			{
				tfc.DrawElementMark(m_idfHeader, m_idfBoardOutline, m_idfDrilledHoles, m_idfPlacement, m_idfElectrical, m_mFont, m_idfAsmTable, radioButton1.Checked);
			}

			if (checkBox7.Checked == true)
			{
				tfc.DrawPlateMark(m_idfHeader, m_idfBoardOutline, m_mFont);
			}

			tfc.StatusDialog.OutText = Strings.IDS_SavingPlate;
			// DoEvents lets the status dialog show its new text before the save.
			Application.DoEvents();

			// The main file takes the IDF file's base name with .grb in the output folder, so
			// plate gives plate.grb.
			tfc.SaveAs(textBox3.Text + Path.DirectorySeparatorChar.ToString() + Path.GetFileNameWithoutExtension(FileName.Text) + ".grb");

			// Closing the status dialog ends its ShowDialog in m_bImport_Click.
			tfc.StatusDialog.Close();
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog Dialog = new System.Windows.Forms.FolderBrowserDialog();
            Dialog.ShowNewFolderButton = true;
            Dialog.SelectedPath = textBox3.Text;
            var result = Dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                textBox3.Text = Dialog.SelectedPath;

                // The rebuild folder follows checkBox4: with it set, the library path without its
                // last character, so a path ending in Electric\ gives one ending in Electric.
                // Without a configured library, the new output folder is used after a message.
                string sLibraryPath = m_idfDbTables.GetLibraryPath("Electric");
                string sPath = string.Empty;
                if(String.IsNullOrEmpty(sLibraryPath))
                {
                    
                    sPath = textBox3.Text;
                    MessageBox.Show(Strings.IDS_NotFindElConfig + "Electric");
                }
                else
                {
                    sPath = (checkBox4.Checked == true) ? (sLibraryPath.Remove(sLibraryPath.Length - 1, 1)) : (textBox3.Text);
                }
                    
                m_idfGenerator.CreateAsmTable(
                    sPath,
                    checkBox6.Checked,
                    checkBox3.Checked,
                    checkBox2.Checked,
                    ref m_idfAsmTable, 
                    m_idfDbTables, 
                    radioButton1.Checked);

                // Clear also drops the columns, and SetListView adds them back.
                listView1.Clear();
                SetListView();
            }
        }

        private void OutlineCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            if (OutlineCheck.Checked == true)
            {
                // Holes can be chosen only when some were read. Turning the plate off disables the
                // list and unchecks the separate outline save.
                if ((m_idfDrilledHoles != null) && (m_idfDrilledHoles.Nodes.Length != 0))
                {
                    listView2.Enabled = true;
                }
                checkBox1.Enabled = true;
            }
            else
            {
                listView2.Enabled = false;

                checkBox1.Enabled = false;
                checkBox1.Checked = false;
            }
        }

        private void PlacementCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            if (PlacementCheck.Checked == true)
            {
                checkBox2.Enabled = true;
                checkBox6.Enabled = true;
            }
            else
            {
                // Unchecking checkBox2 and checkBox6 runs their handlers, each of which rebuilds
                // the table without that search.
                checkBox2.Enabled = false;
                checkBox2.Checked = false;

                checkBox6.Enabled = false;
                checkBox6.Checked = false;
            }
        }

        private void checkBox2_CheckedChanged(object sender, System.EventArgs e)
        {
            bSearchLib = checkBox2.Checked;

            // Построение AsmTable
            if (m_idfAsmTable.Nodes != null)
            {
                for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                {
                    // The old selection is dropped, because the rebuilt rows may differ.
                    nSelection[i] = false;
                }
            }
            if (checkBox2.Checked == false)
            {
                // Turning off the library search turns off checkBox4 too, whose handler moves
                // generated models back to the output folder.
                checkBox4.Checked = false;
            }
            // Clearing the boxes raises TextChanged, which returns at once on empty text, so no
            // node is changed.
            textBox1.Text = string.Empty;
            textBox2.Text = string.Empty;

            string sLibraryPath = m_idfDbTables.GetLibraryPath("Electric");
            string sPath = string.Empty;
            if (String.IsNullOrEmpty(sLibraryPath))
            {
                MessageBox.Show(Strings.IDS_NotFindElConfig + "Electric");
                sPath = textBox3.Text;    
            }
            else
            {
                sPath = (checkBox4.Checked == true) ? (sLibraryPath.Remove(sLibraryPath.Length - 1, 1)) : (textBox3.Text);
            }
            
            m_idfGenerator.CreateAsmTable(
                sPath,
                checkBox6.Checked,
                checkBox3.Checked,
                checkBox2.Checked,
                ref m_idfAsmTable, 
                m_idfDbTables, 
                radioButton1.Checked);

            listView1.Clear();
            SetListView();
        }

        private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Selection changes made by SetListView itself are ignored.
            if (bIsListRedraw)
                return;

            // With several rows selected, only the height can be edited, for all of them at once.
            // The path box is cleared and disabled, and the selection is saved.
            if (listView1.SelectedItems.Count > 1)
            {
                textBox1.Enabled = false;
                textBox1.Text = "";
                textBox2.Enabled = true;
                textBox2.Text = "";
                label7.Text = Strings.IDS_MM;
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    nSelection[i] = listView1.Items[i].Selected;
                }
            }
            else
            if (listView1.SelectedItems.Count == 1)
            {
                // With one row selected, k is its row index, and nSelection is reset to mark only
                // that row.
                int k = listView1.SelectedItems[0].Index;
                if (m_idfAsmTable.Nodes != null)
                {
                    for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                    {
                        nSelection[i] = false;
                    }
                }
                nSelection[listView1.SelectedItems[0].Index] = true;
                textBox1.Enabled = true;

                // Путь

                int j = k;
                // j counts down the listed rows, those neither IsFounded nor IsLibFounded, to turn
                // row k into a node index. For two listed nodes A and B with row 1 selected, A
                // lowers j from 1 to 0, so B is the node edited.
                if (m_idfAsmTable.Nodes != null)
                {
                    for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                    {
                        if (j == 0)
                        {
                            IDFElectricalNode node;

                            m_idfElectrical.FindNode(m_idfAsmTable.Nodes[i].PartName, out node);

                            m_idfElement = m_idfAsmTable.Nodes[i];

                            // A part with no electrical data turns both edit boxes off.
                            if (node == null)
                            {
                                textBox1.Enabled = false;
                                textBox1.Text = "";
                                textBox2.Enabled = false;
                                textBox2.Text = "";
                                label7.Text = "";
                                return;
                            }
                            else
                            {
                                textBox1.Enabled = true;
                                textBox1.Text = m_idfAsmTable.Nodes[i].Path;
                                // Shown in millimetres, converted as in SetListView.
                                double dHeight = (node.Units == UnitsDefenition.Millimeters ? 1 : 0.0254) * node.Height;
                                textBox2.Enabled = true;
                                textBox2.Text = dHeight.ToString();
                                label7.Text = Strings.IDS_MM;
                                checkBox4.Enabled = true;
                            }

                        }
                        if ((!m_idfAsmTable.Nodes[i].IsLibFounded) && (!m_idfAsmTable.Nodes[i].IsFounded))
                        {
                            j--;
                        }
                    }
                }
            }
        }

        private void textBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter writes the box text to the node of the last single selection and redraws the
            // list, restoring the selection from nSelection.
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                // Путь
                m_idfElement.Path = textBox1.Text;
                listView1.Clear();
                SetListView();
                return;
            }
            return;
        }

        private void checkBox4_CheckedChanged(object sender, System.EventArgs e)
        {
            // Kept for the next opening. Adding to the library needs the library search, so
            // checkBox2 is checked, and its handler rebuilds the table first.
            bAddToLib = checkBox4.Checked;
            if (checkBox4.Checked == true)
            {
                checkBox2.Checked = true;
            }
            if (m_idfAsmTable.Nodes == null)
            {
                return;
            }

            if (checkBox4.Checked == true)
            {
                string sLibraryPath = m_idfDbTables.GetLibraryPath("Electric");
                // Each generated node keeps its file name, moves into the library folder and is
                // marked IsWriteToLibrary. The library path is joined directly to the file name.
                if (sLibraryPath!=null)
                {
                    for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                    {
                        if (m_idfAsmTable.Nodes[i].IsGenerated)
                        {
                            m_idfAsmTable.Nodes[i].IsWriteToLibrary = true;
                            m_idfAsmTable.Nodes[i].Path = sLibraryPath + Path.GetFileName(m_idfAsmTable.Nodes[i].Path);
                        }
                    }
                    listView1.Clear();
                    SetListView();
                    return;
                }
                MessageBox.Show(Strings.IDS_NotFindElConfig + "Electric");
            }
            else
            {
                // Unchecked: generated models move back to the output folder under the same file
                // name and are no longer marked for the library.
                for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                {
                    if (m_idfAsmTable.Nodes[i].IsGenerated)
                    {
                        m_idfAsmTable.Nodes[i].IsWriteToLibrary = false;
                        m_idfAsmTable.Nodes[i].Path = textBox3.Text + Path.DirectorySeparatorChar.ToString() + Path.GetFileName(m_idfAsmTable.Nodes[i].Path);
                    }
                }
                listView1.Clear();
                SetListView();
            }
        }

        /// <summary>
        /// The folder for the parts' models: the Electric library when the models are added to it,
        /// else the output folder. Without the library the output folder serves, as in the folder
        /// and library handlers.
        /// </summary>
        private string GetModelFolder()
        {
            string sLibraryPath = m_idfDbTables.GetLibraryPath("Electric");
            return (checkBox4.Checked == true && !String.IsNullOrEmpty(sLibraryPath)) ? (sLibraryPath.Remove(sLibraryPath.Length - 1, 1)) : (textBox3.Text);
        }

        private void checkBox3_CheckedChanged(object sender, System.EventArgs e)
        {
            // Kept for the next opening. The selection is cleared only when the array exists,
            // since this can run while Load applies the saved choices.
            bGenElements = checkBox3.Checked;

            // Построение AsmTable

            if (nSelection != null)
            {
                if (m_idfAsmTable.Nodes != null)
                {
                    for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                    {
                        nSelection[i] = false;
                    }
                }

                textBox1.Text = "";
                textBox2.Text = "";
            }
            // The same folder rule as the library and folder handlers, taken from GetModelFolder.
            string sPath = GetModelFolder();
            
            m_idfGenerator.CreateAsmTable(
                sPath,
                checkBox6.Checked, 
                checkBox3.Checked,
                checkBox2.Checked,
                ref m_idfAsmTable, 
                m_idfDbTables,
                radioButton1.Checked);

            listView1.Clear();
            SetListView();
        }

        private void checkBox6_CheckedChanged(object sender, System.EventArgs e)
        {
            // Kept for the next opening. The selection is dropped and the table rebuilt with the
            // new folder-search flag.
            bSearchPath = checkBox6.Checked;

            // Построение AsmTable

            if (m_idfAsmTable.Nodes != null)
            {
                for (int i = 0; i < m_idfAsmTable.Nodes.Length; i++)
                {
                    nSelection[i] = false;
                }
            }
            textBox1.Text = "";
            textBox2.Text = "";

            string sPath = GetModelFolder();
            m_idfGenerator.CreateAsmTable(
                sPath,
                checkBox6.Checked,
                checkBox3.Checked,
                checkBox2.Checked, 
                ref m_idfAsmTable, 
                m_idfDbTables, 
                radioButton1.Checked);

            listView1.Clear();
            SetListView();
        }

        private void button4_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.FontDialog FontDlg = new System.Windows.Forms.FontDialog();
            FontDlg.Font = m_mFont;
            FontDlg.FontMustExist = true;
            FontDlg.ShowColor = false;
            FontDlg.ShowApply = false;
            FontDlg.ShowEffects = false;
            // Only OK replaces the font. Process uses it for the element and plate marks.
            if (System.Windows.Forms.DialogResult.OK == FontDlg.ShowDialog())
            {
                m_mFont = FontDlg.Font;
            }
        }

        private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
        {
            // Runs both when this button is checked and when it is unchecked by choosing
            // radioButton2, so one handler covers both modes, and bPartName records which.
            bPartName = radioButton1.Checked;
            string sPath = GetModelFolder();
            
            // Построение AsmTable
            m_idfAsmTable = null;
            // The list and FindNode switch between part and case names with this flag, so the
            // whole table is rebuilt for the new mode.
            m_idfGenerator.CreateAsmTable(
                sPath,
                checkBox6.Checked,
                checkBox3.Checked,
                checkBox2.Checked, 
                ref m_idfAsmTable, 
                m_idfDbTables, 
                radioButton1.Checked);

            // Set before the rebuild, so SetListView skips restoring the selection by index,
            // which may not match the new rows.
            bListChange = true;
            listView1.Clear();
            SetListView();
        }

        private void textBox2_TextChanged(object sender, System.EventArgs e)
        {

            // Runs on every keystroke and applies the height to every selected row. Empty text and
            // "0" are ignored.
            string sVal = textBox2.Text;
            if ((sVal == "") || (sVal == "0"))
            {
                return;
            }
            // Parsed as in m_bImport_Click, so dot and comma both work.
            sVal = sVal.Replace('.', ',');
            System.Globalization.CultureInfo _culture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.InvariantCulture.LCID);
            _culture.NumberFormat.NumberDecimalSeparator = ",";
            double val;
            for (int i = 0; i < listView1.SelectedItems.Count; i++)
            {
                IDFElectricalNode node;
                IDFAssemblageElement element;
                // The first column's text is a part or a case name, as the row's table node tells.
                m_idfAsmTable.FindNode(listView1.SelectedItems[i].Text, out element, radioButton1.Checked);
                // The height is stored on the library electrical node found by the row's part
                // name.
                m_idfElectrical.FindNode(element.PartName, out node);
                if (node != null)
                {
                    try
                    {
                        double koeff = (node.Units == UnitsDefenition.Millimeters ? 1 : 0.0254);
                      
                        if (!double.TryParse(sVal,
                                        System.Globalization.NumberStyles.Any, 
                                        _culture.NumberFormat, 
                                        out val) || val <= 0)
                        {
                            System.Windows.Forms.MessageBox.Show("Неверное значение толщины платы.");
                            textBox2.Focus();
                            return;
                        }
                        // Entered millimetres go back to the node's units: 5.08 for a node not in
                        // millimetres stores 5.08 / 0.0254 = 200.
                        node.Height = val / koeff;
                        // The third column shows the text after the dot-to-comma replacement, so
                        // typing 1.5 shows 1,5.
                        if (listView1.SelectedItems[i].SubItems.Count >= 3)
                        {
                            listView1.SelectedItems[i].SubItems[2].Text = sVal;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void textBox1_TextChanged(object sender, System.EventArgs e)
        {
            if (textBox1.Text == "")
            { 
                return; 
            }
            // Each keystroke sets the path of every selected row's node and updates its second
            // column. The box is enabled only for a single selection, so this is normally one row.
            for (int i = 0; i < listView1.SelectedItems.Count; i++)
            {
                IDFAssemblageElement Node;
                m_idfAsmTable.FindNode(listView1.SelectedItems[i].Text, out Node, radioButton1.Checked);
                // Путь
                if (Node != null)
                {
                    Node.Path = textBox1.Text;
                    if (listView1.SelectedItems[i].SubItems.Count >= 3)
                    {
                        listView1.SelectedItems[i].SubItems[1].Text = Node.Path;
                    }
                }
            }
        }

        private void button5_Click(object sender, System.EventArgs e)
        {
            // After the library dialog closes, the table is rebuilt only when an Electric library
            // path is configured. The list is redrawn either way.
            LibraryDlg Lib = new LibraryDlg();
            Lib.ShowDialog();
            string sLibraryPath = m_idfDbTables.GetLibraryPath("Electric");
            if (!String.IsNullOrEmpty(sLibraryPath))
            {
                string sPath = (checkBox4.Checked == true) ? (sLibraryPath.Remove(sLibraryPath.Length - 1, 1)) : (textBox3.Text);
                m_idfGenerator.CreateAsmTable(
                    sPath,
                    this.checkBox6.Checked, 
                    this.checkBox3.Checked, 
                    this.checkBox2.Checked, 
                    ref m_idfAsmTable, 
                    m_idfDbTables, 
                    this.radioButton1.Checked);
            }
            
            listView1.Clear();
            SetListView();
        }


        private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only remembered here, because Process reads the box itself.
            bSavePlate = checkBox1.Checked;
        }

        private void checkBox5_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only remembered here. Process and m_bImport_Click read the box itself.
            bGenNames = checkBox5.Checked;
        }

        private void checkBox7_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only remembered here. Process and m_bImport_Click read the box itself.
            bGenName = checkBox7.Checked;
        }

    }
}
