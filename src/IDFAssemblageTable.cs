namespace BRDExporter
{
	/// <summary>
	/// One row of the board's component table. At most one of IsLibFounded, IsFounded and
	/// IsGenerated is set, naming where Path came from: the database, a file in the folder, or
	/// generation.
	/// </summary>
	public class IDFAssemblageElement
	{
		/// <summary>
		/// Attributes
		/// </summary>
		#region Private Member Variables

		private string m_sPartName;
		private string m_sCaseName;
		private string m_sPathName;		
		private string m_sConfiguration;
		private bool m_bIsFounded;
		private bool m_bIsLibFounded;
		private bool m_bIsGenerated;
		private bool m_bIsWrite;

		#endregion Private Member Variables

		#region Constructors and Destructors

		public IDFAssemblageElement() 
		{
			m_sPartName = null;
			m_sPathName = null;
			m_bIsFounded = false; 
			m_bIsGenerated = false;
			m_bIsWrite = false;
		}

		#endregion Constructors and Destructors

		/// <summary>
		/// Operations
		/// </summary>
		#region Public Methods and Operators

		/// <summary>
		/// Gets or sets PartName
		/// </summary>
		public virtual string PartName
		{
			get
			{
				return m_sPartName;
			}
			set
			{
				m_sPartName = value;
			}
		}

		/// <summary>
		/// Gets or sets ComponentHeight
		/// </summary>
		public double ComponentHeight { get; set; }

		/// <summary>
		/// Gets or sets CaseName
		/// </summary>
		public virtual string CaseName
		{
			get
			{
				return m_sCaseName;
			}
			set
			{
				m_sCaseName = value;
			}
		}

		/// <summary>
		/// Gets or sets Path
		/// </summary>
		public virtual string Path
		{
			get
			{
				return m_sPathName;
			}
			set
			{
				m_sPathName = value;
			}
		}

		/// <summary>
		/// Gets or sets Configuration
		/// </summary>
		public virtual string Configuration
		{
			get
			{
				return m_sConfiguration;
			}
			set
			{
				m_sConfiguration = value;
			}
		}

		/// <summary>
		/// Gets or sets IsFounded
		/// </summary>
		public virtual bool IsFounded
		{
			get
			{
				return m_bIsFounded;
			}
			set
			{
				m_bIsFounded = value;
			}
		}

		/// <summary>
		/// Gets or sets IsLibFounded
		/// </summary>
		public virtual bool IsLibFounded
		{
			get
			{
				return m_bIsLibFounded;
			}
			set
			{
				m_bIsLibFounded = value;
			}
		}

		/// <summary>
		/// Gets or sets IsGenerated
		/// </summary>
		public virtual bool IsGenerated
		{
			get
			{
				return m_bIsGenerated;
			}
			set
			{
				m_bIsGenerated = value;
			}
		}

		/// <summary>
		/// Gets or sets IsWriteToLibrary
		/// </summary>
		public virtual bool IsWriteToLibrary
		{
			get
			{
				return m_bIsWrite;
			}
			set
			{
				m_bIsWrite = value;
			}
		}
		#endregion Public Methods and Operators
	}
	/// <summary>
	/// IDFAssemblageTable - Class of assemblage table.
	/// </summary>
	public class IDFAssemblageTable
	{
		#region Private Member Variables

		private IDFAssemblageElement[] m_pNodes;

		#endregion Private Member Variables

		#region Constructors and Destructors

		public IDFAssemblageTable() 
		{
			m_pNodes = null;
		}

		#endregion Constructors and Destructors

		/// <summary>
		/// Operations
		/// </summary>
		#region Public Methods and Operators

		/// <summary>
		/// Gets or sets the Nodes
		/// </summary>
		public virtual IDFAssemblageElement[] Nodes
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
		/// Determines whether the specified table contains the name of the part.
		/// </summary>
		/// <param name="sPartName">
		/// The part name
		/// </param>
		/// <returns>
		/// True if the specified table contains the name of the part; otherwise, false.
		/// </returns>
		public bool IsExist(string sPartName)
		{			
			if (m_pNodes == null)
			{
				return false;
			}
			for (int i = 0; i < m_pNodes.Length; i++)
			{
				if (m_pNodes[i].PartName == sPartName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the node.
		/// </summary>
		/// <param name="sPartName">
		/// The part name.
		/// </param>
		/// <param name="idfae">
		/// The IDF assembly element.
		/// </param>
		/// <param name="bPartName">
		/// True if the table is searching by name of the part; otherwise, false.
		/// </param>
		/// <returns>
		/// True if the node is founded; otherwise, false.
		/// </returns>
		public bool FindNode(string sPartName, out IDFAssemblageElement idfae, bool bPartName)
		{
			idfae = null;

			if (m_pNodes == null)
			{
				return false;
			}
			for (int i = 0; i < m_pNodes.Length; i++)
			{
				if (bPartName)
				{ 
					if (m_pNodes[i].PartName == sPartName)
					{
						idfae = m_pNodes[i];
						return true;
					}
				}
				else
				{
					if (m_pNodes[i].CaseName == sPartName)
					{
						idfae = m_pNodes[i];
						return true;
					}
				}
			}
			
			return false;
		}

		#endregion Public Methods and Operators
	}
}
