/*
 * Wraps one XmlDocument that holds settings. Load or LoadXml fills it and records the path that
 * Save later writes back to, and the node getters and setter query it by XPath relative to the
 * document element. A load has to come first: the node methods throw NoSettingsLoadedException
 * while the document has no root, and Save throws it while no path is recorded. Error texts come
 * from application resources through Application.Current.FindResource, so a running WPF
 * application with those keys is needed. Failures mostly surface as exceptions, while the bool
 * results report a missing or non-text node or absent writer settings.
 */
using System;
using System.IO;
using System.Xml;

namespace Viewer
{
    /// <summary>
    /// Provides methods to read and write settings from and to a xml-file.
    /// </summary>
    public class XmlSettingsReaderWriter
    {
        /// <summary>
        /// The single document every method reads or edits; it is created once, and each Load or
        /// LoadXml replaces its content in place.
        /// </summary>
        private XmlDocument m_docSettings;
        /// <summary>
        /// Destination for Save; it stays empty until a load succeeds, and Save throws while it is
        /// null or empty.
        /// </summary>
        private string m_filePath;

        /// <summary>
        /// True once a document with a root element is in memory; because LoadXml may record an
        /// empty path, this does not guarantee that Save can run.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return (m_docSettings.DocumentElement != null);
            }
        }

        public XmlSettingsReaderWriter()
        {
            m_docSettings = new XmlDocument();
            // With XmlResolver null, the document does not fetch external resources referenced by
            // XML it parses itself, as in LoadXml.
            m_docSettings.XmlResolver = null;
            m_filePath = String.Empty;
        }

        /// <summary>
        /// Loads the xml-file
        /// </summary>
        /// <param name="filePath">Path of xml-file</param>
        /// <returns>True for success; false otherwise</returns>
        public bool Load(String filePath)
        {
            // A null or empty path is rejected before any file access; the first
            // ArgumentNullException argument, the parameter name, is filled from a resource.
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(System.Windows.Application.Current.FindResource("stringErrorMsgFilePath").ToString(), 
                                                System.Windows.Application.Current.FindResource("stringErrorMsgFilePathNullEmpty").ToString());
            }

            Stream stream = null;
            XmlReader reader = null;

            try
            {
                // A missing file throws SettingsNotFoundException instead of returning false, so
                // this method returns true or throws.
                if (File.Exists(filePath))
                {
                    stream = File.Open(filePath, FileMode.Open, FileAccess.Read);

                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    reader = XmlReader.Create(stream);

                    m_docSettings.Load(reader);
                }
                else
                {
                    throw new SettingsNotFoundException(filePath + System.Windows.Application.Current.FindResource("stringErrorMsgNotFound").ToString());
                }

                // The path is recorded only after the document has loaded, so a failed load keeps
                // the earlier path for Save.
                m_filePath = filePath;
                return true;
            }
            finally
            {
                // Runs on success and on every exception, closing the stream and then the reader
                // created over it.
                if (stream != null)
                {
                    stream.Close();
                }

                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// load xml from the xml string
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="xmlSetting"></param>
        /// <returns></returns>
        public bool LoadXml(String filePath, String xmlSetting)
        {
            // Unlike Load, filePath is not checked; it only tells a later Save where to write, so
            // an empty path here leaves Save throwing NoSettingsLoadedException.
            if (String.IsNullOrEmpty(xmlSetting))
            {
                throw new ArgumentException("Xml Setting is null or empty.");
            }

            try
            {
                m_docSettings.LoadXml(xmlSetting);
                // Set after parsing, so invalid XML leaves the earlier path in place.
                m_filePath = filePath;
            }
            catch
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Saves xml-file
        /// </summary>
        /// <returns>True for success; false otherwise</returns>
        public bool Save()
        {
            if (String.IsNullOrEmpty(m_filePath))
            {
                throw new NoSettingsLoadedException(System.Windows.Application.Current.FindResource("stringErrorMsgNoSettingsLoaded").ToString());
            }

            // Defaults for the parameterless Save: after each line break the writer emits
            // IndentChars once per nesting level, so every level adds a newline and a tab.
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.IndentChars = "\n\t";

            return Save(ws);


        }

        /// <summary>
        /// Saves xml-file with the given xml-writer-settings
        /// </summary>
        /// <param name="settings">xml writer settings</param>
        /// <returns>True for success; false otherwise</returns>
        public bool Save(XmlWriterSettings settings)
        {
            // Null settings return false without touching the file, and the path check is then
            // skipped as well.
            if (settings != null)
            {
                if (String.IsNullOrEmpty(m_filePath))
                {
                    throw new NoSettingsLoadedException(System.Windows.Application.Current.FindResource("stringErrorMsgNoSettingsLoaded").ToString());
                }

                XmlWriter writer = null;

                try
                {
                    // XmlWriter.Create creates or overwrites the file at m_filePath; the finally
                    // block closes the writer, which releases the file even when saving throws.
                    writer = XmlWriter.Create(m_filePath, settings);

                    if (writer != null)
                    {
                        m_docSettings.Save(writer);

                        return true;
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets an XML node with the given XML path
        /// </summary>
        /// <param name="xmlPath">Xml path</param>
        /// <param name="xmlNode">XML node</param>
        /// <returns></returns>
        public bool GetSingleNode(String xmlPath, ref XmlNode xmlNode)
        {
            // The path is evaluated with the root element as context, so relative paths start
            // below the root; an invalid XPath expression throws from SelectSingleNode.
            if (m_docSettings.DocumentElement == null)
            {
                throw new NoSettingsLoadedException(System.Windows.Application.Current.FindResource("stringErrorMsgNoSettingsLoaded").ToString());
            }

            try
            {
                xmlNode = m_docSettings.DocumentElement.SelectSingleNode(xmlPath);
            }
            catch
            {
                throw;
            }
            
            
            // The ref argument is overwritten either way; when nothing matches it becomes null and
            // the result is false.
            if (xmlNode == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the value of an XML node with the given XML path
        /// </summary>
        /// <param name="xmlPath">XML path</param>
        /// <param name="nodeValue">value of node</param>
        /// <returns></returns>
        public bool GetSingleNodeValue(String xmlPath, ref String nodeValue)
        {
            if (m_docSettings.DocumentElement == null)
            {
                throw new NoSettingsLoadedException(System.Windows.Application.Current.FindResource("stringErrorMsgNoSettingsLoaded").ToString());
            }

            XmlNode xmlNode = m_docSettings.DocumentElement.SelectSingleNode(xmlPath);

            if (xmlNode != null)
            {
                // Only childless nodes or nodes whose first child is text are read, so an element
                // that starts with a child element gives false. For <a>1</a> the value is "1", for
                // <a/> it is an empty string, and for <a>x<b>y</b></a> InnerText joins all
                // descendant text into "xy".
                if (!xmlNode.HasChildNodes || (xmlNode.HasChildNodes && xmlNode.FirstChild.NodeType == XmlNodeType.Text))
                {
                    nodeValue = xmlNode.InnerText;
                    return true;
                }
            }

            // On false, nodeValue keeps whatever the caller passed in.
            return false;
        }

        /// <summary>
        /// Sets an XML node's value with the given XML path
        /// </summary>
        /// <param name="xmlPath">XML path</param>
        /// <param name="nodeValue">node value</param>
        /// <returns></returns>
        public bool SetSingleNodeValue(String xmlPath, String nodeValue)
        {
            if (m_docSettings.DocumentElement == null)
            {
                throw new NoSettingsLoadedException(System.Windows.Application.Current.FindResource("stringErrorMsgNoSettingsLoaded").ToString());
            }

            XmlNode xmlNode = m_docSettings.DocumentElement.SelectSingleNode(xmlPath);

            if (xmlNode != null)
            {
                // Same leaf-or-text test as GetSingleNodeValue. Setting InnerText replaces all
                // children with one text node, so for <a>x<b>y</b></a> the <b> element is dropped.
                // Nothing reaches the file until Save runs.
                if (!xmlNode.HasChildNodes || (xmlNode.HasChildNodes && xmlNode.FirstChild.NodeType == XmlNodeType.Text))
                {
                    xmlNode.InnerText = nodeValue;
                    return true;
                }
            }

            return false;
        }
    }
}
