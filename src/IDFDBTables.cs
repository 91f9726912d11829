/*
 * Stores and queries a component library held in an OLE DB table named Components, whose rows map
 * a part name and case name to a model path and configuration. FileName names the database file
 * and must be set first. FindElement and the add, create, read, replace and delete methods return
 * false when it is null; otherwise each opens and closes its own connection. The connection string
 * comes from a Settings.txt file beside this assembly, used as a format string with FileName in
 * place of {0}. Without that file it falls back to the ACE provider with FileName as the data
 * source. ReadAllComponents loads all rows into Nodes, while the other methods work directly on
 * the database.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.IO;
using BRDImport;

namespace BRDExporter
{
	public class IDFDBTables
	{
		#region Private Member Variables

		/// <summary>
		/// Path of the database file, substituted into the connection string by every method that
		/// connects.
		/// </summary>
		private string m_sFileName;
		/// <summary>
		/// Snapshot filled by ReadAllComponents. No other method here updates it, so it can lag
		/// behind the database after inserts or deletions.
		/// </summary>
		private IDFDBComponent[] m_pNodes;

		#endregion Private Member Variables

		#region Constructors and Destructors

		public IDFDBTables() 
		{
			m_sFileName = null;
		}

		#endregion Constructors and Destructors

		#region Public Methods and Operators

		/// <summary>
		/// Gets or sets FileName
		/// </summary>
		public string FileName
		{
			get
			{
				return m_sFileName;
			}
			set
			{
				m_sFileName = value;
			}
		}

		/// <summary>
		/// Gets or sets the Nodes
		/// </summary>
		public IDFDBComponent[] Nodes 
		{
			get
			{
				return m_pNodes;
			}
			set
			{
				m_pNodes = value;
			}
		}

		/// <summary>
		/// Converts the table to the new format.
		/// </summary>
		/// <returns>
		/// <b>true</b> if the conversion succeeded; otherwise, <b>false</b>.
		/// </returns>
		public bool ConvertOldTable ()
		{
			string conStr = string.Empty;
			OleDbConnection myConnection = null;

			// An empty default makes GetConStr return empty unless Settings.txt is found, which
			// selects the ACE connection string below.
			conStr = GetConStr(conStr);

			if (string.IsNullOrEmpty(conStr))
			{
				myConnection = new OleDbConnection(
					"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";");
			}
			else
			{
				myConnection = new OleDbConnection(string.Format(conStr, m_sFileName));
			}
			// A database that cannot be opened is reported to the user, and the method returns
			// false before any command runs.
			try
			{				
				myConnection.Open();
			}
			catch (Exception e)
			{
				MessageBox.Show(Strings.IDS_ERROR_InitDB  + Environment.NewLine + e.Message,
					Strings.IDS_Database, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			OleDbCommand myCommand;
			try
			{
				myCommand = myConnection.CreateCommand();
				myCommand.CommandText = "SELECT PartName, CaseName, Path, Configuration FROM Components";
				// A SELECT run with ExecuteNonQuery serves only as a probe: it throws when any of
				// the four columns is missing. If it succeeds, the table is already in the new
				// format and only PartName, Path and Configuration are made NOT NULL.
				myCommand.ExecuteNonQuery();
				myCommand = myConnection.CreateCommand();
				myCommand.CommandText = "ALTER TABLE Components ALTER COLUMN PartName TEXT(255) NOT NULL";
				myCommand.ExecuteNonQuery();
				myCommand = myConnection.CreateCommand();
				myCommand.CommandText = "ALTER TABLE Components ALTER COLUMN Path TEXT(255) NOT NULL";
				myCommand.ExecuteNonQuery();
				myCommand = myConnection.CreateCommand();
				myCommand.CommandText = "ALTER TABLE Components ALTER COLUMN Configuration TEXT(255) NOT NULL";
				myCommand.ExecuteNonQuery();
				myConnection.Close();
				return true;
			}
			catch
			{
				// Any failure in the probe or the ALTERs asks the user whether to convert.
				// Answering No closes the connection and returns false.
				if (DialogResult.No == 
					MessageBox.Show(Strings.IDS_ERROR_NewDBVersion,
					Strings.IDS_Database, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					myConnection.Close();
					return false;
				}
			}

			try
			{
				// Second probe, for the three-column layout. A table matching neither layout is
				// reported as an unknown format.
				myCommand = myConnection.CreateCommand();
				myCommand.CommandText = "SELECT PartName, Path, Configuration FROM Components";
				myCommand.ExecuteNonQuery();
			}
			catch
			{
				MessageBox.Show(Strings.IDS_ERROR_UnknownDBFormat, Strings.IDS_Database, 
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				myConnection.Close();
				return false;
			}
			myCommand = myConnection.CreateCommand();
			myCommand.CommandText = "ALTER TABLE Components ALTER COLUMN PartName TEXT(255) NOT NULL";
			myCommand.ExecuteNonQuery();
			myCommand = myConnection.CreateCommand();
			myCommand.CommandText = "ALTER TABLE Components ALTER COLUMN Path TEXT(255) NOT NULL";
			myCommand.ExecuteNonQuery();
			myCommand = myConnection.CreateCommand();
			myCommand.CommandText = "ALTER TABLE Components ALTER COLUMN Configuration TEXT(255) NOT NULL";
			myCommand.ExecuteNonQuery();
			ArrayList myAL = new ArrayList();
			myCommand = myConnection.CreateCommand();
			myCommand.CommandText = "SELECT * FROM Components";
			// Rows are read by position from SELECT *, so columns 0, 1 and 2 are taken as
			// PartName, Path and Configuration. CaseName gets a single space as its value.
			OleDbDataReader myDataReader = myCommand.ExecuteReader();
			IDFDBComponent idfdbc;
			while(myDataReader.Read())
			{
				idfdbc = new IDFDBComponent();
				idfdbc.PartName = myDataReader.GetString(0);
				idfdbc.CaseName = " ";
				idfdbc.Path = myDataReader.GetString(1);
				idfdbc.Configuration = myDataReader.GetString(2);
				myAL.Add(idfdbc);
			}
			myConnection.Close();

			// The connection is reopened with the same string built at the start.
			if (string.IsNullOrEmpty(conStr))
			{
				myConnection.ConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";";
			}
			else
			{
				myConnection.ConnectionString = string.Format(conStr, m_sFileName);
			}
			myConnection.Open();
			myCommand = myConnection.CreateCommand();
			// The table is emptied and CaseName added only after every row is held in memory. Each
			// row is then reinserted with all four columns.
			myCommand.CommandText = "DELETE * FROM Components";
			myCommand.ExecuteNonQuery();
			myCommand = myConnection.CreateCommand();
			myCommand.CommandText = "ALTER TABLE Components ADD COLUMN CaseName TEXT(255) NOT NULL";
			myCommand.ExecuteNonQuery();
			for (int i = 0; i < myAL.Count; i++)
			{
				idfdbc = (IDFDBComponent)myAL[i];
				myCommand = myConnection.CreateCommand();
				myCommand.CommandText ="INSERT INTO Components\n" +
					"(PartName,CaseName,Path,Configuration)\n" + 
					"VALUES (?, ?, ?, ?)";
				// OLE DB binds the ? placeholders by position, so the order of these AddWithValue
				// calls must match the column list. Null fields are written as empty strings.
				myCommand.Parameters.AddWithValue("@PartName", idfdbc.PartName ?? string.Empty);
				myCommand.Parameters.AddWithValue("@CaseName", idfdbc.CaseName ?? string.Empty);
				myCommand.Parameters.AddWithValue("@Path", idfdbc.Path ?? string.Empty);
				myCommand.Parameters.AddWithValue("@Configuration", idfdbc.Configuration ?? string.Empty);
				myCommand.ExecuteNonQuery();
			}
			myConnection.Close();

			return true;
		}

		/// <summary>
		/// File Settings.txt should contain a connection string 
		/// to the data source to be used when resolving links to components.
		/// </summary>
		/// <param name="conStr">
		/// Default Connection String
		/// </param>
		/// <returns>
		/// A connection string to the data source or the default
		/// connection string if the file Settings.txt does not exist.
		/// </returns>
		private static string GetConStr(string conStr)
		{
			// settings file is located in the same directory as this library
			try
            {
				// Settings.txt is looked for beside the executing assembly, joined with a
				// backslash. When the directory is empty, the path becomes "\Settings.txt".
				var settingsDirectory = GetConStrDirectory();
				string settingsFilePath = string.Format(@"{0}\Settings.txt", settingsDirectory);

				if (File.Exists(settingsFilePath))
				{
                    // The whole file text, line breaks included, becomes the connection string.
                    // Callers pass it to string.Format, so {0} in it receives the database file
                    // name, and any other brace must be doubled.
                    conStr = File.ReadAllText(settingsFilePath);
				}
			}
			catch(Exception e)
			{
                // Any error reading the file is shown to the user, and the default passed in is
                // returned.
                MessageBox.Show(e.ToString());
			}

			return conStr;
		}

		private static string GetConStrDirectory()
        {
			var path = string.Empty;

			// Location of the running assembly; Path.GetDirectoryName strips the file name.
			Assembly source = Assembly.GetExecutingAssembly();
			if (source != null)
			{
				path = Path.GetDirectoryName(source.Location);
			}
			
			return path;
		}

		/// <summary>
		/// Finds the element IDF DB.
		/// </summary>
		/// <param name="idfdbc">
		/// The Component of IDFDBElement type.
		/// </param>
		/// <param name="bPartName">
		/// True if the table is searching by PartName; otherwise, false.
		/// </param>
		/// <returns>
		/// True if the specified part name is founded; otherwise, false.
		/// </returns>
		public bool FindElement(ref IDFDBComponent idfdbc, bool bPartName)
		{
			// A null component or an unset file name counts as a miss, without opening the
			// database.
			if (idfdbc == null || m_sFileName == null)
			{
				return false;
			}
			string conStr = string.Empty;
			OleDbConnection myConnection = null;

			conStr = GetConStr(conStr);

			if (string.IsNullOrEmpty(conStr))
			{
				myConnection = new OleDbConnection(
					"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";");
			}
			else
			{
				myConnection = new OleDbConnection(string.Format(conStr, m_sFileName));
			}

			// Open is not wrapped, so a connection failure reaches the caller as an exception.
			// CreateAsmTable calls this once per entry when searching the library.
			myConnection.Open();
			OleDbCommand myCommand = myConnection.CreateCommand();
			if (bPartName)
			{
				// By part name, the row supplies CaseName, Path and Configuration, and PartName
				// keeps the caller's value.
				myCommand.CommandText = "SELECT CaseName, Path, Configuration FROM Components WHERE PartName = ?";
				myCommand.Parameters.AddWithValue("@PartName", idfdbc.PartName ?? string.Empty);
				OleDbDataReader myDataReader = myCommand.ExecuteReader();
				// Only the first matching row is read; later rows with the same key are ignored.
				if (myDataReader.Read())
				{
					// A database null comes back as DBNull rather than null, and its ToString
					// gives an empty string.
					if (myDataReader["CaseName"] != null)
						idfdbc.CaseName = myDataReader["CaseName"].ToString();
					if (myDataReader["Path"] != null)
						idfdbc.Path = myDataReader["Path"].ToString();
					if (myDataReader["Configuration"] != null)
						idfdbc.Configuration = myDataReader["Configuration"].ToString();
					if (idfdbc.Path == null)
						return false;
				}
				else
				{
					myConnection.Close();
					return false;
				}
			}
			else
			{
				// By case name, the row supplies PartName, Path and Configuration instead.
				myCommand.CommandText = "SELECT PartName, Path, Configuration FROM Components WHERE CaseName = ?";
				myCommand.Parameters.AddWithValue("@CaseName", idfdbc.CaseName ?? string.Empty);
				OleDbDataReader myDataReader = myCommand.ExecuteReader();
				if (myDataReader.Read())
				{
					if (myDataReader["PartName"] != null)
						idfdbc.PartName = myDataReader["PartName"].ToString();
					if (myDataReader["Path"] != null)
						idfdbc.Path = myDataReader["Path"].ToString();
					if (myDataReader["Configuration"] != null)
						idfdbc.Configuration = myDataReader["Configuration"].ToString();
					if (idfdbc.Path == null)
						return false;
				}
				else
				{
					myConnection.Close();
					return false;
				}
			}

			myConnection.Close();
			return true;
		}

		/// <summary>
		/// Adds the new component.
		/// </summary>
		/// <param name="idfdbc">
		/// The Component of IDFDBElement type.
		/// </param>
		/// <returns>
		/// True if the new component added to Library; otherwise, false.
		/// </returns>
		public bool AddNewComponent(IDFDBComponent idfdbc)
		{
			if (m_sFileName == null)
			{
				return false;
			}
			string conStr = string.Empty;
			OleDbConnection myConnection = null;

			conStr = GetConStr(conStr);

			if (string.IsNullOrEmpty(conStr))
			{
				myConnection = new OleDbConnection(
					"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";");
			}
			else
			{
				myConnection = new OleDbConnection(string.Format(conStr, m_sFileName));
			}
			myConnection.Open();
			OleDbCommand myCommand;
			// Path must be non-null here. Lowercasing both strings makes the library-folder match
			// case-insensitive.
			string sTmpPath = idfdbc.Path.ToLower();
			try
			{
				// If no library is named "Electric", GetLibraryPath returns null and ToLower
				// throws. The catch then stores the path unchanged.
				string sPath = GetLibraryPath("Electric").ToLower();
				int iPos = sTmpPath.IndexOf(sPath);
				if (iPos != -1)
				{	
					// The first occurrence anywhere in the path is cut from the original-case
					// string at the same index and replaced by the token. Library
					// "D:\Lib\Electric" and path "d:\lib\electric\R.grb" give "<Electric>\R.grb".
					sTmpPath = idfdbc.Path.Remove(iPos, sPath.Length);
					sTmpPath = sTmpPath.Insert(iPos, @"<Electric>");
				}
				else
				{
					sTmpPath = idfdbc.Path;
				}

			}
			catch
			{
				sTmpPath = idfdbc.Path;
			}

			myCommand = myConnection.CreateCommand();
			myCommand.CommandText ="INSERT INTO Components\n" +
				"(PartName,CaseName,Path,Configuration)\n" + 
				"VALUES (?, ?, ?, ?)";
			myCommand.Parameters.AddWithValue("@PartName", idfdbc.PartName ?? string.Empty);
			myCommand.Parameters.AddWithValue("@CaseName", idfdbc.CaseName ?? string.Empty);
			myCommand.Parameters.AddWithValue("@Path", sTmpPath ?? string.Empty);
			myCommand.Parameters.AddWithValue("@Configuration", idfdbc.Configuration ?? string.Empty);
			myCommand.ExecuteNonQuery();

			myConnection.Close();
			return true;
		}
		/// <summary>
		/// Creates the component.
		/// </summary>
		/// <param name="idfdbc">
		/// The Component of IDFDBElement type.
		/// </param>
		/// <returns>
		/// True if the new component created; otherwise, false.
		/// </returns>
		public bool CreateComponent(IDFDBComponent idfdbc)
		{
			if (m_sFileName == null)
			{
				return false;
			}
			string conStr = string.Empty;
			OleDbConnection myConnection = null;

			conStr = GetConStr(conStr);

			if (string.IsNullOrEmpty(conStr))
			{
				myConnection = new OleDbConnection(
					"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";");
			}
			else
			{
				myConnection = new OleDbConnection(string.Format(conStr, m_sFileName));
			}
			myConnection.Open();
			OleDbCommand myCommand = myConnection.CreateCommand();
			// Unlike AddNewComponent, this stores the path exactly as given, without the
			// <Electric> token.
			myCommand.CommandText ="INSERT INTO Components\n" +
				"(PartName,CaseName,Path,Configuration)\n" + 
				"VALUES (?, ?, ?, ?)";
			myCommand.Parameters.AddWithValue("@PartName", idfdbc.PartName ?? string.Empty);
			myCommand.Parameters.AddWithValue("@CaseName", idfdbc.CaseName ?? string.Empty);
			myCommand.Parameters.AddWithValue("@Path", idfdbc.Path ?? string.Empty);
			myCommand.Parameters.AddWithValue("@Configuration", idfdbc.Configuration ?? string.Empty);
			myCommand.ExecuteNonQuery();

			myConnection.Close();
			return true;
		}

		/// <summary>
		/// Reads all the components.
		/// </summary>
		/// <returns>
		/// True if all components read; otherwise, false.
		/// </returns>
		public bool ReadAllComponents()
		{
			if (m_sFileName == null)
			{
				return false;
			}
			ArrayList myAL = new ArrayList();
			IDFDBComponent idfdbc;
			string conStr = string.Empty;
			OleDbConnection myConnection = null;

			conStr = GetConStr(conStr);

			if (string.IsNullOrEmpty(conStr))
			{
				myConnection = new OleDbConnection(
					"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";");
			}
			else
			{
				myConnection = new OleDbConnection(string.Format(conStr, m_sFileName));
			}			
			myConnection.Open();
			OleDbCommand myCommand = myConnection.CreateCommand();
			myCommand.CommandText = "SELECT PartName, CaseName, Path, Configuration FROM Components";
			OleDbDataReader myDataReader = myCommand.ExecuteReader();
			// Every row is loaded, and database nulls become empty strings through ToString.
			while(myDataReader.Read())
			{
				idfdbc = new IDFDBComponent();
				idfdbc.PartName = myDataReader["PartName"].ToString();
				idfdbc.CaseName = myDataReader["CaseName"].ToString();
				idfdbc.Path = myDataReader["Path"].ToString();
				idfdbc.Configuration = myDataReader["Configuration"].ToString();
				myAL.Add(idfdbc);
			}
			myConnection.Close();

			// Nodes is replaced wholesale, so an empty table yields an empty array rather than
			// null.
			m_pNodes = (IDFDBComponent[])myAL.ToArray(typeof(IDFDBComponent));

			return true;
		}

		/// <summary>
		/// Replaces the component in DB.
		/// </summary>
		/// <param name="idfdbc">
		/// The Component of IDFDBElement type.
		/// </param>
		/// <returns>
		/// True if the replace component succeeded; otherwise, false.
		/// </returns>
		public bool ReplaceComponent(IDFDBComponent idfdbc)
		{
			if (m_sFileName == null)
			{
				return false;
			}
			string conStr = string.Empty;
			OleDbConnection myConnection = null;

			conStr = GetConStr(conStr);

			if (string.IsNullOrEmpty(conStr))
			{
				myConnection = new OleDbConnection(
					"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";");
			}
			else
			{
				myConnection = new OleDbConnection(string.Format(conStr, m_sFileName));
			}
			myConnection.Open();
			OleDbCommand myCommand = myConnection.CreateCommand();
			// Every row with this part name is removed first, so duplicates collapse into the
			// single row inserted below. A part not yet stored is simply added.
			myCommand.CommandText = "DELETE FROM Components WHERE PartName = ?";
			myCommand.Parameters.AddWithValue("@PartName", idfdbc.PartName ?? string.Empty);
			myCommand.ExecuteNonQuery();
			// Without an "Electric" library the path is stored unchanged, as AddNewComponent does.
			string sPath = GetLibraryPath("Electric")?.ToLower();
			// Path must be non-null. The lowercase copies are used only to find the index of the
			// library folder.
			string sTmpPath = idfdbc.Path.ToLower();
			int iPos = sPath == null ? -1 : sTmpPath.IndexOf(sPath);
			if (iPos != -1)
			{	
				sTmpPath = idfdbc.Path.Remove(iPos, sPath.Length);
				sTmpPath = sTmpPath.Insert(iPos, @"<Electric>");
			}
			else
			{
				sTmpPath = idfdbc.Path;
			}
			// The same command object is reused, so the delete's parameter is cleared before the
			// four insert parameters are bound.
			myCommand.Parameters.Clear();
			myCommand.CommandText ="INSERT INTO Components\n" +
				"(PartName,CaseName,Path,Configuration)\n" + 
				"VALUES (?, ?, ?, ?)";
			myCommand.Parameters.AddWithValue("@PartName", idfdbc.PartName ?? string.Empty);
			myCommand.Parameters.AddWithValue("@CaseName", idfdbc.CaseName ?? string.Empty);
			myCommand.Parameters.AddWithValue("@Path", sTmpPath ?? string.Empty);
			myCommand.Parameters.AddWithValue("@Configuration", idfdbc.Configuration ?? string.Empty);
			myCommand.ExecuteNonQuery();

			myConnection.Close();

			return true;
		}
		/// <summary>
		/// Deletes the component.
		/// </summary>
		/// <param name="idfdbc">
		/// The Component of IDFDBElement type.
		/// </param>
		/// <returns>
		/// True if the component deleted in DB; otherwise, false.
		/// </returns>
		public bool DeleteComponent(IDFDBComponent idfdbc)
		{
			if (m_sFileName == null)
			{
				return false;
			}
			
			string conStr = string.Empty;
			OleDbConnection myConnection = null;

			conStr = GetConStr(conStr);

			if (string.IsNullOrEmpty(conStr))
			{
				myConnection = new OleDbConnection(
					"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + m_sFileName + ";");
			}
			else
			{
				myConnection = new OleDbConnection(string.Format(conStr, m_sFileName));
			}
			myConnection.Open();
			OleDbCommand myCommand = myConnection.CreateCommand();
			// Removes every row with this part name and uses only PartName of the argument.
			// Finding no match is not an error.
			myCommand.CommandText = "DELETE FROM Components WHERE PartName = ?";
			myCommand.Parameters.AddWithValue("@PartName", idfdbc.PartName ?? string.Empty);
			myCommand.ExecuteNonQuery();

			myConnection.Close();

			return true;
		}
		/// <summary>
		/// Gets the library path.
		/// </summary>
		/// <param name="sLibrary">
		/// Name of the library.
		/// </param>
		/// <returns>
		/// The path to the library.
		/// </returns>
		public string GetLibraryPath(string sLibrary)
		{			
			// Searches every library configuration of the host application in order and returns
			// the full path of the first library whose name matches exactly. Returns null when
			// none does.
			TFlex.LibraryConfigurations LibCfgs =  	TFlex.Application.LibraryConfigurations;
			for (int j = 0; j < LibCfgs.Count; j++)
			{
				TFlex.LibraryConfiguration LibCfg = LibCfgs.GetLibraryConfiguration(j);
				for(int i = 0; i < LibCfg.Count; i++)
				{
					if (LibCfg.GetLibrary(i).Name == sLibrary)
						return LibCfg.GetLibrary(i).FullPath;			
				}
			}
			return null;
		}
		/// <summary>
		/// Gets the name of the library.
		/// </summary>
		/// <param name="sPath">
		/// The path.
		/// </param>
		/// <returns>
		/// The name of the library.
		/// </returns>
		public string GetLibraryName(string sPath)
		{			
			// The reverse lookup matches an exact, case-sensitive full path string. A path
			// differing only in case or by a trailing separator returns null.
			TFlex.LibraryConfigurations LibCfgs =  	TFlex.Application.LibraryConfigurations;
			for (int j = 0; j < LibCfgs.Count; j++)
			{
				TFlex.LibraryConfiguration LibCfg = LibCfgs.GetLibraryConfiguration(j);
				for(int i = 0; i < LibCfg.Count; i++)
				{
					if (LibCfg.GetLibrary(i).FullPath == sPath)
						return LibCfg.GetLibrary(i).Name;			
				}
			}
			return null;
		}

		#endregion Public Methods and Operators
	}
}
