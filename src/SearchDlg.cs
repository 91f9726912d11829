/*
 * Searches a folder for .grb files that match each node of an assemblage table, or lets a calling
 * ImportDialog run its processing, while showing progress in a small modal window. The caller sets
 * the table, the folder and optionally the ImportDialog before showing the dialog. Work starts on
 * the first Paint: results are written back into the table nodes and the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace BRDExporter
{
	/// <summary>
	/// Диалог поиска элементов платы
	/// </summary>
	public class SearchDlg : Form
	{ 
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.ComponentModel.Container components = null;
		//Таблица, где будут хранится РАБОЧАЯ таблица кусков сборки)
		private IDFAssemblageTable m_idfAsmTable;
		//директория, в которой будет осуществляться поиск
		private String m_sDir;

		/// <summary>
		/// Set once the search has run, so repeated Paint events do not search again.
		/// </summary>
		private bool bIsFounded;
		private System.Windows.Forms.Button button1;
		public bool bIsWork;
		/// <summary>
		/// Makes ImportDialog.Process run only on the first paint.
		/// </summary>
		public bool bFirst;
		//Вид поиска
		// true - по имени детали
		// false - по имени корпуса
		public bool bPartName;

		//Диалог который вызвал этот диалог
		ImportDialog m_imDlg;


		public SearchDlg()
		{
			InitializeComponent();

			m_idfAsmTable = null;
			m_sDir = null;	
			bIsFounded = false;
			bPartName = true;
			bIsWork = true;
			bFirst = true;
		}

		//установить значение диалога который вызвал этот диалог
		public ImportDialog ImportDialog
		{
			set
			{
				this.m_imDlg = value;
			}

		}
		//установить значение рабочей таблицы кусков
		public IDFAssemblageTable AsmTable
		{
			set
			{
				m_idfAsmTable = value;
			}
		}
		//установить значение рабочей директории
		public String Path
		{
			set
			{
				m_sDir = value;
			}
		}
		//Выдать текст на экран
		public String OutText
		{
			set
			{
				label1.Text = value; label1.Update();
			}
		}

		// Прогрессбар
		public ProgressBar ProgressBar
		{
			get
			{
				return progressBar1;
			}
		}

		//Поиск 
		public void FindInAsmFolder()
		{
			if (bIsFounded) return; 
			
			bIsFounded = true;
			
			
			label1.Text = BRDImport.Strings.IDS_SearchItemsInFolder;
			
			String[] sa;
			String sName;
			for(int i=0;i<m_idfAsmTable.Nodes.Length;i++)
			{
				if(bPartName)
				{
					sName = m_idfAsmTable.Nodes[i].PartName;
				}
				else
				{
					sName = m_idfAsmTable.Nodes[i].CaseName;
				}
				
                label1.Text = BRDImport.Strings.IDS_SearchItem + " \"" + sName + "\"";
				

				// Path separators become underscores, e.g. "A/B\C" turns into the file pattern
				// "A_B_C*.grb".
				sName = sName.Replace("/", "_");
				sName = sName.Replace("\\", "_");
				sa = Directory.GetFiles(m_sDir, sName + "*.grb");
				// Index i stays below Maximum, which Load sets to the node count.
				progressBar1.Value = i;
				if(sa.Length != 0)
				{
					// A match is taken only when the node is not already marked as found in a
					// library; otherwise, as with no match, the node is marked not found.
					if(!m_idfAsmTable.Nodes[i].IsLibFounded)
					{
						m_idfAsmTable.Nodes[i].IsFounded = true;
						m_idfAsmTable.Nodes[i].IsGenerated = false;
						m_idfAsmTable.Nodes[i].IsLibFounded = false;
						// When several files match, the first name GetFiles returns is used.
						m_idfAsmTable.Nodes[i].Path = (String)(sa[0]).Clone();
					}
					else
						m_idfAsmTable.Nodes[i].IsFounded = false;
				}
				else 
					m_idfAsmTable.Nodes[i].IsFounded = false;

			}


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
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(336, 32);
			this.label1.TabIndex = 0;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 40);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(336, 16);
			this.progressBar1.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(128, 64);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(88, 24);
			this.button1.TabIndex = 2;
			this.button1.Text = "Отмена";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// SearchDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 94);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchDlg";
			this.ShowInTaskbar = false;
			this.Text = "Поиск элементов платы";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SearchDlg_Closing);
			this.Load += new System.EventHandler(this.SearchDlg_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SearchDlg_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		private void SearchDlg_Load(object sender, System.EventArgs e)
		{
			// With an ImportDialog attached, the progress bar keeps its default range.
			if(m_imDlg != null)
			{
				return;
			}

			if(m_idfAsmTable == null || m_sDir == null) 
				return;
			//Установка минимального и максимального значения ProgressBar
			progressBar1.Minimum = 0; 
			progressBar1.Maximum = m_idfAsmTable.Nodes.Length; 
		}


		private void SearchDlg_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(this.m_imDlg != null)
			{
				if(bFirst)
				{
					bFirst = false;
					m_imDlg.Process();
				}
			}

			if(m_idfAsmTable == null || m_sDir == null) 
				return;

			// Runs synchronously inside Paint; once done the dialog closes with OK, which also
			// raises the Closing handler.
			FindInAsmFolder();
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			bIsWork = false;
			label1.Text = "Отмена операции.";
		}

		private void SearchDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Also reached by the Close call after a finished search, so bIsWork ends false then
			// as well.
			bIsWork = false;
			label1.Text = "Отмена операции.";
		}




	}
}
