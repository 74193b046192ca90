using System.IO;
using System.Xml;

namespace FlightMonitor
{
    /// <summary>
    /// A settings file: each setting is an element reached by its path below the root, e.g.
    /// "VideoConfigurations/Video/Device". Changes stay in memory until Commit writes the file.
    /// </summary>
    public class Xmlconfig
    {
        private readonly string file;
        private readonly XmlDocument document = new XmlDocument();

        /// <summary>
        /// Reads the file; when it does not exist, create starts an empty one and otherwise the
        /// constructor throws.
        /// </summary>
        public Xmlconfig(string file, bool create)
        {
            this.file = file;
            if (File.Exists(file) || !create)
                document.Load(file);
            else
                document.AppendChild(document.CreateElement("FlightMonitor"));
            Settings = new XmlSettings(document);
        }

        public XmlSettings Settings { get; private set; }

        public void Commit()
        {
            document.Save(file);
        }
    }

    public class XmlSettings
    {
        private readonly XmlDocument document;

        internal XmlSettings(XmlDocument document)
        {
            this.document = document;
        }

        public XmlSetting this[string path]
        {
            get { return new XmlSetting(document, path); }
        }
    }

    /// <summary>
    /// One setting: reading a missing one gives null; writing one creates its elements.
    /// </summary>
    public class XmlSetting
    {
        private readonly XmlDocument document;
        private readonly string path;

        internal XmlSetting(XmlDocument document, string path)
        {
            this.document = document;
            this.path = path;
        }

        public string Value
        {
            get
            {
                XmlNode node = document.DocumentElement.SelectSingleNode(path);
                return node == null ? null : node.InnerText;
            }
            set
            {
                XmlNode node = document.DocumentElement;
                foreach (string name in path.Split('/'))
                {
                    XmlNode child = node.SelectSingleNode(name);
                    if (child == null)
                        child = node.AppendChild(document.CreateElement(name));
                    node = child;
                }
                node.InnerText = value;
            }
        }
    }
}
