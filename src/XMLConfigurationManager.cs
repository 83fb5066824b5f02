using System.IO;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Merges generated configuration into a domain's configuration file.
    /// </summary>
    internal static class XMLConfigurationManager
    {
        /// <summary>
        /// Returns the configuration file with the assemblyBinding of configXml added under its
        /// runtime element, as UTF-8 bytes. Without a file, configXml itself is returned.
        /// </summary>
        public static byte[] GetMergedConfigBytesFromFile(string configurationFile, string configXml)
        {
            if (string.IsNullOrEmpty(configurationFile) || !File.Exists(configurationFile))
                return Encoding.UTF8.GetBytes(configXml);

            var config = new XmlDocument();
            config.Load(configurationFile);
            var generated = new XmlDocument();
            generated.LoadXml(configXml);

            XmlElement configuration = config.DocumentElement;
            XmlNode runtime = configuration.SelectSingleNode("runtime") ??
                              configuration.AppendChild(config.CreateElement("runtime"));
            foreach (XmlNode binding in generated.DocumentElement.SelectSingleNode("runtime").ChildNodes)
                runtime.AppendChild(config.ImportNode(binding, true));

            return Encoding.UTF8.GetBytes(config.OuterXml);
        }
    }
}
