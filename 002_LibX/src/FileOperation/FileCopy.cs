using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace LibX.FileOperation
{
    /// <summary>
    /// Clase encargada de copiar archivos de un lugar a otro.
    /// </summary>
    public class FileCopy
    {
        /// <summary>
        /// Counts every input file, including ones skipped by extension, so progress reaches 100
        /// even when files are excluded.
        /// </summary>
        private int _filesCount;

        /// <summary>
        /// Cantidad de archivos a copiar en el proceso de copiado.
        /// </summary>
        public int FilesCount => _filesCount;

        private int _filesCopy;

        /// <summary>
        /// Porcentaje de archivos ya copiados.
        /// </summary>
        public int FileCopyProgress => _filesCount == 0 ? 0 : ((_filesCopy * 100) / _filesCount);

        /// <summary>
        /// Copia archivos en un directorio con excepciones.
        /// </summary>
        /// <param name="dir">Directorio de lectura de archivos.</param>
        /// <param name="destDir">Destino de los archivos a copiar.</param>
        /// <param name="replace">Si se quiere reemplazar los archivos en caso de conflictos.</param>
        /// <param name="exceptions">Excepciones de los archivos a copiar en extension.</param>
        public void FileDirectoryCopy(string dir, string destDir, bool replace = false, string[] exceptions = null)
        {
            // Counters are reset on each call, so one instance reports only its latest copy;
            // concurrent calls on one instance mix their counts.
            if(_filesCount != 0) _filesCount = 0;
            if(_filesCopy != 0) _filesCopy = 0;
            if(Directory.Exists(destDir) == false) Directory.CreateDirectory(destDir);

            // Only the top level of dir is copied; subfolders are ignored.
            string[] pathFilesCurrent = Directory.GetFiles(dir);
            _filesCount = pathFilesCurrent.Length;

            foreach (string pathFileCurrent in pathFilesCurrent)
            {
                FileInfo fileInfo = new FileInfo(pathFileCurrent);
                
                // Extensions are compared exactly as FileInfo gives them, with the leading dot and
                // case-sensitive: ".txt" does not exclude "a.TXT".
                if (exceptions == null || !exceptions.Contains(fileInfo.Extension))
                {
                    // Paths are joined with a backslash, so these methods assume Windows-style
                    // paths.
                    if (File.Exists(destDir + @"\" + fileInfo.Name) && replace != false)
                    {
                         File.Delete(destDir + @"\" + fileInfo.Name);
                         File.Copy(pathFileCurrent, destDir + @"\" + fileInfo.Name);
                    }
                    else
                    {
                        // Reached when the target exists and replace is false too, so File.Copy
                        // throws IOException and the remaining files are not copied.
                        File.Copy(pathFileCurrent, destDir + @"\" + fileInfo.Name);
                    }
                }
                _filesCopy++;
            }
        }

        /// <summary>
        /// Copia archivos de un aray de string con excepciones.
        /// </summary>
        /// <param name="files">Array de archivos a copiar.</param>
        /// <param name="destDir">Destino de los archivos a copiar.</param>
        /// <param name="replace">Si se quiere reemplazar los archivos en caso de conflictos.</param>
        /// <param name="exceptions">Excepciones de los archivos a copiar en extension.</param>
        public void FileListCopy(string[] files, string destDir, bool replace = false, string[] exceptions = null)
        {
            if(_filesCount != 0) _filesCount = 0;
            if(_filesCopy != 0) _filesCopy = 0;

            // Unlike FileDirectoryCopy, destDir is not created here and must already exist.
            _filesCount = files.Length;

            foreach (string pathFile in files)
            {
                FileInfo fileInfo = new FileInfo(pathFile);

                if (exceptions == null || !exceptions.Contains(fileInfo.Extension))
                {
                    if (File.Exists(destDir + @"\" + fileInfo.Name) && replace != false)
                    {
                        File.Delete(destDir + @"\" + fileInfo.Name);
                        File.Copy(pathFile, destDir + @"\" + fileInfo.Name);
                    }
                    else
                    {
                        File.Copy(pathFile, destDir + @"\" + fileInfo.Name);
                    }
                }
                _filesCopy++;
            }

        }

        /// <summary>
        /// Copia archivos de una lista de string con excepciones.
        /// </summary>
        /// <param name="files">Lista de archivos a copiar.</param>
        /// <param name="destDir">Destino de los archivos a copiar.</param>
        /// <param name="replace">Si se quiere reemplazar los archivos en caso de conflictos.</param>
        /// <param name="exceptions">Excepciones de los archivos a copiar en extension.</param>
        public void FileListCopy(List<string> files, string destDir, bool replace = false, string[] exceptions = null)
        {
            if(_filesCount != 0) _filesCount = 0;
            if(_filesCopy != 0) _filesCopy = 0;

            _filesCount = files.Count;

            foreach (string pathFile in files)
            {
                FileInfo fileInfo = new FileInfo(pathFile);

                if (exceptions == null || !exceptions.Contains(fileInfo.Extension))
                {
                    if (File.Exists(destDir + @"\" + fileInfo.Name) && replace != false)
                    {
                        File.Delete(destDir + @"\" + fileInfo.Name);
                        File.Copy(pathFile, destDir + @"\" + fileInfo.Name);
                    }
                    else
                    {
                        File.Copy(pathFile, destDir + @"\" + fileInfo.Name);
                    }
                }
                _filesCopy++;
            }

        }

        /// <summary>
        /// Copia archivos de un lista IEnumerable con excepciones.
        /// </summary>
        /// <param name="files">Lista que implementa IEnumerable con lis archivos.</param>
        /// <param name="destDir">Destino de los archivos a copiar.</param>
        /// <param name="replace">Si se quiere reemplazar los archivos en caso de conflictos.</param>
        /// <param name="exceptions">Excepciones de los archivos a copiar en extension.</param>

        public void FileListCopy(IEnumerable<string> files, string destDir, bool replace = false, string[] exceptions = null)
        {
            if(_filesCount != 0) _filesCount = 0;
            if(_filesCopy != 0) _filesCopy = 0;

            // The sequence is enumerated twice, once to count and once to copy; a lazy source that
            // changes between passes makes the count and the copies disagree.
            foreach (string pathFile in files)
            {
                _filesCount++;
            }

            foreach (string pathFile in files)
            {
                FileInfo fileInfo = new FileInfo(pathFile);

                if (exceptions == null || !exceptions.Contains(fileInfo.Extension))
                {
                    if (File.Exists(destDir + @"\" + fileInfo.Name) && replace != false)
                    {
                        File.Delete(destDir + @"\" + fileInfo.Name);
                        File.Copy(pathFile, destDir + @"\" + fileInfo.Name);
                    }
                    else
                    {
                        File.Copy(pathFile, destDir + @"\" + fileInfo.Name);
                    }
                }
                _filesCopy++;
            }

        }
    }
}
