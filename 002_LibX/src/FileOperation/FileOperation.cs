using System.IO;

namespace LibX.FileOperation
{
    /// <summary>
    /// Clase con mas operaciones de gestion de archivos.
    /// </summary>
    public class FileOperation
    {
        /// <summary>
        /// Lista de nombres de archivo en un directorio, posibilidad de usar un patrón de búsqueda con comodines. 
        /// </summary>
        /// <param name="destDir">Directorio para buscar archivos.</param>
        /// <param name="patternSearch">Patron de busqueda de archivos con comodines.</param>
        /// <param name="allDirectories">Si se quiere buscar de manera recursiva.</param>
        /// <returns>Retorna array de tipo sting con la lista de archivos.</returns>
        public static string[] ListFilesNames(string destDir, string patternSearch = null, bool allDirectories = false)
        {
            
            // A null pattern is treated as "*.*", which also matches files with no extension.
            if (allDirectories)
            {
                if(patternSearch != null)
                {
                    // Directory.GetFiles throws if destDir does not exist or a subfolder cannot be
                    // read, so one inaccessible folder aborts the recursive listing.
                    return Directory.GetFiles(destDir, patternSearch, SearchOption.AllDirectories);
                }
                return Directory.GetFiles(destDir, "*.*", SearchOption.AllDirectories);
            }
            else
            {
                if (patternSearch != null)
                {
                    return Directory.GetFiles(destDir, patternSearch, SearchOption.TopDirectoryOnly);
                }
                return Directory.GetFiles(destDir, "*.*", SearchOption.TopDirectoryOnly);
            }
        }

        /// <summary>
        /// Lista de tamaños en bytes de los archivos en un directorio, posibilidad de usar un patrón de búsqueda con comodines. 
        /// </summary>
        /// <param name="destDir">Directorio para buscar archivos.</param>
        /// <param name="patternSearch">Patron de busqueda de archivos con comodines.</param>
        /// <param name="allDirectories">Si se quiere buscar de manera recursiva.</param>
        /// <returns>Retorna array de tipo long con la lista de tamaños.</returns>
        public static long[] ListFilesSizes(string destDir, string patternSearch = null, bool allDirectories = false)
        {
            string[] listFilesNames = new string[0];
            
            if (allDirectories)
            {
                if (patternSearch != null)
                {
                    listFilesNames = Directory.GetFiles(destDir, patternSearch, SearchOption.AllDirectories);
                }
                else
                {
                    listFilesNames = Directory.GetFiles(destDir, "*.*", SearchOption.AllDirectories);
                }
            }
            else
            {
                if (patternSearch != null)
                {
                    listFilesNames = Directory.GetFiles(destDir, patternSearch, SearchOption.TopDirectoryOnly);
                }
                else
                {
                    listFilesNames = Directory.GetFiles(destDir, "*.*", SearchOption.TopDirectoryOnly);
                }
            }

            int size = (listFilesNames.Length);

            // The sizes are in the same order as the names GetFiles returns, but the names are not
            // returned, so callers pairing them must list again with the same arguments.
            long[] listSizesFiles = new long[size];


            for (int i = 0; i <= (size - 1); i++) {
                // Each size is read separately after listing, so a file removed in between makes
                // FileInfo.Length throw FileNotFoundException.
                listSizesFiles[i] = new FileInfo(listFilesNames[i]).Length;               
            }

            return listSizesFiles;
        }

        /// <summary>
        /// Lista de nombres y tamaños en bytes de los archivos en un directorio, posibilidad de usar un patrón de búsqueda con comodines. 
        /// </summary>
        /// <param name="destDir">Directorio para buscar archivos.</param>
        /// <param name="patternSearch">Patron de busqueda de archivos con comodines.</param>
        /// <param name="allDirectories">Si se quiere buscar de manera recursiva.</param>
        /// <returns>Retorna array de objeto con una columna y en la columna hay una lista tupla con Nombre y Tamaño (Array[Columna, NombreTupla][NombreTuplaFrom])</returns>
        public static object[,] ListFilesNamesAndSizes(string destDir, string patternSearch = null, bool allDirectories = false)
        {
            string[] listFilesNames = new string[0];
            
            if (allDirectories)
            {
                if (patternSearch != null)
                {
                    listFilesNames = Directory.GetFiles(destDir, patternSearch, SearchOption.AllDirectories);
                }
                else
                {
                    listFilesNames = Directory.GetFiles(destDir, "*.*", SearchOption.AllDirectories);
                }
            }
            else
            {
                if (patternSearch != null)
                {
                    listFilesNames = Directory.GetFiles(destDir, patternSearch, SearchOption.TopDirectoryOnly);
                }
                else
                {
                    listFilesNames = Directory.GetFiles(destDir, "*.*", SearchOption.TopDirectoryOnly);
                }
            }

            int size = (listFilesNames.Length);

            // The second dimension has length 1, so each entry is at [i,0] and holds a boxed
            // (string, long) tuple with the full path and size.
            object[,] listFilesNamesAndSizesInATuple = new object[size, 1];

            for (int i = 0; i <= (size - 1); i++) {

                listFilesNamesAndSizesInATuple[i,0] = (listFilesNames[i], new FileInfo(listFilesNames[i]).Length);

            }

            return listFilesNamesAndSizesInATuple;
        }

        /// <summary>
        /// Lista de información avanzada de los arhcivos. 
        /// </summary>
        /// <param name="destDir">Directorio para buscar archivos.</param>
        /// <param name="patternSearch">Patron de busqueda de archivos con comodines.</param>
        /// <param name="allDirectories">Si se quiere buscar de manera recursiva.</param>
        /// <returns>Retorna array de tuplas con (Path completo, Size en bytes, nombre del archivo, extension del archivo, ubicación del archivo (Path sin el nombre de archivo)). </returns>
        public static object[,,,,] ListFilesInfo(string destDir, string patternSearch = null, bool allDirectories = false)
        {
            string[] listFilesNames = new string[0];

            if (allDirectories)
            {
                if (patternSearch != null)
                {
                    listFilesNames = Directory.GetFiles(destDir, patternSearch, SearchOption.AllDirectories);
                }
                else
                {
                    listFilesNames = Directory.GetFiles(destDir, "*.*", SearchOption.AllDirectories);
                }
            }
            else
            {
                if (patternSearch != null)
                {
                    listFilesNames = Directory.GetFiles(destDir, patternSearch, SearchOption.TopDirectoryOnly);
                }
                else
                {
                    listFilesNames = Directory.GetFiles(destDir, "*.*", SearchOption.TopDirectoryOnly);
                }
            }

            int size = (listFilesNames.Length);

            // Only index 0 is used on the last four dimensions; each entry at [i,0,0,0,0] is a
            // boxed tuple of full path, size, name, extension and folder.
            object[,,,,] inMemmoryData = new object[size, 1,1 ,1 ,1];

            for (int i = 0; i <= (size - 1); i++)
            {
                FileInfo fi = new FileInfo(listFilesNames[i]);
                
                // Extension includes the dot and is "" for a file with no extension.
                inMemmoryData[i, 0, 0, 0, 0] = (listFilesNames[i], fi.Length, fi.Name, fi.Extension, fi.DirectoryName);
            }

            return inMemmoryData;
        }

    }
}
