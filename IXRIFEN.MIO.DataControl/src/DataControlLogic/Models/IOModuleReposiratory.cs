/*
 * Scans the common application data IOModules folder and all its subfolders for .mdd files and
 * keeps each deserialized module description in a static list. The list is built on the first read
 * of IOModulerDeviceDescriptionCollection and rebuilt whenever LoadReposiratory is called. Icon
 * and image names become full paths relative to each description's folder. Files that deserialize
 * to null are skipped, and any exception ends the scan and reaches the caller with the previous
 * list left in place.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    public class IOModuleReposiratory
    {
        #region Fields

        /// <summary>
        /// Null until a load completes; a failed first load leaves it null, so the next read scans
        /// again.
        /// </summary>
        private static IList<ModuleInfo> ioModulerDeviceDescriptionCollection;

        #endregion Fields

        #region Properties

        public static IList<ModuleInfo> IOModulerDeviceDescriptionCollection
        {
            get
            {
                if (ioModulerDeviceDescriptionCollection == null)
                {
                    LoadReposiratory();
                }
                return ioModulerDeviceDescriptionCollection;
            }
        }

        public static void LoadReposiratory()
        {
            try
            {
                // The list is filled separately and replaces the cache only after a complete scan.
                var loadedCollection = new List<ModuleInfo>();
                var folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", "IOModules");
                List<string> fpaths = Directory.EnumerateFiles(folderPath, "*.mdd", SearchOption.AllDirectories).ToList();
                foreach (var fpath in fpaths)
                {
                    var module = fpath.DeSerialize<ModuleInfo>();
                    if (module != null)
                    {
                        var dirPath = Path.GetDirectoryName(fpath);
                        // Relative icon and image names resolve against the folder holding the
                        // .mdd file, so icon.png for a description in IOModules\X becomes
                        // IOModules\X\icon.png.
                        module.General.Icon = Path.Combine(dirPath, module.General.Icon);
                        module.General.Image = Path.Combine(dirPath, module.General.Image);
                        loadedCollection.Add(module);
                    }
                }
                // Replaced in one assignment, so readers see either the old list or the complete
                // new one.
                ioModulerDeviceDescriptionCollection = loadedCollection;
            }
            catch (InvalidOperationException)
            {
                // Every catch rethrows unchanged, preserving the original exception for callers.
                throw;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (FileNotFoundException)
            {
                throw;
            }
            catch (PathTooLongException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (NotSupportedException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
        }

        #endregion Properties
    }
}
