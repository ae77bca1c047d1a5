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
                        // The location is a plain file path, not a URI, so a '#' or a '%' in a
                        // folder name stays part of the directory.
                        assemblyDirectory = System.IO.Path.GetDirectoryName(executingAssembly.Location);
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
