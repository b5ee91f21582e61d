/*
 * Loads startup settings once from an XML file in the current directory and serves them through
 * static read-only properties. Every public getter calls Init first. Init opens the file, steps
 * onto the root element and walks its children through a chain of Consume methods that all share
 * one reader. Each Consume method reads forward until the end tag of its own element, then returns
 * so its caller resumes at the next sibling. Parsed values go into static fields that back the
 * properties, so a setting missing from the file keeps its default: null for strings, 0 for
 * numbers.
 */
namespace MELMENEX.rcp.RCPData
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Xml;
    using MELMENEX.pp.Utilities;

    /// <summary>
    /// Static holder for the startup settings, loaded on the first property read from the XML file
    /// in the working directory.
    /// </summary>
    public sealed class RCPInit
    {
        /// <summary>
        /// Shared by all getters; once a parse completes, the file is not opened again for the life
        /// of the process.
        /// </summary>
        private static bool initialized = false;

        /// <summary>
        /// Taken from the num attribute of a Version element directly under the root; a later
        /// Version element replaces an earlier one.
        /// </summary>
        private static string version;
        /// <summary>
        /// Comes from the file, not from the assembly; GetRCPVersion supplies the assembly's own
        /// version for comparison.
        /// </summary>
        private static string rcpVersion;
        /// <summary>
        /// Set by MaximumOfCharacters inside UnicodeSupport or inside a matching RCPVersion block,
        /// whichever comes last in the file.
        /// </summary>
        private static uint maximumOfCharacters;
        private static string systemResourceFile = null;
        private static string pathOfSymbolFiles;
        private static string pathOfPictureFiles;
        private static string pathOfPictureFilesOnSDCard;
        /// <summary>
        /// Bounds read from ValueRangeOfIndex; both stay 0 if the file gives none.
        /// </summary>
        private static ushort symbolValueRangeMin;
        private static ushort symbolValueRangeMax;

        /// <summary>
        /// The private constructor keeps callers from creating instances, since every member is
        /// static.
        /// </summary>
        private RCPInit()
        {
        }

        /// <summary>
        /// Get the version description for the RCP data base (PBD-Modul)
        /// </summary>
        public static string Version
        {
            // Every public getter follows this pattern. The first read of any property loads all
            // of them, and an exception from parsing the file reaches the caller here.
            get
            {
                Init();
                return version;
            }
        }

        /// <summary>
        /// May differ from this assembly's own version when no Updates entry matched, because the
        /// last num read is kept either way.
        /// </summary>
        public static string RCPVersion
        {
            get
            {
                Init();
                return rcpVersion;
            }
        }

        public static uint MaximumOfCharacters
        {
            get
            {
                Init();
                return maximumOfCharacters;
            }
        }

        public static string SystemResourceFile
        {
            get
            {
                Init();
                return systemResourceFile;
            }
        }

        public static string PathOfSymbolFiles
        {
            get
            {
                Init();
                return pathOfSymbolFiles;
            }
        }

        public static string PathOfPictureFiles
        {
            get
            {
                Init();
                return pathOfPictureFiles;
            }
        }

        public static string PathOfPictureFilesOnSDCard
        {
            get
            {
                Init();
                return pathOfPictureFilesOnSDCard;
            }
        }

        public static ushort SymbolValueRangeMin
        {
            get
            {
                Init();
                return symbolValueRangeMin;
            }
        }

        public static ushort SymbolValueRangeMax
        {
            get
            {
                Init();
                return symbolValueRangeMax;
            }
        }

        private static string InitFile
        {
            get
            {
                // The file is looked up next to the current directory reported by Utilities, not
                // next to the assembly.
                string path = string.Format("{0}/{1}", Utilities.CurrentDir, "RCPInit.xml");
                // The separator is always a forward slash and the file name is fixed.
                return path;
            }
        }


        private static string GetRCPVersion
        {
            get
            {
                string assemblyVersion = "";
                // When Location is null, the version lookup is skipped and the initial value is
                // returned.
                string location = Assembly.GetExecutingAssembly().Location;
                if(location != null)
                {
                    FileVersionInfo vi =  FileVersionInfo.GetVersionInfo(location);
                    int i = vi.FileMajorPart;
                    assemblyVersion = i.ToString() + "." + vi.FileMinorPart.ToString();
                }
                return assemblyVersion;
            }
        }

        private static void Init()
        {
            // The flag is set only after the closing Init element is reached; if reading stops
            // earlier, the next property read parses the whole file again.
            if(initialized)
            {
                return;
            }

            // A missing or malformed file throws out of Init. The finally block still closes the
            // reader and initialized stays false, so the next property read tries again.
            XmlTextReader reader = new XmlTextReader(InitFile);
            try
            {
                // External entities and DTD references are not resolved while reading the file.
                reader.XmlResolver = null;

                // MoveToContent stops on the root element, so the loop's first Read moves inside
                // it. The root's own start tag never reaches the switch; only its end tag does.
                reader.MoveToContent();

                while(reader.Read())
                {
                    switch(reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Every element met at this level is handed to ConsumeVersion, which reads
                            // on to the next Version end tag whatever the element's name.
                            if(reader.Name.Equals("Version"))
                            {
                                version = reader.GetAttribute("num");
                            }
                            // For a Version element with num "2", this stores "2" and
                            // ConsumeVersion reads its settings blocks up to the Version end tag,
                            // so the next Read here sees the following sibling.
                            ConsumeVersion(reader);
                            break;

                        case XmlNodeType.EndElement:
                            // Only an end tag named Init completes the load. If the root has
                            // another name, the loop runs to the end of the file and the file is
                            // parsed again on the next read.
                            if(reader.Name.Equals("Init"))
                            {
                                initialized = true;
                                reader.Close();
                                // Nulling the reader keeps the finally block from closing it a
                                // second time.
                                reader = null;
                                return;
                            }
                            break;
                    }
                }
            }
            finally
            {
                if(reader != null)
                {
                    reader.Close();
                }
            }
        }


        /// <summary>
        /// Reads the settings blocks inside one Version element. Elements with other names are not
        /// skipped as a whole; this loop still scans their children, so a known block nested inside
        /// them is applied too.
        /// </summary>
        private static void ConsumeVersion(XmlTextReader r)
        {
            while(r.Read())
            {
                switch(r.NodeType)
                {
                    case XmlNodeType.Element:
                        if(r.Name.Equals("UnicodeSupport"))
                        {
                            // Settings are kept in document order, so a later block that sets the
                            // same value overwrites an earlier one.
                            ConsumeUnicodeSupport(r);
                        }
                        else if(r.Name.Equals("UserDefinedSymbols"))
                        {
                            ConsumeUserDefinedSymbols(r);
                        }
                        else if(r.Name.Equals("PicturesSupport"))
                        {
                            ConsumePictureSupport(r);
                        }
                        else if(r.Name.Equals("Updates"))
                        {
                            ConsumeUpdates(r);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        // Returning on the end tag leaves the reader there, so Init's loop
                        // continues with the next child of the root.
                        if(r.Name.Equals("Version"))
                        {
                            return;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Scans the Updates block for RCPVersion entries until its end tag; any other element
        /// inside it is passed over.
        /// </summary>
        private static void ConsumeUpdates(XmlTextReader r)
        {
            while(r.Read())
            {
                switch(r.NodeType)
                {
                    case XmlNodeType.Element:
                        // GetRCPVersion is evaluated again for each RCPVersion element. A
                        // non-matching entry stays in this loop, which ignores its children and
                        // its end tag.
                        if(r.Name.Equals("RCPVersion"))
                        {
                            rcpVersion = r.GetAttribute("num");
                            // An Updates entry is applied only when its num matches this
                            // assembly's major.minor, and then its MaximumOfCharacters replaces
                            // the one from UnicodeSupport if it comes later in the file.
                            // rcpVersion keeps the last num read, whether it matched or not.
                            if(rcpVersion.Equals(GetRCPVersion))
                            {
                                ConsumeRCPVersion(r);
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if(r.Name.Equals("Updates"))
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the overrides inside one matching RCPVersion element. Only MaximumOfCharacters is
        /// taken, up to the RCPVersion end tag.
        /// </summary>
        private static void ConsumeRCPVersion(XmlTextReader r)
        {
            while(r.Read())
            {
                switch(r.NodeType)
                {
                    case XmlNodeType.Element:
                        if(r.Name.Equals("MaximumOfCharacters"))
                        {
                            // ReadElementString moves past the end tag, so the outer loop never
                            // sees this element's EndElement. A value that is not numeric throws
                            // here, and the settings are left partly loaded.
                            maximumOfCharacters = Convert.ToUInt32(r.ReadElementString());
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if(r.Name.Equals("RCPVersion"))
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Takes MaximumOfCharacters as a uint and SystemResourceFile as text; a value of 80 stores
        /// 80, while a negative or too-large number throws an OverflowException from
        /// Convert.ToUInt32.
        /// </summary>
        private static void ConsumeUnicodeSupport(XmlTextReader r)
        {
            while(r.Read())
            {
                switch(r.NodeType)
                {
                    case XmlNodeType.Element:
                        if(r.Name.Equals("MaximumOfCharacters"))
                        {
                            maximumOfCharacters = Convert.ToUInt32(r.ReadElementString());
                        }
                        else if(r.Name.Equals("SystemResourceFile"))
                        {
                            // The text is stored as read, without trimming or checking that the
                            // file exists.
                            systemResourceFile = r.ReadElementString();
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if(r.Name.Equals("UnicodeSupport"))
                        {
                            return;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Both picture paths are stored as read. A path absent from this block keeps any value set
        /// by an earlier block.
        /// </summary>
        private static void ConsumePictureSupport(XmlTextReader r)
        {
            while(r.Read())
            {
                switch(r.NodeType)
                {
                    case XmlNodeType.Element:
                        if(r.Name.Equals("PathOfPictureFiles"))
                        {
                            pathOfPictureFiles = r.ReadElementString();
                        }
                        else if(r.Name.Equals("PathOfPictureFilesOnSDCard"))
                        {
                            pathOfPictureFilesOnSDCard = r.ReadElementString();
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if(r.Name.Equals("PicturesSupport"))
                        {
                            return;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Reads the symbol path and hands ValueRangeOfIndex to its own method. That method returns
        /// on its own end tag, so this loop continues inside UserDefinedSymbols.
        /// </summary>
        private static void ConsumeUserDefinedSymbols(XmlTextReader r)
        {
            while(r.Read())
            {
                switch(r.NodeType)
                {
                    case XmlNodeType.Element:
                        if(r.Name.Equals("PathOfSymbolFiles"))
                        {
                            // Stored as read; the path is not checked or normalized.
                            pathOfSymbolFiles = r.ReadElementString();
                        }
                        else if(r.Name.Equals("ValueRangeOfIndex"))
                        {
                            ConsumeValueRangeOfIndex(r);
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if(r.Name.Equals("UserDefinedSymbols"))
                        {
                            return;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Reads Min and Max as ushort bounds until the ValueRangeOfIndex end tag. A Min of 1 and a
        /// Max of 255 are stored as 1 and 255.
        /// </summary>
        private static void ConsumeValueRangeOfIndex(XmlTextReader r)
        {
            while(r.Read())
            {
                switch(r.NodeType)
                {
                    case XmlNodeType.Element:
                        if(r.Name.Equals("Min"))
                        {
                            // Values outside 0..65535 or not numeric throw an exception. The order
                            // of Min and Max is not checked.
                            symbolValueRangeMin = Convert.ToUInt16(r.ReadElementString());
                        }
                        else if(r.Name.Equals("Max"))
                        {
                            symbolValueRangeMax = Convert.ToUInt16(r.ReadElementString());
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if(r.Name.Equals("ValueRangeOfIndex"))
                        {
                            // Returning here leaves the reader on this end tag, so
                            // ConsumeUserDefinedSymbols resumes with the next sibling.
                            return;
                        }
                        break;
                }
            }
        }
    }
}
