using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;

namespace LibX.FileOperation
{
    /// <summary>
    /// Copia todos los archivos y carpetas de un directiorio a otro.
    /// </summary>
    public class DirectoryCopy
    {
        private int _directoryCount;

        /// <summary>
        /// Cantidad de carpetas en el proceso de copiado.
        /// </summary>
        public int DirectoryCount => _directoryCount;

        private int _filesCount;

        /// <summary>
        /// Cantidad de archivos a copiar en el proceso de copiado.
        /// </summary>
        public int FilesCount => _filesCount;

        private int _filesCopy;

        private int _directoryCopy;

        /// <summary>
        /// Porcentaje de carpetas ya copiadas (Array[0]) y porcentaje de archivos ya copiados (Array[1]).
        /// </summary>
        public int[] DirectoryCopyProgress 
        {
            get
            {
                // The percentages are each computed with integer division and only divide when
                // their count is non-zero.
                if (_directoryCount == 0 && _filesCount == 0)
                {
                    return new int[2] {0,0};
                }

                if (_directoryCount != 0 && _filesCount == 0)
                {
                    return new int[2] { ((_directoryCopy *100) / _directoryCount), 0};
                }

                return new int[2] { _directoryCount == 0 ? 0 : ((_directoryCopy * 100) / _directoryCount), ((_filesCopy * 100) / _filesCount) };

            }
        }

        /// <summary>
        /// Copiar un directorio con excepciones.
        /// </summary>
        /// <param name="dir">Directorio a copiar con todo su contenido.</param>
        /// <param name="destDir">Destino de los archivos a copiar.</param>
        /// <param name="replace">Si se quiere reemplazar los archivos en caso de conflictos.</param>
        /// <param name="copyRootDirectory">Si se quiere copiar tambien la carpeta raiz.</param>
        /// <param name="exceptions">Excepciones de los archivos a copiar en extension.</param>
        public void CopyDirectory(string dir, string destDir, bool replace = false, bool copyRootDirectory = true, string[] exceptions = null)
        {
            _directoryCopy = 0;
            _filesCopy = 0;
            
            // The destination is created even when dir holds no subfolders or files.
            if(Directory.Exists(destDir) == false) Directory.CreateDirectory(destDir);

            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            
            // Solo busca directorios de manera recursiva
            List<string> dirs = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories).ToList();
            _directoryCount = dirs.Count;

            // Solo busca archivos de manera recursiva
            List<string> filesPatch = Directory.GetFiles(dir, "*.*",SearchOption.AllDirectories).ToList();
            _filesCount = filesPatch.Count;

            // Creacion de directorios
            ArrayList cutDirTree = new ArrayList();

            // Position of the root folder among the segments of a full path, so that a parent folder
            // with the same name as the root is never taken for it.
            int rootSegment = dirInfo.FullName.TrimEnd('\\', '/').Split(new Char[] { '\\', ':', '/' }).Length - 1;

            foreach (string dr in dirs)
            {
                string fullPatch = Path.GetFullPath(dr);
                // Splitting on ':' as well as '\\' drops the drive colon, so "C:\\a\\b" becomes
                // "C", "", "a", "b"; '/' splits the full paths of Mono ("/a/b" gives "", "a", "b").
                string[] patchCutted = fullPatch.Split(new Char[] { '\\', ':', '/' });

                foreach(string patch in patchCutted)
                {
                    cutDirTree.Add(patch);
                }

                // Segments before the root folder's position are removed; the root itself is kept
                // only when copyRootDirectory is true.
                bool findedRootDirInCut = true;
                int segment = 0;
                foreach (string patch in patchCutted)
                {
                    if (findedRootDirInCut != false)
                    {
                        if (segment == rootSegment && copyRootDirectory == true)
                        {
                            findedRootDirInCut = false;
                        }else if (segment == rootSegment && copyRootDirectory == false)
                        {
                            findedRootDirInCut = false;
                            // ArrayList.Remove removes the first equal element, so a repeated
                            // segment name is removed at its first position in the list.
                            cutDirTree.Remove(patch);

                        }
                        else
                        {
                            cutDirTree.Remove(patch); 
                        }
                    }
                    segment++;
                }

                // Each entry is turned into the running prefix, so "src","a","b" becomes "src\\",
                // "src\\a\\", "src\\a\\b\\", and every level is created in order.
                for (int i = 0; i < cutDirTree.Count; i++)
                {
                    string path = cutDirTree[i] + @"\";
                    

                    if (i == 0)
                    {
                        cutDirTree[i] = path;
                    }
                    else
                    {
                        cutDirTree[i] = (cutDirTree[i - 1] + path);
                    }

                    Directory.CreateDirectory(string.Format("{0}\\{1}", destDir, cutDirTree[i]));
                }

                cutDirTree.Clear();
                _directoryCopy++; //Se aumenta el contador de directoios copiados.
            }

