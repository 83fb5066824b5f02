using System;
using System.IO;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Finds assemblies in the global assembly cache, which Assembly.Load does not search for a
    /// simple name.
    /// </summary>
    internal static class AssemblyResolver
    {
        /// <summary>
        /// Returns the path of the newest version of the named assembly in the GAC. The GAC's root
        /// lies three folders above a GAC assembly's file: ROOT\NAME\VERSION__TOKEN\NAME.dll.
        /// </summary>
        public static string GetGacAssemblyPath(string simpleName)
        {
            string gacRoot = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(typeof(Uri).Assembly.Location)));

            string newestPath = null;
            Version newestVersion = null;
            foreach (string folder in Directory.GetDirectories(Path.Combine(gacRoot, simpleName)))
            {
                // "4.0.0.0__b77a5c561934e089", or "v4.0_4.0.0.0__b77a5c561934e089" in GAC_MSIL.
                string versionText = Path.GetFileName(folder);
                versionText = versionText.Substring(0, versionText.IndexOf("__", StringComparison.Ordinal));
                versionText = versionText.Substring(versionText.LastIndexOf('_') + 1);

                string path = Path.Combine(folder, simpleName + ".dll");
                Version version;
                if (File.Exists(path) && Version.TryParse(versionText, out version) &&
                    (newestVersion == null || version > newestVersion))
                {
                    newestVersion = version;
                    newestPath = path;
                }
            }
            return newestPath;
        }
    }
}
