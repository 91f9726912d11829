/*
 * Imports a board file together with its companion library file and passes both texts to the
 * import dialog. Run either asks the user for the file or takes a given path, and the Open methods
 * place readers for the main and library files in the two stream fields. PickStreamEncoding then
 * swaps each reader for one with a chosen encoding, and Run reads both texts whole, closes the
 * readers and hands the strings to an IDFTranslator shown in the reused ImportDialog. The dialog's
 * result becomes an ImportResult. The rest of the file is data classes for header, outline, hole,
 * placement and electrical sections, two of which offer lookups by linear search.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace BRDExporter
{
    /// <summary>
	/// Summary description for Import.
	/// </summary>
	public class IDFImport
    {
		/// <summary>
		/// Ok only when the import dialog returns OK, Cancel when it returns Cancel, and Error both
		/// for a failed file open and for any other dialog result.
		/// </summary>
		public enum ImportResult
		{
			Ok,
			Error,
			Cancel
		}

        /// <summary>
        /// Reader for the main file, opened by OpenFileStream or OpenFileStreamEx, replaced by
        /// PickStreamEncoding and closed by Run once its text is read.
        /// </summary>
        StreamReader m_fStream;
        /// <summary>
        /// Reader for the companion library file, with the same lifetime as m_fStream; Run cannot
        /// continue without it.
        /// </summary>
        StreamReader m_fLibrary;
        IDFTranslator m_idft;
        /// <summary>
        /// Created once in the constructor and reused by every Run call, which overwrites its
        /// Translator, Generator and FileNameEx each time.
        /// </summary>
        ImportDialog m_impDlg;

        public IDFImport()
        {
            m_fStream = null;
            m_impDlg = new ImportDialog();
        }

        /// <summary>
        /// Passing null makes the user pick the file through a dialog; any other value is opened
        /// directly. The steps must run in order: open both readers, fix their encodings, read,
        /// close, then show the dialog.
        /// </summary>
        public virtual IDFImport.ImportResult Run(string sFileName)
        {
            if(sFileName == null)
            {
                // The chosen path comes back through the out parameter so that it can later be
                // given to the dialog as FileNameEx.
                if (!OpenFileStream(out sFileName))
                {
                    // The null-conditional close is needed because a failure before the main
                    // reader opens leaves m_fStream null.
                    m_fStream?.Close();
                    return ImportResult.Error;
                }
            }
            else
            {
                if (!OpenFileStreamEx(sFileName))
                {
                    m_fStream?.Close();
                    return ImportResult.Error;
                }
            }

            // Each call consumes the reader once to test its bytes and assigns a fresh reader over
            // the same file, which is why the field is passed by ref.
            PickStreamEncoding(ref m_fStream);
            PickStreamEncoding(ref m_fLibrary);

            // These reads start at the beginning because the readers were just recreated by
            // PickStreamEncoding.
            string stream = m_fStream.ReadToEnd();
            string library = m_fLibrary.ReadToEnd();

            m_fStream.Close();
            m_fLibrary.Close();

            // Both readers are already closed, so the translator works only from the two in-memory
            // strings.
            m_idft = new IDFTranslator(stream, library);

            m_impDlg.Translator = m_idft;
            m_impDlg.Generator = new IDFAsmTableGenerator();
            m_impDlg.FileNameEx = sFileName;

            // Modal call; Run blocks until the user closes the import dialog.
            DialogResult dr = m_impDlg.ShowDialog();

            if (dr == DialogResult.Cancel)
                return ImportResult.Cancel;

            if(dr != DialogResult.OK)
                return ImportResult.Error;

            return ImportResult.Ok;
        }

        /// <summary>
        /// Returns true only when the main reader and the library reader are both open. The library
        /// is first looked for next to the main file and then, after a warning, picked by the user
        /// in a second dialog.
        /// </summary>
        protected bool OpenFileStream(out string sFileName)
        {
            // Releases a reader left over from an earlier Run before a new one is opened.
            if (m_fStream != null)
            {
                m_fStream.Close();
                m_fStream = null;
            }

            // The out parameter must be assigned on every path; it stays null unless the main file
            // opens.
            sFileName = null;

            OpenFileDialog of = new OpenFileDialog();
            of.Title = BRDImport.Strings.IDS_OpeningIDFFile;
            of.Filter = BRDImport.Strings.IDS_IDFFilter;
            of.FilterIndex = 1;
            of.RestoreDirectory = true;

            if (of.ShowDialog() == DialogResult.OK)
            {
                // The comparison is exact and case-sensitive, so only ".brd" enters this branch,
                // and its library is looked for with the ".pro" extension.
                if (Path.GetExtension(of.FileName).CompareTo(".brd") == 0)
                {
                    try
                    {
                        // sFileName is set only after the reader is built, so a failed open
                        // returns false with a null name.
                        m_fStream = new StreamReader(of.FileName);
                        sFileName = of.FileName;
                    }
                    catch
                    {
                        MessageBox.Show(null,
						                BRDImport.Strings.IDS_ERROR_WrongIDFFile, BRDImport.Strings.IDS_ERROR,
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    try
                    {
                        // ChangeExtension keeps the folder and base name, so "main.brd" becomes
                        // "main.pro".
                        m_fLibrary = new StreamReader(Path.ChangeExtension(of.FileName, "pro"));
                        return true;
                    }
                    catch
                    {
                        MessageBox.Show(null,
                                        BRDImport.Strings.IDS_ERROR_WrongIDFLib, "Ошибка",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // A second dialog lets the user locate the library manually, filtered by
                        // IDS_PCADFileLibFilter.
                        OpenFileDialog of2 = new OpenFileDialog();
                        of2.Title = BRDImport.Strings.IDS_OpeningIDFFile;
                        of2.Filter = BRDImport.Strings.IDS_PCADFileLibFilter;
                        of2.FilterIndex = 1;
                        of2.RestoreDirectory = true;

                        if (of2.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                m_fLibrary = new StreamReader(of2.FileName);
                                return true;
                            }
                            catch
                            {
                                MessageBox.Show(null,
						                BRDImport.Strings.IDS_ERROR_WrongIDFFile, BRDImport.Strings.IDS_ERROR,
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }

                        }
                        // Reached when the second dialog is cancelled; the main reader is still
                        // open here and Run closes it.
                        return false;
                    }
                }

                // Same flow for ".emn" files, whose library is looked for with the ".emp"
                // extension and, failing that, chosen with IDS_MentorFileLibFilter.
                if (Path.GetExtension(of.FileName).CompareTo(".emn") == 0)
                {
                    try
                    {
                        m_fStream = new StreamReader(of.FileName);
                        sFileName = of.FileName;
                    }
                    catch
                    {
                        MessageBox.Show(null,
                                        BRDImport.Strings.IDS_ERROR_WrongIDFFile, BRDImport.Strings.IDS_ERROR,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    try
                    {
                        m_fLibrary = new StreamReader(Path.ChangeExtension(of.FileName, "emp"));
                        return true;
                    }
                    catch
                    {
                        MessageBox.Show(null,
						                BRDImport.Strings.IDS_ERROR_WrongIDFLib, BRDImport.Strings.IDS_ERROR,
						                MessageBoxButtons.OK, MessageBoxIcon.Error);

                        OpenFileDialog of2 = new OpenFileDialog();
                        of2.Title = BRDImport.Strings.IDS_OpeningIDFFile;
                        of2.Filter = BRDImport.Strings.IDS_MentorFileLibFilter;
                        of2.FilterIndex = 1;
                        of2.RestoreDirectory = true;

                        if (of2.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                m_fLibrary = new StreamReader(of2.FileName);
                                return true;
                            }
                            catch
                            {
                                MessageBox.Show(null,
						                BRDImport.Strings.IDS_ERROR_WrongIDFHeader, BRDImport.Strings.IDS_ERROR,
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                        return false;
                    }
                }
            }

            // Reached when the first dialog is cancelled or the chosen file has neither extension;
            // no message is shown in those cases.
            return false;
        }

        /// <summary>
        /// Opens a known path without checking its extension. The library is looked for as a ".pro"
        /// sibling, then as an ".emp" sibling, and only then picked by the user.
        /// </summary>
        protected bool OpenFileStreamEx(string sFileName)
        {
            if (m_fStream != null)
            {
                m_fStream.Close();
                m_fStream = null;
            }

            try
            {
                m_fStream = new StreamReader(sFileName);
            }
            catch
            {
                // On failure m_fStream stays null, which is why Run closes it with the
                // null-conditional operator.
                MessageBox.Show(null,
						                BRDImport.Strings.IDS_ERROR_WrongIDFHeader, BRDImport.Strings.IDS_ERROR,
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                m_fLibrary = new StreamReader(Path.ChangeExtension(sFileName, "pro"));
                return true;
            }
            catch
            {
                // The ".emp" sibling is tried only after the ".pro" open has thrown; for
                // "main.emn" the attempts are "main.pro", then "main.emp".
                try
                {
                    m_fLibrary = new StreamReader(Path.ChangeExtension(sFileName, "emp"));
                    return true;
                }
                catch
                {
                    MessageBox.Show(null,
						                BRDImport.Strings.IDS_ERROR_WrongIDFLib, BRDImport.Strings.IDS_ERROR,
						                MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Last resort: the user picks the library, filtered by the generic
                    // IDS_IDFLibFilter.
                    OpenFileDialog of2 = new OpenFileDialog();
                    of2.Title = BRDImport.Strings.IDS_OpeningIDFFile;
                    of2.Filter = BRDImport.Strings.IDS_IDFLibFilter;
                    of2.FilterIndex = 1;
                    of2.RestoreDirectory = true;

                    if (of2.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            m_fLibrary = new StreamReader(of2.FileName);
                            return true;
                        }
                        catch
                        {
                            MessageBox.Show(null,
						                BRDImport.Strings.IDS_ERROR_WrongIDFFile, BRDImport.Strings.IDS_ERROR,
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
                // Reached when the user cancels the library dialog.
                return false;
            }
        }

        /// <summary>
        /// Chooses between UTF-8 and Encoding.Default by decoding the whole file once. It then
        /// replaces the caller's reader with a new one over the same path that starts at the
        /// beginning of the file.
        /// </summary>
        private void PickStreamEncoding(ref StreamReader stream)
        {
            // The reader's own encoding decodes the file here; this text is used only for the test
            // below and is then discarded.
            string p = stream.ReadToEnd();
            System.Text.Encoding winRus = System.Text.Encoding.UTF8;

            // Bytes that are not UTF-8 read as the replacement character: the file is in the
            // system code page.
            if (p.IndexOf('\uFFFD') != -1)
            {
                winRus = System.Text.Encoding.Default;
            }

            // The cast needs a reader built over a FileStream. Every reader in this class is
            // opened from a path, so it holds here; a reader over any other stream would throw
            // InvalidCastException.
            string file = ((FileStream)stream.BaseStream).Name;
            // Disposing first releases the file handle before the same file is opened again.
            stream.Dispose();

            // The fresh reader is positioned at the start, so Run's ReadToEnd gets the complete
            // text.
            stream = new StreamReader(file, winRus);

        }

    }
    #region Sections
    #region Header
    /// <summary>
    /// Holds header values as plain properties; every field starts at null, zero or the NULL enum
    /// member until it is assigned.
    /// </summary>
    public class IDFHeader
    {
        FileTypes m_ftFileType;
        double m_fIDFVersion;
        string m_sSourceSystem;
        string m_sDate;
        int m_nVersion;
        string m_sName;
        UnitsDefenition m_nUnits;

        public IDFHeader()
        {
            m_ftFileType = FileTypes.NULL;
            m_fIDFVersion = 0;
            m_sSourceSystem = null;
            m_sDate = null;
            m_nVersion = 0;
            m_sName = null;
            m_nUnits = UnitsDefenition.NULL;
        }

        public virtual FileTypes FileType
        {
            get
            {
                return m_ftFileType;
            }
            set
            {
                m_ftFileType = value;
            }
        }

        public virtual double IDFVersion
        {
            get
            {
                return m_fIDFVersion;
            }
            set
            {
                m_fIDFVersion = value;
            }
        }
        
        public virtual string SourceSystem
        {
            get
            {
                return m_sSourceSystem;
            }
            set
            {
                m_sSourceSystem = value;
            }
        }

        public virtual string Date
        {
            get
            {
                return m_sDate;
            }
            set
            {
                m_sDate = value;
            }
        }

        public virtual int Version
        {
            get
            {
                return m_nVersion;
            }
            set
            {
                m_nVersion = value;
            }
        }

        public virtual string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }

        public virtual UnitsDefenition Units
        {
            get
            {
                return m_nUnits;
            }
            set
            {
                m_nUnits = value;
            }
        }
    }
    #endregion
    #region Outline Shape
    /// <summary>
    /// Holds one outline point: a loop label, x and y coordinates and IncludeAngle. All four start
    /// at zero.
    /// </summary>
    public class IDFOutlineNode
    {
        int m_nLoopLabel;
        double m_fX, m_fY;
        double m_fIncludeAngle;

        public IDFOutlineNode()
        {
            m_nLoopLabel = 0;
            m_fX = 0;
            m_fY = 0;
            m_fIncludeAngle = 0;
        }

        public virtual int LoopLabel
        {
            get
            {
                return m_nLoopLabel;
            }
            set
            {
                m_nLoopLabel = value;
            }
        }

        public virtual double x
        {
            get
            {
                return m_fX;
            }
            set
            {
                m_fX = value;
            }
        }

        public virtual double y
        {
            get
            {
                return m_fY;
            }
            set
            {
                m_fY = value;
            }
        }

        public virtual double IncludeAngle
        {
            get
            {
                return m_fIncludeAngle;
            }
            set
            {
                m_fIncludeAngle = value;
            }
        }
    }
    #endregion
    #region Board Outline
    /// <summary>
    /// Adds Thickness to the shared Nodes and Owner; the thickness is not set in the constructor
    /// and so defaults to zero.
    /// </summary>
    public class IDFBoardOutline : IDFSections
    {
        double m_dThickness;

        public IDFBoardOutline()
        {
        }

        public virtual double Thickness
        {
            get
            {
                return m_dThickness;
            }
            set
            {
                m_dThickness = value;
            }
        }
    }
    #endregion
    #region Sections
    /// <summary>
    /// Base class for outline-type sections. Nodes and Owner are auto-properties, so Nodes stays
    /// null until an array is assigned.
    /// </summary>
    public class IDFSections
    {
        public IDFSections()
        {
        }

        public virtual IDFOutlineNode[] Nodes
        {
            get;
            set;
        }

        public virtual ElementOwner Owner
        {
            get;
            set;
        }
    }
    #endregion
    #region Route Outline
    /// <summary>
    /// Route outline section; RoutePlacement is the only value it adds to the shared points and
    /// owner.
    /// </summary>
    public class IDFRouteOutline : IDFSections
    {
        public IDFRouteOutline()
        {
        }

        public virtual Placement RoutePlacement
        {
            get;
            set;
        }
    }
    #endregion
    #region Keepout
    /// <summary>
    /// Keepout section adding Placement and Thickness, both at their default values until set.
    /// </summary>
    public class IDFPlaceKeepout : IDFSections
    {
        public IDFPlaceKeepout()
        {
        }

        public virtual Placement Placement
        {
            get;
            set;
        }

        public virtual double Thickness
        {
            get;
            set;
        }
    }
    #endregion
    #region Drilled Holes
    /// <summary>
    /// Holds one drilled hole. AssociatedPart and HoleType each pair an enum with a free string
    /// (ReferenceAssociatedPart, UserHoleType). The enums start at NULL and the strings start at
    /// null.
    /// </summary>
    public class IDFDrilledHoleNode
    {
        double m_fHoleDiameter;
        double m_fX, m_fY;
        PlatingStyle m_nPlatingStyle;
        AssociatedPart m_nAssociatedPart;
        string m_sAssociatedPart;
        HoleType m_nHoleType;
        string m_sHoleType;
        ElementOwner m_nOwner;

        public IDFDrilledHoleNode()
        {
            m_fHoleDiameter = 0;
            m_fX = 0;
            m_fY = 0;
            m_nPlatingStyle = BRDExporter.PlatingStyle.NULL;
            m_nAssociatedPart = BRDExporter.AssociatedPart.NULL;
            m_sAssociatedPart = null;
            m_nHoleType = BRDExporter.HoleType.NULL;
            m_sHoleType = null;
            m_nOwner = ElementOwner.NULL;
        }

        public virtual double Diameter
        {
            get
            {
                return m_fHoleDiameter;
            }
            set
            {
                m_fHoleDiameter = value;
            }
        }

        public virtual double x
        {
            get
            {
                return m_fX;
            }
            set
            {
                m_fX = value;
            }
        }

        public virtual double y
        {
            get
            {
                return m_fY;
            }
            set
            {
                m_fY = value;
            }
        }

        public virtual PlatingStyle PlatingStyle
        {
            get
            {
                return m_nPlatingStyle;
            }
            set
            {
                m_nPlatingStyle = value;
            }
        }

        public virtual AssociatedPart AssociatedPart
        {
            get
            {
                return m_nAssociatedPart;
            }
            set
            {
                m_nAssociatedPart = value;
            }
        }

        public virtual string ReferenceAssociatedPart
        {
            get
            {
                return m_sAssociatedPart;
            }
            set
            {
                m_sAssociatedPart = value;
            }
        }

        public virtual HoleType HoleType
        {
            get
            {
                return m_nHoleType;
            }
            set
            {
                m_nHoleType = value;
            }
        }

        public virtual string UserHoleType
        {
            get
            {
                return m_sHoleType;
            }
            set
            {
                m_sHoleType = value;
            }
        }

        public virtual ElementOwner Owner
        {
            get
            {
                return m_nOwner;
            }
            set
            {
                m_nOwner = value;
            }
        }
    }

    /// <summary>
    /// Wraps the hole array, which is null until Nodes is assigned.
    /// </summary>
    public class IDFDrilledHoles
    {
        IDFDrilledHoleNode[] m_pNodes;

        public IDFDrilledHoles()
        {
            m_pNodes = null;
        }

        public virtual IDFDrilledHoleNode[] Nodes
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
    }
    #endregion
    #region Placement
    /// <summary>
    /// Holds one placed part. Reference pairs an enum with the UserReference string. Strings start
    /// at null, numbers at zero and enums at NULL.
    /// </summary>
    public class IDFPlacementNode
    {
        string m_sPackageName;
        string m_sPartNumber;
        ReferenceDesignator m_nReference;
        string m_sReference;
        double m_fX, m_fY;
        double m_fMountingOffset;
        double m_fRotationAngle;
        BoardSide m_nBoardSide;
        PlacementStatus m_nPlacementStatus;

        public IDFPlacementNode()
        {
            m_sPackageName = null;
            m_sPartNumber = null;
            m_nReference = ReferenceDesignator.NULL;
            m_sReference = null;
            m_fX = 0;
            m_fY = 0;
            m_fMountingOffset = 0;
            m_fRotationAngle = 0;
            m_nBoardSide = BRDExporter.BoardSide.NULL;
            m_nPlacementStatus = BRDExporter.PlacementStatus.NULL;
        }

        public virtual string PackageName
        {
            get
            {
                return m_sPackageName;
            }
            set
            {
                m_sPackageName = value;
            }
        }

        public virtual string PartNumber
        {
            get
            {
                return m_sPartNumber;
            }
            set
            {
                m_sPartNumber = value;
            }
        }

        public virtual ReferenceDesignator Reference
        {
            get
            {
                return m_nReference;
            }
            set
            {
                m_nReference = value;
            }
        }

        public virtual string UserReference
        {
            get
            {
                return m_sReference;
            }
            set
            {
                m_sReference = value;
            }
        }

        public virtual double x
        {
            get
            {
                return m_fX;
            }
            set
            {
                m_fX = value;
            }
        }

        public virtual double y
        {
            get
            {
                return m_fY;
            }
            set
            {
                m_fY = value;
            }
        }

        public virtual double MountingOffset
        {
            get
            {
                return m_fMountingOffset;
            }
            set
            {
                m_fMountingOffset = value;
            }
        }

        public virtual double RotationAngle
        {
            get
            {
                return m_fRotationAngle;
            }
            set
            {
                m_fRotationAngle = value;
            }
        }

        public virtual BoardSide BoardSide
        {
            get
            {
                return m_nBoardSide;
            }
            set
            {
                m_nBoardSide = value;
            }
        }

        public virtual PlacementStatus PlacementStatus
        {
            get
            {
                return m_nPlacementStatus;
            }
            set
            {
                m_nPlacementStatus = value;
            }
        }
    }

    /// <summary>
    /// Wraps the placement array. FindNodeByUserReference reads its Length, so Nodes must be
    /// assigned before a lookup.
    /// </summary>
    public class IDFPlacement
    {
        IDFPlacementNode[] m_pNodes;

        public IDFPlacement()
        {
            m_pNodes = null;
        }

        public IDFPlacementNode[] Nodes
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
        /// Linear scan that returns the first node in array order whose UserReference equals sName,
        /// so with duplicates the earlier node wins. Nodes with a null UserReference are skipped,
        /// so a null sName never matches and the method returns false.
        /// </summary>
        public bool FindNodeByUserReference(string sName, out IDFPlacementNode idfpn)
        {
            for (int i = 0; i < m_pNodes.Length; i++)
            {
                if (m_pNodes[i].UserReference != null)
                    if (sName == m_pNodes[i].UserReference)
                    {
                        idfpn = m_pNodes[i];
                        return true;
                    }
            }

            // The out parameter must be assigned on the failure path, so it is set to null before
            // false is returned.
            idfpn = null;

            return false;
        }
    }
    #endregion
    #region Electrical
    /// <summary>
    /// Holds one electrical part: its outline points, geometry name, part number, units and height.
    /// </summary>
    public class IDFElectricalNode
    {
        IDFOutlineNode[] m_pNodes;
        string m_sGeometryName;
        string m_sPartNumber;
        UnitsDefenition m_nUnits;
        double m_fHeight;

        /// <summary>
        /// Not assigned in the constructor, so Generate reads false until it is set.
        /// </summary>
        bool m_bIsGenerate;

        public IDFElectricalNode()
        {
            m_pNodes = null;
            m_sGeometryName = null;
            m_sPartNumber = null;
            m_nUnits = UnitsDefenition.NULL;
            m_fHeight = 0;
        }

        public virtual string GeometryName
        {
            get
            {
                return m_sGeometryName;
            }
            set
            {
                m_sGeometryName = value;
            }
        }

        public virtual string PartNumber
        {
            get
            {
                return m_sPartNumber;
            }
            set
            {
                m_sPartNumber = value;
            }
        }

        public virtual UnitsDefenition Units
        {
            get
            {
                return m_nUnits;
            }
            set
            {
                m_nUnits = value;
            }
        }

        public virtual double Height
        {
            get
            {
                return m_fHeight;
            }
            set
            {
                m_fHeight = value;
            }
        }

        public virtual IDFOutlineNode[] Nodes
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

        public virtual bool Generate
        {
            get
            {
                return m_bIsGenerate;
            }
            set
            {
                m_bIsGenerate = value;
            }
        }
    }

    /// <summary>
    /// Wraps the electrical part array. FindNode reads its Length, so Nodes must be assigned first.
    /// </summary>
    public class IDFElectrical
    {
        IDFElectricalNode[] m_pNodes;

        public IDFElectrical()
        {
            m_pNodes = null;
        }

        public virtual IDFElectricalNode[] Nodes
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
        /// Linear scan that returns the first node whose PartNumber equals sPartNumber, so the
        /// earlier of any duplicates wins.
        /// </summary>
        public bool FindNode(string sPartNumber, out IDFElectricalNode idfen)
        {
        	for (int i = 0; i < m_pNodes.Length; i++)
			{
        	    // Unlike the placement lookup, null is not skipped: a null sPartNumber matches the
        	    // first node whose PartNumber is also null.
        	    if (m_pNodes[i].PartNumber == sPartNumber)
			    {
			    	idfen = m_pNodes[i];
        	        return true;
			    }
			}
			
			idfen = null;
			
        	return false;
        }
    
    }
    #endregion
#endregion
}