            //Copiado de directorios y archivos.


            ArrayList cutDirTreeFile = new ArrayList();

            // El siguiente foreach es para copiar todos los archivos a sus respectivos directorios, incluyendo aquellos directorios en blanco
            foreach (string fp in filesPatch)
            {
                FileInfo forFile = new FileInfo(fp);

                string filesFromOriginalPath = forFile.Directory.ToString();
                string[] filePatchCutted = filesFromOriginalPath.Split(new Char[] { '\\', ':', '/' });

                foreach(string filePatch in filePatchCutted)
                {
                    cutDirTreeFile.Add(filePatch);
                }

                bool findedRootDirInCut = true;
                int segment = 0;
                foreach (string filePatch in filePatchCutted)
                {
                    if (findedRootDirInCut != false)
                    {
                        if (segment == rootSegment && copyRootDirectory == true)
                        {
                            findedRootDirInCut = false;
                        }
                        else if (segment == rootSegment && copyRootDirectory == false)
                        {
                            findedRootDirInCut = false;
                            cutDirTreeFile.Remove(filePatch);

                        }
                        else
                        {
                            cutDirTreeFile.Remove(filePatch);
                        }
                    }
                    segment++;
                }

                string finalRoute = "";
                // Avoids a doubled separator between destDir and the relative folder.
                if (destDir.EndsWith(@"\"))
                {
                    finalRoute = destDir;
                }
                else
                {
                    finalRoute = destDir + @"\";
                }
                

                for (int i = 0; i < cutDirTreeFile.Count; i++)
                {
                    string path = cutDirTreeFile[i] + @"\";

                    if (i == 0)
                    {
                        cutDirTreeFile[i] = path;
                    }
                    else
                    {
                        cutDirTreeFile[i] = (cutDirTreeFile[i - 1] + path);
                    }
                }

                // An empty cut means the file sits in the root folder itself, which is not copied,
                // and it is placed directly under destDir.
                if (cutDirTreeFile.Count != 0)
                {
                    finalRoute += cutDirTreeFile[cutDirTreeFile.Count - 1];
                }

                // Creates the target folder for each file, so file copying does not depend on the
                // directory pass having run.
                if(Directory.Exists(finalRoute) == false) Directory.CreateDirectory(finalRoute);
                
                
                
                // Excluded files still create their target folder, so skipped files can leave
                // empty folders behind.
                if (exceptions == null || !exceptions.Contains(forFile.Extension))
                {
                    if (File.Exists(finalRoute + forFile.Name) && replace != false)
                    {
                        File.Delete(finalRoute + forFile.Name);
                        forFile.CopyTo(finalRoute + forFile.Name);
                    }
                    else
                    {
                        // Without replace, an existing target makes CopyTo throw and stops the
                        // whole copy midway.
                        forFile.CopyTo(finalRoute + forFile.Name);
                    }
                }
                cutDirTreeFile.Clear();
                _filesCopy++; //Se aumenta el contador de archivos copiados.
            }

        }
        
    }
}
