/*
 * Scans the BaseRacks folder under the common application data path, subfolders included, for .mdd
 * files, deserializes each into a BaseRackInfo and caches the list statically. The property loads
 * on first access; LoadReposiratory can be called again to rebuild the cache.
 */
using IXRIFEN.MIO.DataControl.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    public class BaseRackReposiratory
    {
        static IList<BaseRackInfo> baseRackDescriptionCollection;
        public static IList<BaseRackInfo> BaseRackDescriptionCollection
        {
            get
            {
                // Lazy initialisation
                if (baseRackDescriptionCollection == null)
                {
                    LoadReposiratory();
                }
                return baseRackDescriptionCollection;
            }
        }

        public static void LoadReposiratory()
        {
            try
            {
                // The list is filled separately and replaces the cache only after a complete scan.
                var loadedCollection = new List<BaseRackInfo>();

                foreach (var filePath in Directory.EnumerateFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", "BaseRacks"), "*.mdd", SearchOption.AllDirectories).ToList())
                {
                    var info = Model.SerializeExtensions.DeSerialize<BaseRackInfo>(filePath);

                    if (info != null)
                    {
                        // The value is discarded; the access throws if SlotConfig, RackSlots or
                        // its first entry is missing, so one such file aborts the whole load and
                        // the previous cache stays.
                        _ = info.SlotConfig.RackSlots[0].SupportedModules;

                        // Set full Path
                        var folder = Path.GetDirectoryName(filePath);
                        // Icon and Image are rebased onto the .mdd file's folder; Path.Combine
                        // keeps an already rooted path as it is.
                        info.General.Icon = Path.Combine(folder, info.General.Icon);
                        info.General.Image = Path.Combine(folder, info.General.Image);

                        loadedCollection.Add(info);
                    }
                }
                baseRackDescriptionCollection = loadedCollection;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
