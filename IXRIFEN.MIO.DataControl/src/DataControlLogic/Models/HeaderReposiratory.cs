/*
 * Loads every header device description (.mdd) under the common application data Headers folder
 * into a static list. The list is built on the first read of HeaderDeviceDescriptionCollection and
 * is rebuilt whenever LoadReposiratory is called again. For headers that support address mapping,
 * each description is completed from a sibling .amd file. When master mapping is also supported,
 * it is completed from every .mmd file below its folder. Icon and image names become full paths
 * relative to the description's folder, and any exception ends the scan and reaches the caller
 * with the previous list left in place.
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
    public class HeaderReposiratory
    {
        #region Fields

        /// <summary>
        /// Null until the first load completes; the getter uses null to decide whether to scan the
        /// disk.
        /// </summary>
        private static IList<HeaderInfo> headerDeviceDescriptionCollection;
        #endregion Fields

        #region Properties

        public static IList<HeaderInfo> HeaderDeviceDescriptionCollection
        {
            get
            {
                // A failed load leaves the field null, so the next read tries the scan again.
                if (headerDeviceDescriptionCollection == null)
                {
                    LoadReposiratory();
                }
                return headerDeviceDescriptionCollection;
            }
        }

        public static void LoadReposiratory()
        {
            try
            {
                // The list is filled separately and replaces the cache only after a complete scan.
                var loadedCollection = new List<HeaderInfo>();
                var folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", "Headers");
                // Subfolders are searched as well, so descriptions may sit in per-device folders;
                // a missing Headers folder raises DirectoryNotFoundException here.
                List<string> fpaths = Directory.EnumerateFiles(folderPath, "*.mdd", SearchOption.AllDirectories).ToList();
                foreach (var fPath in fpaths)
                {
                    var header = fPath.DeSerialize<HeaderInfo>();
                    // Files that deserialize to null are skipped without error.
                    if (header != null)
                    {
                        var dirPath = Path.GetDirectoryName(fPath);
                        header.General.Icon = Path.Combine(dirPath, header.General.Icon);
                        header.General.Image = Path.Combine(dirPath, header.General.Image);
                        if (header.General.AddressMappingSupported)
                        {
                            // If exactly one parameter with Index 0x1100 and SubIndex 0xff exists,
                            // the .amd name is the last segment of the folder above the
                            // description's folder; otherwise it is the ordering code. For a
                            // description at Headers\A\B\x.mdd that gives A.amd, looked up in
                            // Headers\A\B. More than one such parameter makes SingleOrDefault
                            // throw InvalidOperationException.
                            var amdFileName = header.Parameters.SingleOrDefault(p => p.Index == 0x1100 && p.SubIndex == 0xff) != null ? Path.GetDirectoryName(dirPath).Split('\\').Last() : header.General.OrderingCode;
                            if (File.Exists(Path.Combine(dirPath, amdFileName + ".amd")))
                            {
                                // Only the mapping relationships and the required-parameters flag
                                // are taken from the .amd file; everything else comes from the
                                // .mdd.
                                header.General.AMDFilePresent = true;
                                var tmp = Path.Combine(dirPath, amdFileName + ".amd").DeSerialize<HeaderInfo>();
                                if (tmp != null)
                                {
                                    header.MappingRelationships = tmp.MappingRelationships;
                                    header.General.MappingParametersRequired = tmp.General.MappingParametersRequired;
                                }
                            }
                            if (header.General.MasterMappingSupported)
                            {
                                // Every .mmd file below the description's folder, subfolders
                                // included, is added to the header's MasterMapping.
                                List<string> masterFilePaths = Directory.EnumerateFiles(dirPath, "*.mmd", SearchOption.AllDirectories).ToList();
                                foreach (var mfpath in masterFilePaths)
                                {
                                    var masterMappingData = mfpath.DeSerialize<ExtendedAddressMapping>();
                                    foreach (var fieldBusMT in masterMappingData.FieldBusMemoryTypes)
                                    {
                                        foreach (var sMMT in fieldBusMT.SupportedMasterMemoryTypes)
                                        {
                                            // Links each supported master memory type to the
                                            // definition with the same Id; null is added when no
                                            // definition matches, and duplicate Ids make
                                            // SingleOrDefault throw.
                                            fieldBusMT.MasterMemoryTypes.Add(masterMappingData.MasterMappingMemoryTypes.SingleOrDefault(m => m.Id == sMMT.typeValue));
                                        }
                                    }
                                    header.MasterMapping.Add(masterMappingData);
                                }
                            }
                        }
                        loadedCollection.Add(header);
                    }
                }
                // The cache is replaced in one assignment, so readers see either the old list or
                // the complete new one.
                headerDeviceDescriptionCollection = loadedCollection;
            }
            catch (InvalidOperationException)
            {
                // Every catch rethrows unchanged, so callers receive the original exception and
                // stack trace.
                throw;
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (ArgumentNullException)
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
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (NotSupportedException)
            {
                throw;
            }
        }

        #endregion Properties
    }
}
