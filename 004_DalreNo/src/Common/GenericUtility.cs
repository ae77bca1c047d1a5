using System;
using System.Reflection;

namespace DalreNo.Common
{
    internal class GenericUtility
    {
        /// <summary>
        /// Empty when the location is unavailable, as for single-file or in-memory assemblies, or
        /// on any error.
        /// </summary>
        public static String AssemblyDirectory
        {
            get
            {
                string assemblyDirectory = string.Empty;
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();

                    if (executingAssembly != null && !string.IsNullOrEmpty(executingAssembly.Location))
                    {
                        UriBuilder uri = new UriBuilder(executingAssembly.Location);

                        if (uri != null && !string.IsNullOrEmpty(uri.Path))
                        {
                            // The path is unescaped so characters such as spaces, which UriBuilder
                            // percent-encodes, come back as they are on disk.
                            assemblyDirectory = System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
                        }
                    }

                }
                catch (Exception)
                {

                }

                return assemblyDirectory;
            }
        }
    }
}
