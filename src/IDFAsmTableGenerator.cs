/*
 * Resolves, for each part of a board placement, where its model file comes from, and records the
 * answer in an IDFAssemblageTable. Placement and Electrical are set through their setters first,
 * and CreateAsmTable then reads them. Each entry is tried against up to three sources in a fixed
 * order. These are a library database lookup through IDFDBTables when bLib is set, a search for a
 * matching .grb file in sAsmPath when bFind is set, and marking it for generation when bGenerate
 * is set and the electrical data holds a node for the part. A table that already has nodes is
 * refreshed in place; otherwise a new one is built from the placement nodes, one entry per
 * distinct part number.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using BRDImport;

namespace BRDExporter
{
	public class IDFAsmTableGenerator
	{
		#region Private Member Variables

		/// <summary>
		/// Source of the part list when the table passed in has no nodes; it also sets the progress
		/// range in that case. It must be set before such a call, because its Nodes is read
		/// straight away.
		/// </summary>
		private IDFPlacement m_idfPlacement;
		/// <summary>
		/// Electrical nodes, looked up by part name for generation. When this is null, no entry can
		/// be marked as generated and unresolved entries get an empty path.
		/// </summary>
		private IDFElectrical m_idfElectrical;

		#endregion Private Member Variables

		#region Constructors and Destructors

		public IDFAsmTableGenerator() 
		{ 
		}

		#endregion Constructors and Destructors

		#region Public Methods and Operators

		/// <summary>
		/// Gets or sets Placement
		/// </summary>
		public virtual IDFPlacement Placement
		{
			// Write-only: the generator never hands the placement back.
			set
			{
				m_idfPlacement = value;
			}
		}

		/// <summary>
		/// Gets or sets Electrical
		/// </summary>
		public virtual IDFElectrical Electrical
		{
			set
			{
				m_idfElectrical = value;
			}
		}

		/// <summary>
		/// Creates AsmTable.
		/// </summary>
		/// <param name="sAsmPath">
		/// The AsmTable path.
		/// </param>
		/// <param name="bFind">
		/// True if the table is finding by PartName or CaseName; otherwise, false.
		/// </param>
		/// <param name="bGenerate">
		/// True if the TCE are generating; otherwise, false.
		/// </param>
		/// <param name="bLib">
		/// True if the table should be updated; otherwise, false.
		/// </param>
		/// <param name="idfat">
		/// The IDFAT.
		/// </param>
		/// <param name="idfdbt">
		/// The IDFDBT.
		/// </param>
		/// <param name="bPartName">
		/// True if the table is searching by part name; otherwise, false.
		/// </param>
		/// <returns>
		/// True if AsmTable is created; otherwise, false.
		/// </returns>
		public virtual bool CreateAsmTable(string sAsmPath, bool bFind, bool bGenerate, bool bLib, ref IDFAssemblageTable idfat, IDFDBTables idfdbt, 
			bool bPartName)
		{
			// Collects the entries of a newly built table. Nodes is reassigned from it after every
			// addition, so IsExist sees parts already taken.
			ArrayList myAL = new ArrayList();
			IDFAssemblageElement idfae;
			IDFElectricalNode elNode;
			string sFilePatern;
			// One component object is reused for every library lookup. Only the search key is set
			// each time, and FindElement fills the other fields on a hit.
			IDFDBComponent idfdbc = new IDFDBComponent();
			SearchDlg searchdlg = null;
			// The progress dialog exists only when a search will run. Every later use of searchdlg
			// sits under bLib, bFind or a null check.
			if (bLib || bFind)
			{	
				searchdlg = new SearchDlg();
				searchdlg.Show();
				// The bar counts existing entries when refreshing a table and placement nodes when
				// building one. With no placement nodes its maximum is 0.
				if (idfat != null && idfat.Nodes != null)
				{
					searchdlg.ProgressBar.Minimum = 0;
					searchdlg.ProgressBar.Maximum = idfat.Nodes.Length;
					searchdlg.ProgressBar.Value = 0;
				}
				else
				{
					searchdlg.ProgressBar.Minimum = 0;
					searchdlg.ProgressBar.Maximum = m_idfPlacement.Nodes == null ? 0 : m_idfPlacement.Nodes.Length;
					searchdlg.ProgressBar.Value = 0;
				}
			}

			// A table built from a placement with no nodes has none either, and is built anew.
			if (idfat == null || idfat.Nodes == null)
			{
				idfat = new IDFAssemblageTable();
			}
			else
			{
				// Refresh: each entry takes the first source that succeeds, trying library, then
				// file, then generation. Each hit ends in continue, so at most one of
				// IsLibFounded, IsFounded and IsGenerated ends up true.
				for (int i = 0; i < idfat.Nodes.Length; i++)
				{
					if (bLib)
					{
						if (bPartName)
						{
							searchdlg.OutText = Strings.IDS_FindPart + " \"" + idfat.Nodes[i].PartName + "\"";
						}
						else
						{
							searchdlg.OutText = Strings.IDS_FindCase + " \"" + idfat.Nodes[i].CaseName + "\"";
						}
						searchdlg.ProgressBar.Value++;
						if (bPartName)
						{
							idfdbc.PartName = idfat.Nodes[i].PartName;
						}
						else
						{
							idfdbc.CaseName = idfat.Nodes[i].CaseName;
						}
						// A hit copies both names, the path and the configuration from the
						// database row. Searching by case name therefore also replaces the entry's
						// part name with the library's.
						if (idfdbt.FindElement(ref idfdbc, bPartName))
						{
							idfat.Nodes[i].IsLibFounded = true;
							idfat.Nodes[i].IsFounded = false;
							idfat.Nodes[i].IsGenerated = false;
							idfat.Nodes[i].PartName = idfdbc.PartName;
							idfat.Nodes[i].CaseName = idfdbc.CaseName;
							idfat.Nodes[i].Path = idfdbc.Path;
							idfat.Nodes[i].Configuration = idfdbc.Configuration;
							continue;
						}
						else
							idfat.Nodes[i].IsLibFounded = false;
					}
					else
					{
						idfat.Nodes[i].IsLibFounded = false;
					}

					if (bFind)
					{	
						if (bPartName)
						{
							searchdlg.OutText = Strings.IDS_FindPart + " \"" + idfat.Nodes[i].PartName + "\"";
						}
						else
						{
							searchdlg.OutText = Strings.IDS_FindCase + " \"" + idfat.Nodes[i].CaseName + "\"";
						}
						if (bPartName)
							sFilePatern = idfat.Nodes[i].PartName;
						else
							sFilePatern = idfat.Nodes[i].CaseName;

						// Slashes in the name become underscores so it can stand as a file name:
						// "SOT23/5" is searched as "SOT23_5.grb".
						sFilePatern = sFilePatern.Replace(@"/", "_");
						sFilePatern = sFilePatern.Replace(@"\", "_");                               //Replace \ and / in TCE name to _

						// Only the first match is used. The name is passed as a search pattern, so
						// any * or ? in it acts as a wildcard.
						string[] FileList = FindModelFiles(sAsmPath, sFilePatern);
						if (FileList.Length != 0)
						{

							idfat.Nodes[i].IsLibFounded = false;
							idfat.Nodes[i].IsFounded = true;
							idfat.Nodes[i].IsGenerated = false;
							idfat.Nodes[i].Path = FileList[0];
							// Files found on disk carry no configuration of their own, so
							// "Default" is assigned.
							idfat.Nodes[i].Configuration = "Default";
							continue;
						}
						else
							idfat.Nodes[i].IsFounded = false;
					}
					else
					{
						idfat.Nodes[i].IsFounded = false;
					}

					// Without electrical data nothing can be generated, so a part not found
					// elsewhere is left with an empty path.
					if (m_idfElectrical == null)
					{
						idfat.Nodes[i].IsGenerated = false;
						idfat.Nodes[i].Path = "";
					}
					else
					{
						if (bGenerate)
						{	
							// The electrical lookup always uses the part name, even when searching
							// by case name. A hit sets the node's Generate flag, and the path
							// names the file to be produced: sAsmPath "lib" and name "R_0805" give
							// "lib\R_0805.grb" on Windows.
							if (m_idfElectrical.FindNode(idfat.Nodes[i].PartName, out elNode))
							{
								elNode.Generate = true;
								idfat.Nodes[i].IsGenerated = true;
								idfat.Nodes[i].IsFounded = false;
								idfat.Nodes[i].IsLibFounded = false;
								if (bPartName)
									sFilePatern = idfat.Nodes[i].PartName;
								else
									sFilePatern = idfat.Nodes[i].CaseName;

								sFilePatern = sFilePatern.Replace(@"/", "_");
								sFilePatern = sFilePatern.Replace(@"\", "_");                               //Replace \ and / in TCE name to _

						        idfat.Nodes[i].Path = sAsmPath + Path.DirectorySeparatorChar + sFilePatern + ".grb";
							}
							else
							{
								idfat.Nodes[i].Path = "";
								idfat.Nodes[i].IsGenerated = false;
								idfat.Nodes[i].IsFounded = false;
								idfat.Nodes[i].IsLibFounded = false;
							}
						}
						else
						{
							idfat.Nodes[i].IsGenerated = false;
							idfat.Nodes[i].IsFounded = false;
							idfat.Nodes[i].IsLibFounded = false;
							idfat.Nodes[i].Path = "";
						}
					}

				}//for
				if (searchdlg != null)
					searchdlg.Close();

				// The refresh branch returns here, so placement parts missing from an existing
				// table are not added by this call.
				return true;
			}

			//Add new node
			if (m_idfPlacement.Nodes != null)
			{
				for (int i = 0; i < m_idfPlacement.Nodes.Length; i++)
				{
					// Entries are keyed by part number, and a repeated one is skipped. Placement
					// parts P1, P2, P1 yield two entries, and the progress bar advances only for
					// those two.
					if (!idfat.IsExist(m_idfPlacement.Nodes[i].PartNumber))
					{
						idfae = new IDFAssemblageElement();
						idfae.PartName = m_idfPlacement.Nodes[i].PartNumber;
						idfae.CaseName = m_idfPlacement.Nodes[i].PackageName;

						if (searchdlg != null)
							searchdlg.ProgressBar.Value++;

						if (bLib)
						{
							if (bPartName)
							{
								searchdlg.OutText = Strings.IDS_FindPart + " \"" + idfae.PartName + "\"";
							}
							else
							{
								searchdlg.OutText = Strings.IDS_FindCase + " \"" + idfae.CaseName + "\"";
							}
							if (bPartName)
							{
								idfdbc.PartName = idfae.PartName;
							}
							else
							{
								idfdbc.CaseName = idfae.CaseName;
							}
							// Unlike the refresh branch, a library miss leaves the flags at their
							// constructor defaults and falls through to the file search.
							if(idfdbt.FindElement(ref idfdbc, bPartName))
							{
								idfae.IsLibFounded = true;
								idfae.IsFounded = false;
								idfae.IsGenerated = false;
								idfae.PartName = idfdbc.PartName;
								idfae.CaseName = idfdbc.CaseName;
								idfae.Path = idfdbc.Path;
								idfae.Configuration = idfdbc.Configuration;
								myAL.Add(idfae);
								idfat.Nodes = (IDFAssemblageElement[])myAL.ToArray(typeof(IDFAssemblageElement));
								continue;
							}
						}
						if (bFind)
						{	
							if (bPartName)
							{
								searchdlg.OutText = Strings.IDS_FindPart + " \"" + idfae.PartName + "\"";
							}
							else
							{
								searchdlg.OutText = Strings.IDS_FindCase + " \"" + idfae.CaseName + "\"";
							}
							if (bPartName)
								sFilePatern = idfae.PartName;
							else
								sFilePatern = idfae.CaseName;

							sFilePatern = sFilePatern.Replace(@"/", "_");
							sFilePatern = sFilePatern.Replace(@"\", "_");                               //Replace \ and / in TCE name to _

							string[] FileList = FindModelFiles(sAsmPath, sFilePatern);
							if (FileList.Length != 0)
							{
								idfae.IsLibFounded = false;
								idfae.IsFounded = true;
								idfae.IsGenerated = false;
								idfae.Path = FileList[0];
								idfae.Configuration = "Default";
								myAL.Add(idfae);
								idfat.Nodes = (IDFAssemblageElement[])myAL.ToArray(typeof(IDFAssemblageElement));
								continue;
							}
						}
						if (m_idfElectrical == null)
						{
							idfae.IsGenerated = false;
							idfae.IsFounded = false;
							idfae.IsLibFounded = false;
							idfae.Path = "";
						}
						else
						{
							if (bGenerate)
							{
								// When the part has no electrical node, the new entry keeps a null
								// Path and all flags false.
								if (m_idfElectrical.FindNode(idfae.PartName, out elNode))
								{
									elNode.Generate = true;
									idfae.IsGenerated = true;
									idfae.IsFounded = false;
									idfae.IsLibFounded = false;
									if (bPartName)
										sFilePatern = idfae.PartName;
									else
										sFilePatern = idfae.CaseName;

									sFilePatern = sFilePatern.Replace(@"/", "_");
									sFilePatern = sFilePatern.Replace(@"\", "_");                               //Replace \ and / in TCE name to _

									idfae.Path = sAsmPath + Path.DirectorySeparatorChar + sFilePatern + ".grb";
								}
							}
							else
							{
								idfae.IsGenerated = false;
								idfae.IsFounded = false;
								idfae.IsLibFounded = false;
								idfae.Path = "";
							}
						}

						// Entries not resolved by library or file are added here whatever the
						// generation outcome, so every new part number gets an entry.
						myAL.Add(idfae);
						idfat.Nodes = (IDFAssemblageElement[])myAL.ToArray(typeof(IDFAssemblageElement));
					}
				}
			}

			if (searchdlg != null)
				searchdlg.Close();
			
			// Both returns give true, so the result does not tell whether any part was resolved.
			return true;
		}
		#endregion Public Methods and Operators

		/// <summary>
		/// The part's model files in the folder. A folder that is missing, or a name that is no
		/// search pattern, finds no file.
		/// </summary>
		private static string[] FindModelFiles(string sAsmPath, string sFilePatern)
		{
			// Catches every exception, so a failed file search never stops the table from being
			// built.
			try
			{
				return Directory.GetFiles(sAsmPath, sFilePatern + ".grb");
			}
			catch
			{
				return new string[0];
			}
		}
	}
}
