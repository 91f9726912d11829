/*
 * Loads the component database named by the import dialog, lists every component in a four-column
 * list, and lets the user add, delete or edit one. Selecting a row copies its fields into the four
 * text boxes, and every edit in a box is passed to m_libItem, which holds the selected component
 * and its changed copy. Add, Delete and Apply write to the database and then call SetListView,
 * which rereads all components and clears the selection, so list rows and Nodes keep the same
 * indices. CheckComponent stops Add and Apply on empty or clashing names.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BRDImport;

namespace BRDExporter
{
	/// <summary>
	/// Редактор библиотеки элементов: список компонентов базы данных, их добавление, правка и
	/// удаление.
	/// </summary>
	public class LibraryDlg : Form
	{
		/// <summary>
		/// Designer controls: listView1 shows the components; textBox1 to textBox4 hold part name,
		/// case name, file path and configuration; button1 browses for the file, and button2 to
		/// button5 add, delete, apply and close.
		/// </summary>
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button5;
		private System.ComponentModel.Container components = null;
		//База данных компонентов
		private IDFDBTables m_idfDbTables;
		//Выбранный компонент и его правка
		private LibItemChanged m_libItem;
		//Индекс выбранного компонента, -1 если не выбран
		private int m_nSelected;

		/// <summary>
		/// m_idfDbTables stays null until the Load event creates it, so the database is only
		/// reached once the form is loaded.
		/// </summary>
		public LibraryDlg()
		{
			InitializeComponent();

			m_idfDbTables = null;
			m_libItem = new LibItemChanged();
			m_nSelected = -1;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.FullRowSelect = true;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(8, 8);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(552, 200);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.Columns.Add(Strings.IDS_PartName, 120);
			this.listView1.Columns.Add(Strings.IDS_CaseName, 120);
			this.listView1.Columns.Add(Strings.IDS_ItemFileName, 208);
			this.listView1.Columns.Add(Strings.IDS_Configuration, 100);
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 220);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = Strings.IDS_PartName;
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(120, 216);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(440, 20);
			this.textBox1.TabIndex = 2;
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 248);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = Strings.IDS_CaseName;
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(120, 244);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(440, 20);
			this.textBox2.TabIndex = 4;
			this.textBox2.TextChanged += new System.EventHandler(this.textBox2_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 276);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(112, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = Strings.IDS_ItemFileName;
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(120, 272);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(408, 20);
			this.textBox3.TabIndex = 6;
			this.textBox3.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(536, 270);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(24, 24);
			this.button1.TabIndex = 7;
			this.button1.Text = "...";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 304);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 16);
			this.label4.TabIndex = 8;
			this.label4.Text = Strings.IDS_Configuration;
			// 
			// textBox4
			// 
			this.textBox4.Location = new System.Drawing.Point(120, 300);
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new System.Drawing.Size(440, 20);
			this.textBox4.TabIndex = 9;
			this.textBox4.TextChanged += new System.EventHandler(this.textBox4_TextChanged);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(120, 336);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(104, 24);
			this.button2.TabIndex = 10;
			this.button2.Text = Strings.IDS_Add;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(232, 336);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(104, 24);
			this.button3.TabIndex = 11;
			this.button3.Text = Strings.IDS_Delete;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(344, 336);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(104, 24);
			this.button4.TabIndex = 12;
			this.button4.Text = Strings.IDS_Apply;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button5
			// 
			this.button5.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button5.Location = new System.Drawing.Point(456, 336);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(104, 24);
			this.button5.TabIndex = 13;
			this.button5.Text = Strings.IDS_Close;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// LibraryDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button5;
			this.ClientSize = new System.Drawing.Size(568, 368);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox3);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox4);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button5);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LibraryDlg";
			this.ShowInTaskbar = false;
			this.Text = Strings.IDS_ItemLibEditor;
			this.Load += new System.EventHandler(this.LibraryDlg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void LibraryDlg_Load(object sender, System.EventArgs e)
		{
			// A new table object on every load; its FileName must be set before SetListView reads
			// the components.
			m_idfDbTables = new IDFDBTables();
			m_idfDbTables.FileName = ImportDialog.GetDatabaseFileName();
			SetListView();
		}

		//Построение списка компонентов
		private void SetListView()
		{
			// Rereading after every change keeps list rows in the same order as Nodes, which the
			// selection handler and Delete rely on when they index Nodes by row.
			m_idfDbTables.ReadAllComponents();
			// The list is rebuilt from scratch, so no row stays selected and the held item is
			// released to match.
			m_nSelected = -1;
			m_libItem.Release();
			listView1.Items.Clear();
			foreach (IDFDBComponent idfdbc in m_idfDbTables.Nodes)
			{
				// The cell order matches the columns added in InitializeComponent: part name, case
				// name, path, configuration.
				listView1.Items.Add(new ListViewItem(new string[] { idfdbc.PartName, idfdbc.CaseName, idfdbc.Path, idfdbc.Configuration }));
			}
		}

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Deselecting gives a count of 0 and returns here, leaving m_nSelected and the text
			// boxes as they were.
			if (listView1.SelectedIndices.Count != 1)
				return;
			m_nSelected = listView1.SelectedIndices[0];
			// The component is set first because each Text assignment below raises that box's
			// TextChanged when the text differs, and those handlers pass the value to m_libItem.
			m_libItem.component = m_idfDbTables.Nodes[m_nSelected];
			textBox1.Text = m_libItem.component.PartName;
			textBox2.Text = m_libItem.component.CaseName;
			textBox3.Text = m_libItem.component.Path;
			textBox4.Text = m_libItem.component.Configuration;
		}

		/// <summary>
		/// Every keystroke is forwarded to the held item; nothing reaches the database until Apply.
		/// </summary>
		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			m_libItem.ChangePartName(textBox1.Text);
		}

		private void textBox2_TextChanged(object sender, System.EventArgs e)
		{
			m_libItem.ChangeCaseName(textBox2.Text);
		}

		private void textBox3_TextChanged(object sender, System.EventArgs e)
		{
			m_libItem.ChangePath(textBox3.Text);
		}

		private void textBox4_TextChanged(object sender, System.EventArgs e)
		{
			m_libItem.ChangeConfiguration(textBox4.Text);
		}

		/// <summary>
		/// Refuses, with its message, a component with an empty part or case name, or with a part
		/// or case name that another component (other than the one at nExcept) already has.
		/// </summary>
		private bool CheckComponent(IDFDBComponent idfdbc, int nExcept)
		{
			string sError = null;
			if (String.IsNullOrEmpty(idfdbc.PartName))
				sError = Strings.IDS_ERROR_NullItemName;
			else if (String.IsNullOrEmpty(idfdbc.CaseName))
				sError = Strings.IDS_ERROR_NullItemCaseName;
			// The loop also stops once an empty-name error is set, so only the first error is
			// shown. For each row the part name is tested before the case name. Editing row 0
			// passes nExcept 0, so that row keeping its own names is not a clash.
			for (int i = 0; sError == null && i < m_idfDbTables.Nodes.Length; i++)
			{
				if (i == nExcept)
					continue;
				// Exact, case-sensitive comparison: "R1" and "r1" count as different names.
				if (m_idfDbTables.Nodes[i].PartName == idfdbc.PartName)
					sError = Strings.IDS_ERROR_SameItem;
				else if (m_idfDbTables.Nodes[i].CaseName == idfdbc.CaseName)
					sError = Strings.IDS_ERROR_SameItemCase;
			}
			if (sError == null)
				return true;
			MessageBox.Show(sError, Strings.IDS_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		//Выбор файла модели
		private void button1_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog of = new OpenFileDialog();
			of.Filter = Strings.IDS_TFlexFilter;
			of.FilterIndex = 1;
			of.RestoreDirectory = true;
			// A temporary component only turns the text, which may be in "<Library>file" form,
			// into a full path for the dialog's starting file.
			if (textBox3.Text != "")
			{
				IDFDBComponent idfdbc = new IDFDBComponent();
				idfdbc.Path = textBox3.Text;
				of.FileName = idfdbc.FullPath;
			}
			if (of.ShowDialog() != DialogResult.OK)
				return;
			// A file in a library's folder is kept in the "<Library>file" form.
			string sLibrary = m_idfDbTables.GetLibraryName(Path.GetDirectoryName(of.FileName) + Path.DirectorySeparatorChar);
			// If GetLibraryName gives "Std" for the chosen file's folder, "R.grb" becomes
			// "<Std>R.grb"; a null result keeps the full path. Setting the text also forwards it
			// to m_libItem.
			textBox3.Text = sLibrary == null ? of.FileName : "<" + sLibrary + ">" + Path.GetFileName(of.FileName);
		}

		//Добавить
		private void button2_Click(object sender, System.EventArgs e)
		{
			IDFDBComponent idfdbc = new IDFDBComponent();
			idfdbc.PartName = textBox1.Text;
			idfdbc.CaseName = textBox2.Text;
			idfdbc.Path = textBox3.Text;
			// An empty configuration is stored as "Default" when adding; Apply does not do this.
			idfdbc.Configuration = textBox4.Text == "" ? "Default" : textBox4.Text;
			// -1 matches no index, so the new component is compared with every existing one.
			if (!CheckComponent(idfdbc, -1))
				return;
			m_idfDbTables.CreateComponent(idfdbc);
			SetListView();
		}

		//Удалить
		private void button3_Click(object sender, System.EventArgs e)
		{
			if (m_nSelected == -1)
				return;
			// The row index points into Nodes because SetListView filled both together.
			m_idfDbTables.DeleteComponent(m_idfDbTables.Nodes[m_nSelected]);
			SetListView();
		}

		//Применить
		private void button4_Click(object sender, System.EventArgs e)
		{
			// IsChanged is tested before CheckComponent, so an unchanged item returns without an
			// error message.
			if (m_nSelected == -1 || !m_libItem.IsChanged() || !CheckComponent(m_libItem.changed, m_nSelected))
				return;
			// ReplaceComponent replaces by part name, so a renamed component's old row goes first.
			if (m_libItem.changed.PartName != m_libItem.component.PartName)
				m_idfDbTables.DeleteComponent(m_libItem.component);
			m_idfDbTables.ReplaceComponent(m_libItem.changed);
			SetListView();
		}

		//Закрыть
		private void button5_Click(object sender, System.EventArgs e)
		{
			// button5 is also the form's CancelButton, so Escape closes the dialog too.
			Close();
		}
	}
}
