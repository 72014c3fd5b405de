using System;
using System.IO;
using Ionic.Zip;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Bus;
using TracerX;
using System.Collections.Generic;
using Melretro.CoreServices.Helpers;
using System.Linq;
using System.ServiceProcess;


namespace Melretro.CoreServices.Helpers
{
    static class DirectoryOperations
    {
        private static readonly Logger LogX = Logger.GetLogger("DirectoryOperations");

        ///   <summary>
        ///  Product File Extracter
        ///  Extract the Product Folder
        ///  Copy the Summary plugIns to AddIns
        ///  </summary>
        ///  <param name="fileName"></param>
        public static void ProductExtracter(string fileName)
        {
            // fileName is taken relative to the application folder. Path.Combine discards the base
            // if fileName is rooted.
            string[] paths ={ AppDomain.CurrentDomain.BaseDirectory, fileName };
            string combinePath = Path.Combine(paths);
            string basePath = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                using (var zip = ZipFile.Read(combinePath))
                {
                    foreach (var entry in zip)
                    {
                        // Entries that resolve outside the base folder, such as "..\x.dll" or an
                        // absolute path, are skipped and logged. The remaining entries are still
                        // extracted.
                        if (!IsInsideFolder(basePath, entry.FileName))
                        {
                            LogX.ErrorFormat("Skipping zip entry outside the product folder: {0}", entry.FileName);
                            continue;
                        }
                        // Entries are extracted into the application folder itself. Existing files
                        // are kept, so a reinstall does not replace them.
                        entry.Extract(basePath, ExtractExistingFileAction.DoNotOverwrite);
                    }
                }
            }
            catch (Exception x)
            {
                LogX.ErrorFormat("Error in Product Extracter: {0}", x);
                throw;
            }
            
            // For example, "Sales.zip" gives folder "Sales", whose AddIns and Jars are merged into
            // ProductPlugins. DirectoryCopy throws if either source folder is absent.
            string folderName = ProductFolderName(fileName);
            DirectoryCopy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderName, "AddIns"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins", "AddIns"), true);
            DirectoryCopy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderName, "Jars"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins", "Jars"), true);
          
        }

        /// <summary>
        /// True when the entry name resolves to a location inside the base folder
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            string root = Path.GetFullPath(baseFolder);
            // The trailing separator stops "C:\app" from matching a sibling such as "C:\app2\x".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            // The comparison ignores case, as Windows paths do.
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Delete product Directory if install failed
        /// </summary>
        /// <param name="fileName"></param>
        public static void DeleteZipDirectory(string fileName)
        {
            string folderName = ProductFolderName(fileName);
            
            // The zip is deleted before its extracted folder. File.Delete does not throw when the
            // file is already gone.
            string[] paths = { AppDomain.CurrentDomain.BaseDirectory,fileName };
            File.Delete(Path.Combine(paths));
            string[] basePaths = { AppDomain.CurrentDomain.BaseDirectory, folderName };
            DeleteDirectory(Path.Combine(basePaths), true);
        }

        /// <summary>
        /// Folder Name Should be the file name without extention
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static string ProductFolderName(string fileName)
        {
            // This splits on the text ".zip" rather than the extension. "Sales.zip" gives "Sales",
            // "Sales" stays "Sales", and "Sales.ZIP" is left whole because the match is
            // case-sensitive.
            string[] splitbyDot = { ".zip" };
            string[] splitOnDot = fileName.Split(splitbyDot, StringSplitOptions.RemoveEmptyEntries);
            
            if (splitOnDot.Length != 0)
                return splitOnDot[0];

            // This is reached only for a name that is empty or made up of ".zip" alone.
            throw new System.Net.WebException("The posted file was not recognised.", System.Net.WebExceptionStatus.RequestCanceled);
        }

        ///  <summary>
        ///  Copy files from source directory - Copy only Plugings file(Average Case)
        ///  <!--
        ///  http://msdn.microsoft.com/library/system.io.path.combine.aspx
        ///  -->
        ///  </summary>
        ///  <param name="sourceDirName"></param>
        ///  <param name="destDirName"></param>
        ///  <param name="copySubDirs"></param>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: " + sourceDirName);
            }
            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
                Directory.CreateDirectory(destDirName);
            // Get the file contents of the directory to copy.
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                // Create the path to the new copy of the file.
                string temppath = Path.Combine(destDirName, file.Name);
                // Copy the file.
                try
                {
                    // Existing destination files are kept. Only the IOException for a file that
                    // already exists is swallowed; other IO errors propagate.
                    file.CopyTo(temppath, false);
                }
                catch (IOException) when (File.Exists(temppath))
                {
                    LogX.InfoFormat("{0} File alreddy exists",temppath);
                }
            }

            // If copySubDirs is true, copy the subdirectories.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // copySubDirs is passed down, so the whole tree is copied.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Function for Recursively delete folders inside folders.
        /// <!--
        /// http://www.codeproject.com/Questions/392761/recursively-delete-folders-inside-folders
        /// -->
        /// </summary>
        /// <param name="path"></param>
        public static void DeleteDirectory(string path)
        {
            // Only files directly in the folder are removed. The folder itself goes only if it has
            // no subfolders.
            DeleteDirectory(path, false);
        }

        ///  <summary>
        ///  Function for Recursively delete folders inside folders
        ///  <!--
        ///  http://www.codeproject.com/Questions/392761/recursively-delete-folders-inside-folders
        ///  -->
        ///  </summary>
        ///  <param name="path"></param>
        ///  <param name="recursive"></param>
        public static void DeleteDirectory(string path, bool recursive)
        {
            // Backslashes become the platform separator; on Windows nothing changes.
            path = path.Replace('\\', Path.DirectorySeparatorChar); // callers name Windows paths
            //To Hak the ReadOnly Applied folder
            if (recursive)
            {
                // Subfolders are emptied and removed first, because the Directory.Delete below is
                // not recursive.
                var subfolders = Directory.GetDirectories(path);
                foreach (var s in subfolders)
                {
                    DeleteDirectory(s, recursive);
                }
            }
            var files = Directory.GetFiles(path);
            foreach (var f in files)
            {
                try
                {
                    System.IO.FileAttributes attributes = File.GetAttributes(f);
                    // Attributes are reset to Normal so read-only files can be deleted. A failure
                    // on one file is logged, and the rest continue.
                    File.SetAttributes(f, FileAttributes.Normal);
                    File.Delete(f);
                }
                catch (Exception)
                {
                    LogX.Error("Unable to Set the Read Attribute");
                }
            }
            try
            {
                // This fails if anything remains in the folder. The failure is logged, not thrown.
                Directory.Delete(path);
            }
            catch (Exception)
            {
                LogX.Error("Unable to Delete the Directory");
            }
        }
    }
}
