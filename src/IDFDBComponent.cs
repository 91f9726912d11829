/*
 * Tracks edits to a library component record: LibItemChanged holds an original snapshot set
 * through its component setter and an editable copy, and keeps a flag saying whether any of the
 * four string fields differs from the original. Setting component normalizes nulls into both
 * copies, marks the tracker initialized and clears the flag; the Change methods work only from
 * then until Release. IDFDBComponent is a plain record of part name, case name, path and
 * configuration, whose FullPath expands a leading library tag into that library's folder by
 * searching the application's library configurations.
 */
using System;
using TFlex;

namespace BRDExporter
{
    public class LibItemChanged
    {
        private IDFDBComponent m_original;
        private IDFDBComponent m_changed;
        private bool m_bInit;
        private bool m_bChanged;
        public LibItemChanged()
        {
            // Both records are created once and then reused, because the component setter copies
            // field values into them instead of keeping the object it is given.
            m_original = new IDFDBComponent();
            m_changed = new IDFDBComponent();
            m_bInit = false;
            m_bChanged = false;
        }

        public IDFDBComponent component
        {
            set
            {
                m_original.PartName = value.PartName == null ? "" : value.PartName;
                m_original.CaseName = value.CaseName == null ? "" : value.CaseName;
                m_original.Path = value.Path == null ? "" : value.Path;
                // A null configuration becomes "Default" and the other nulls become empty strings,
                // so the Change methods compare against these normalized values.
                m_original.Configuration = value.Configuration == null ? "Default" : value.Configuration;

                m_changed.PartName = m_original.PartName;
                m_changed.CaseName = m_original.CaseName;
                m_changed.Path = m_original.Path;
                m_changed.Configuration = m_original.Configuration;
                m_bInit = true;
                m_bChanged = false;
            }
            get
            {
                return m_original;
            }
        }

        public IDFDBComponent changed
        {
            get
            {
                return m_changed;
            }
        }

        /// <summary>
        /// Returns false only when no component has been set since construction or Release;
        /// otherwise it stores the name and returns true. For example, with original "R1", passing
        /// "R2" sets the flag, and passing "R1" again clears it only if case name, path and
        /// configuration also equal their originals.
        /// </summary>
        public bool ChangePartName(string sName)
        {
            if (!m_bInit)
                return false;
            if (sName != m_original.PartName)
            {
                m_bChanged = true;
                m_changed.PartName = sName;
                return true;
            }
            else
            {
                if (m_original.CaseName == m_changed.CaseName && m_original.Path == m_changed.Path && m_original.Configuration == m_changed.Configuration)
                    m_bChanged = false;
                m_changed.PartName = sName;
            }
            return true;
        }

        /// <summary>
        /// Same scheme as ChangePartName, applied to the case name.
        /// </summary>
        public bool ChangeCaseName(string sName)
        {
            if (!m_bInit)
                return false;
            if (sName != m_original.CaseName)
            {
                m_bChanged = true;
                m_changed.CaseName = sName;
                return true;
            }
            else
            {
                if (m_original.PartName == m_changed.PartName && m_original.Path == m_changed.Path && m_original.Configuration == m_changed.Configuration)
                    m_bChanged = false;
                m_changed.CaseName = sName;
            }
            return true;
        }

        /// <summary>
        /// Same scheme as ChangePartName, applied to the path.
        /// </summary>
        public bool ChangePath(string sName)
        {
            if (!m_bInit)
                return false;
            if (sName != m_original.Path)
            {
                m_bChanged = true;
                m_changed.Path = sName;
                return true;
            }
            else
            {
                if (m_original.PartName == m_changed.PartName && m_original.CaseName == m_changed.CaseName && m_original.Configuration == m_changed.Configuration)
                    m_bChanged = false;
                m_changed.Path = sName;
            }
            return true;
        }

        /// <summary>
        /// Same scheme as ChangePartName, applied to the configuration.
        /// </summary>
        public bool ChangeConfiguration(string sName)
        {
            if (!m_bInit)
                return false;
            if (sName != m_original.Configuration)
            {
                m_bChanged = true;
                m_changed.Configuration = sName;
                return true;
            }
            else
            {
                if (m_original.PartName == m_changed.PartName && m_original.CaseName == m_changed.CaseName && m_original.Path == m_changed.Path)
                    m_bChanged = false;
                m_changed.Configuration = sName;
            }
            return true;
        }

        public bool IsChanged()
        {
            return m_bChanged;
        }

        /// <summary>
        /// Only the flags are reset: both records keep their last values, but every Change method
        /// returns false until component is set again.
        /// </summary>
        public void Release()
        {
            m_bInit = false;
            m_bChanged = false;
        }
    }

    public class IDFDBComponent
    {
        private String m_sPartName;
        private String m_sCaseName;
        private String m_sPath;
        private String m_sConfiguration;

        public IDFDBComponent()
        {
            m_sPartName = null;
            m_sPath = null;
            m_sConfiguration = null;
        }

        public String PartName
        {
            set
            {
                m_sPartName = value;
            }
            get
            {
                return m_sPartName;
            }
        }

        public String CaseName
        {
            set
            {
                m_sCaseName = value;
            }
            get
            {
                return m_sCaseName;
            }
        }

        public String Path
        {
            set
            {
                m_sPath = value;
            }
            get
            {
                return m_sPath;
            }
        }

        /// <summary>
        /// Worked out again on every read from the current Path, so it follows later changes to
        /// Path.
        /// </summary>
        public String FullPath
        {
            get
            {
                return GetFullPath(m_sPath);
            }
        }

        public String Configuration
        {
            set
            {
                m_sConfiguration = value;
            }
            get
            {
                return  m_sConfiguration;
            }
        }


        /// <summary>
        /// Text with no '&lt;' is returned unchanged. Otherwise the characters between the first
        /// '&lt;' and the first '&gt;' name a library, any text before '&lt;' is dropped, and
        /// everything after '&gt;' is appended to that library's full path; if library "Parts"
        /// resolves to X, "&lt;Parts&gt;\r.grb" gives X + "\r.grb". Returns null when the library
        /// is not found.
        /// </summary>
        String GetFullPath(String sData)
        {
            String sLibrary = "";
            String sPath = "";
            int iStart = sData.IndexOf('<');

            if (iStart == -1)
                return sData;

            int iEnd = sData.IndexOf('>');
            for (int i = iStart + 1; i < iEnd; i++)
                sLibrary += (new String(sData[i], 1));
            for (int i = iEnd + 1; i < sData.Length; i++)
                sPath += (sData[i]);
            sLibrary = GetLibraryPath(sLibrary);
            if (sLibrary == null)
                return null;
            return sLibrary + sPath;
        }

        /// <summary>
        /// Walks every configuration in order and every library within it, returning the full path
        /// of the first library whose name matches exactly, case included; returns null if none
        /// matches.
        /// </summary>
        public String GetLibraryPath(String sLibrary)
        {
            LibraryConfigurations pLibraryConfigurations = Application.LibraryConfigurations;

            for (int k = 0; k < pLibraryConfigurations.Count; k++)
            {
                LibraryConfiguration pLibraryConfiguration = pLibraryConfigurations.GetLibraryConfiguration(k);

                for (int j = 0; j < pLibraryConfiguration.Count; j++)
                {
                    if (pLibraryConfiguration.GetLibrary(j).Name == sLibrary)
                    {
                        return pLibraryConfiguration.GetLibrary(j).FullPath;
                    }
                }
            }
            return null;
        }
    }
}
