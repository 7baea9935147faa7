/*
 * Keeps the open project in a static list shared by every instance and applies header and IO
 * module edits to its first entry, logging each step through the injected message log. A project
 * enters the list either through AddProject or through GetProjects(filePath) reading a .mio file,
 * and both paths raise ProjectAdded; many other members index projects[0] and need one of these to
 * have run first. Structural edits are handed to the header and base rack models, after which
 * Modbus query addresses are realigned. ChangeModuleVersion rebuilds header or IO module models
 * from device descriptions and writes each one into both the model collections and the serialized
 * Project data at the same index.
 */
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Properties;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Model;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Constants = IXRIFEN.MIO.Infrastructure.Constants;

namespace IXRIFEN.MIO.DataControl.Repositories
{
    /// <summary>
    /// Acts on the shared project list and forwards layout, power and field power work to
    /// HeaderModel and BaseRackModel. The repository itself adds the logging and the Modbus address
    /// realignment after module changes.
    /// </summary>
    public class ProjectRepository : IProjectRepository
    {
        /// <summary>
        /// Static, so every ProjectRepository instance reads and changes the same list. It stays
        /// null until AddProject or LoadProjects creates it. Saving, exporting and editing only
        /// ever look at element 0.
        /// </summary>
        private static List<ProjectModel> projects;
        /// <summary>
        /// Receives an Info or Warning entry for nearly every change made here, so the user sees a
        /// running record of the edits.
        /// </summary>
        private ILogMessageRepository messageLogRepository;

        /// <summary>
        /// To be triggered when a Project is added to repository.
        /// </summary>
        public event EventHandler<ProjectEventArgs> ProjectAdded;

        public ProjectRepository(ILogMessageRepository messageLogRepository)
        {
            this.messageLogRepository = messageLogRepository;
        }

        /// <summary>
        /// Returns the shared list itself rather than a copy, so a caller's changes to it affect
        /// the repository. The result is null if no project has been added or loaded yet.
        /// </summary>
        public List<ProjectModel> GetProjects()
        {
            return projects;
        }

        /// <summary>
        /// Reads the file only when the list is null or empty. If a project is already held,
        /// filePath is ignored and the existing list comes back, so opening another file needs
        /// ClearProjects first.
        /// </summary>
        public List<ProjectModel> GetProjects(string filePath)
        {
            if (projects == null || projects.Count <= 0)
                LoadProjects(filePath);
            return projects;
        }

        /// <summary>
        /// Add the Project to the ProjectRepository.
        /// </summary>
        /// <param name="project">Project to be added.</param>
        public void AddProject(ProjectModel project)
        {
            try
            {
                // This check sits inside the try block. The catch rethrows with a bare throw, so
                // the caller still gets the ArgumentNullException with its original stack trace.
                if (project == null)
                    throw new ArgumentNullException("project");

                // Initialize if not initialised.
                if (projects == null)
                    projects = new List<ProjectModel>();
                
                //set project file path along with .mio file name.
                project.FilePath = Path.Combine(project.FilePath, project.ProjectName + ".mio");
            

                // Add the project to the repository.
                projects.Add(project);

                // Trigger the ProjectAdded to set SelectedProject from MainMenu ViewModel.
                ProjectAdded?.Invoke(this, new ProjectEventArgs(project));
                messageLogRepository.AddNewMessage(string.Format(Resources.NewProjectCreated, project.ProjectName, project.FilePath), MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a model from the serialized file and appends it to the list. Unlike AddProject,
        /// FilePath here is the full file path, and SaveProject tells the two apart by the ".mio"
        /// ending.
        /// </summary>
        private void LoadProjects(string filePath)
        {
            if (projects == null)
            {
                // Created even if the read below returns null, so after a failed read the list
                // exists but is empty. A later GetProjects(filePath) will then try to load again.
                projects = new List<ProjectModel>();

            }
            try
            {
                // If the reader throws, nothing is added, and the exception propagates out of
                // GetProjects.
                Project project = SerializeExtensions.ReadObject<Project>(filePath);
                if (project == null)
                    return;
                // IsInEditMode marks the project as one that came from disk. SaveProject uses this
                // flag to decide whether to stamp LastModifiedOn.
                ProjectModel projectModel = new ProjectModel(project) { IsInEditMode = true, FilePath = filePath };
                projects.Add(projectModel);
                ProjectAdded?.Invoke(this, new ProjectEventArgs(projectModel));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Save the Project which is added to repository.
        /// </summary>
        /// <param name="filePath"></param>
        public void SaveProject(string filePath = null)
        {
            try
            {
                if ((projects?.Count ?? 0) <= 0)
                    return;
                ProjectModel projectModel = projects[0];
                if (projectModel == null || projectModel.Project == null)
                    return;

                // Only projects loaded from disk (IsInEditMode true) get a new modification time.
                // A newly created project keeps whatever LastModifiedOn it already had.
                if (projectModel.IsInEditMode)
                    projectModel.Project.LastModifiedOn = DateTime.Now;
                // The stored header count is refreshed on every save. A null Headers list counts
                // as 0.
                projectModel.Project.NumberOfHeadersConfigured = projectModel.Project.Headers == null ? 0 : projectModel.Project.Headers.Count;

                // Update the project version to the latest version.
                if (projectModel.Project.ProjectVersion != "0.0.0.2")
                {
                    // Any other stored version string, older or newer, triggers this warning and
                    // is overwritten. ToolVersion is stamped at the same time, from the file
                    // version of the running assembly.
                    messageLogRepository.AddNewMessage(Resources.ProjectIsSavedWithNewerVersion, MessageTypes.Warning);
                    projectModel.Project.ProjectVersion = "0.0.0.2";
                    // Assembly.GetExecutingAssembly() is the assembly containing this repository,
                    // so the stamped ToolVersion is that DLL's file version.
                    projectModel.Project.ToolVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
                }

                // Decision to build the path is based on where the user would has select on saving the project.
                if (string.IsNullOrEmpty(filePath))
                {
                    // If the Save Without asking destination for already existing project.
                    if (!string.IsNullOrEmpty(projectModel.FilePath) && projectModel.FilePath.EndsWith(".mio"))
                        filePath = projectModel.FilePath;
                    else
                        // If the parent project is saved.
                        filePath = Path.Combine(projectModel.FilePath, string.Format("{0}{1}", projectModel.ProjectName, ".mio"));
                }

                // The path rule works like this: an explicit filePath is used as given; a stored
                // path ending in ".mio" (a loaded or already saved project) is reused; otherwise
                // the stored value is taken as a folder. For example, "Work\Plant.mio" is kept,
                // while "Work" becomes "Work\Plant.mio".
                projectModel.Project.Serialize(filePath);
                messageLogRepository.AddNewMessage(string.Format(Resources.ProjectSaved, projectModel.ProjectName), MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Exports the IOModules element of one header to a .expio file placed next to the project
        /// file. The header is chosen by matching both its OrderingCode and its UserName child
        /// elements.
        /// </summary>
        public void SaveIOModules(string OrderingCode,string UserName)
        {
            try
            {
                if ((projects?.Count ?? 0) <= 0)
                    return;
                ProjectModel projectModel = projects[0];
                if (projectModel == null || projectModel.Project == null)
                    return;

                // These in-memory updates mirror SaveProject, but nothing here serializes the
                // project, so they reach disk only on a later save.
                if (projectModel.IsInEditMode)
                    projectModel.Project.LastModifiedOn = DateTime.Now;
                projectModel.Project.NumberOfHeadersConfigured = projectModel.Project.Headers == null ? 0 : projectModel.Project.Headers.Count;

                //save to io modules
                string projectPath = projectModel.FilePath;
                // An empty extension means FilePath is still a folder, as AddProject leaves it
                // before the first save. In that case the export goes inside that folder.
                // Otherwise it goes into the file's own directory.
                string extension = Path.GetExtension(projectPath);
                string filePath=string.Empty;
                if (string.IsNullOrEmpty(extension))
                {
                    filePath = Path.Combine(projectPath, projectModel.ProjectName + ".expio");
                }
                else
                {
                    filePath = Path.GetDirectoryName(projectPath);
                    // For example, "Work\Plant.mio" gives "Work\Plant.expio". The export name
                    // always comes from ProjectName, not from the .mio file name.
                    filePath = Path.Combine(filePath, projectModel.ProjectName + ".expio");
                }

                string mioFilePath = projectModel.FilePath;
                string expioFilePath = filePath;

                // The header is read from the .mio file on disk, not from the in-memory model, so
                // only what was last saved gets exported. A header missing either child element
                // casts to null and matches only a null argument.
                XElement xElement = XDocument.Load(mioFilePath).Descendants("Header").
                    FirstOrDefault(h => (string)h.Element("OrderingCode") == OrderingCode &&
                    (string)h.Element("UserName") == UserName);
                if (xElement != null)
                {
                    XElement slotconfiguration = xElement.Element("IOModules");
                    if (slotconfiguration != null)
                    {
                        // The XElement copy constructor clones the IOModules subtree as the new
                        // root, leaving the loaded document untouched.
                        XDocument doc = new XDocument(new XElement(slotconfiguration));
                        doc.Save(expioFilePath);
                    }
                }
                // This success entry is logged even when no header matched or the header had no
                // IOModules, in which case no file is written.
                messageLogRepository.AddNewMessage(Resources.IOModuleConfigurationIsExported, MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ClearProjects()
        {
            // Empties the shared list but keeps the instance. Every repository instance sees the
            // list as empty, and the next GetProjects(filePath) reloads from disk.
            projects?.Clear();
        }

        /// <summary>
        /// An explicit interface implementation, reachable only through an IProjectRepository
        /// reference. It does nothing when no project is held.
        /// </summary>
        void IProjectRepository.AddHeader(HeaderModel headerModel)
        {
            if (projects?.Count > 0)
            {
                projects[0]?.AddHeader(headerModel);
                // ProjectName is read from the underlying Project with ?., so a model without
                // Project data logs an empty name instead of throwing.
                messageLogRepository.AddNewMessage(string.Format(Resources.NewHeaderAddedToProject, headerModel.UserName, projects[0].Project?.ProjectName), MessageTypes.Info);
            }
        }
        void IProjectRepository.AddHeader(BaseRackModel baseRackModel)
        {
            if (projects?.Count > 0)
            {
                projects[0]?.AddHeader(baseRackModel);
                messageLogRepository.AddNewMessage(string.Format(Resources.NewHeaderAddedToProject, baseRackModel.UserName, projects[0].Project?.ProjectName), MessageTypes.Info);
            }
        }
        public void AddIOModule(HeaderModel parent, IOModuleModel ioModuleModel, int pos = -1)
        {
            try
            {
                if ((projects?.Count ?? 0) <= 0)
                    return;
                // The header is located by OrderingCode, VersionInfo and UserName. SingleOrDefault
                // throws if more than one header matches. A candidate with a null UserName makes
                // .Value throw InvalidOperationException. No match means a silent return.
                var header = projects[0].HeaderCollection?.SingleOrDefault(h => h.OrderingCode == parent.OrderingCode && h.VersionInfo == parent.VersionInfo && (h.UserName?.Equals(parent.UserName)).Value);
                if (header == null)
                    return;
                // The module's Header is set to the caller's parent object, while the insertion
                // goes into the header found in the collection. These are the same object when the
                // caller passes one from HeaderCollection.
                ioModuleModel.Header = parent;
                // pos defaults to -1. The value is passed unchanged to the header's AddIOModule,
                // which decides where the module lands.
                header.AddIOModule(ioModuleModel, pos);
                // Adding a module can move the local addresses of process data. The Modbus query
                // addresses of serial modules in this header are therefore shifted to follow those
                // addresses.
                RecalculateModbusQueryAddressinParameters(header);
                messageLogRepository.AddNewMessage(string.Format(Resources.NewIOModuleAddedToHeader, ioModuleModel.UserName, header.UserName), MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike the HeaderModel overload, there is no lookup in HeaderCollection. The given base
        /// rack is used directly, and the list is checked only to be non-empty.
        /// </summary>
        public void AddIOModule(BaseRackModel parent, IOModuleModel ioModuleModel, int pos = -1)
        {
            try
            {
                if ((projects?.Count ?? 0) <= 0)
                    return;
                ioModuleModel.BaseRack = parent;
                // The base rack is stored as both BaseRack and Header, so code that reaches a
                // module's parent through Header also works for modules in a rack.
                ioModuleModel.Header = parent;
                parent.AddIOModule(ioModuleModel, pos);
                RecalculateModbusQueryAddressinParameters(parent);
                messageLogRepository.AddNewMessage(string.Format(Resources.NewIOModuleAddedToHeaderAssembly, parent.UserName, parent.PrimaryHeader?.UserName, ioModuleModel.SlotNo, ioModuleModel.OrderingCode, ioModuleModel.Position), MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// There is no guard: a null or empty list throws before removal. The exact-type test means
        /// only a BaseRackModel itself, not a subclass of it, takes the cast branch for the log
        /// text.
        /// </summary>
        public void DeleteHeader(HeaderModel headerModel)
        {
            projects[0].RemoveHeader(headerModel);

            if (headerModel.GetType().Equals(typeof(BaseRackModel)))
                messageLogRepository.AddNewMessage(string.Format(Resources.HeaderModuleDeleted, headerModel.UserName, ((BaseRackModel)headerModel).OrderingCode), MessageTypes.Info);
            else
                messageLogRepository.AddNewMessage(string.Format(Resources.HeaderModuleDeleted, headerModel.UserName, headerModel.OrderingCode), MessageTypes.Info);
        }
        public void DeleteIOModule(IOModuleModel ioModuleModel)
        {
            // This check runs outside the try, but the catch rethrows anyway, so both paths reach
            // the caller the same way.
            if (ioModuleModel == null)
                throw new ArgumentNullException("ioModuleModel");
            try
            {
                var parent = ioModuleModel?.Header;

                // The owning header is matched by UserName alone. Duplicate names make
                // SingleOrDefault throw, and no match makes the GetType call below throw
                // NullReferenceException.
                var header = projects[0].HeaderCollection.SingleOrDefault(h => h.UserName == parent.UserName);
                // The cast makes the call bind to DeleteModule as seen through a BaseRackModel
                // reference, rather than through HeaderModel.
                if (header.GetType().Equals(typeof(BaseRackModel)))
                    ((BaseRackModel)header).DeleteModule(ioModuleModel);
                else
                    header.DeleteModule(ioModuleModel);

                // Removing a module can change the local addresses of the modules that follow it,
                // so the Modbus query addresses are recomputed for the same header.
                RecalculateModbusQueryAddressinParameters(header);

                if (parent.GetType().Equals(typeof(BaseRackModel)))
                    messageLogRepository.AddNewMessage(string.Format(Resources.IOModuleDeleted, ioModuleModel.UserName, ioModuleModel.OrderingCode, parent.UserName, ((BaseRackModel)parent).OrderingCode), MessageTypes.Info);
                else
                    messageLogRepository.AddNewMessage(string.Format(Resources.IOModuleDeleted, ioModuleModel.UserName, ioModuleModel.OrderingCode, parent.UserName, parent.OrderingCode), MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void MoveHeaderUp(HeaderModel headerModel)
        {
            try
            {
                // IndexOf returns -1 for a header that is not in the collection. .Value throws if
                // projects[0] or its HeaderCollection is null.
                int index = (projects[0]?.HeaderCollection?.IndexOf(headerModel)).Value;
                // The first header cannot move further up. For example, index 3 moves to 2, while
                // index 0 returns without logging.
                if (index == 0)
                    return;
                projects[0]?.HeaderCollection?.Move(index, index - 1);

                if (headerModel.GetType().Equals(typeof(BaseRackModel)))
                    messageLogRepository.AddNewMessage(string.Format(Resources.PositionOfHeaderModuleIsChanged, headerModel.UserName, ((BaseRackModel)headerModel).OrderingCode), MessageTypes.Info);
                else
                    messageLogRepository.AddNewMessage(string.Format(Resources.PositionOfHeaderModuleIsChanged, headerModel.UserName, headerModel.OrderingCode), MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void MoveHeaderDown(HeaderModel headerModel)
        {
            try
            {
                // The index is found in the same way as in MoveHeaderUp.
                int index = (projects[0]?.HeaderCollection?.IndexOf(headerModel)).Value;
                // The last header cannot move down. With 4 headers, index 3 returns, and index 1
                // moves to 2. The comparison is between nullable ints.
                if (index == projects[0]?.HeaderCollection.Count - 1)
                    return;
                projects[0]?.HeaderCollection?.Move(index, index + 1);

                if (headerModel.GetType().Equals(typeof(BaseRackModel)))
                    messageLogRepository.AddNewMessage(string.Format(Resources.PositionOfHeaderModuleIsChanged, headerModel.UserName, ((BaseRackModel)headerModel).OrderingCode), MessageTypes.Info);
                else
                    messageLogRepository.AddNewMessage(string.Format(Resources.PositionOfHeaderModuleIsChanged, headerModel.UserName, headerModel.OrderingCode), MessageTypes.Info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void MoveIOModuleUp(HeaderModel headerModel, IOModuleModel ioModuleModel)
        {
            // The index is nullable, so .Value below throws when the header has no
            // IOModuleCollection.
            var index = headerModel.IOModuleCollection?.IndexOf(ioModuleModel);
            // Only the first-position check happens here. The actual reordering is delegated to
            // the header or base rack, and Modbus addresses are recalculated afterwards because
            // positions changed.
            if (index.Value == 0)
                return; 
            if (headerModel.GetType().Equals(typeof(BaseRackModel)))
                ((BaseRackModel)headerModel).MoveUpModule(ioModuleModel);
            else
                headerModel.MoveUpModule(ioModuleModel);

            RecalculateModbusQueryAddressinParameters(headerModel);

            messageLogRepository.AddNewMessage(string.Format(Resources.PositionOfIOModuleIsChanged, ioModuleModel.UserName, ioModuleModel.OrderingCode), MessageTypes.Info);
        }
        public void MoveIOModuleDown(HeaderModel headerModel, IOModuleModel ioModuleModel)
        {
            var index = headerModel.IOModuleCollection?.IndexOf(ioModuleModel);
            // With 5 modules, index 4 is the last one and returns. Any other index is passed to
            // the header's MoveDownModule.
            if (index.Value == headerModel.IOModuleCollection.Count - 1)
                return;
            if (headerModel.GetType().Equals(typeof(BaseRackModel)))
                ((BaseRackModel)headerModel).MoveDownModule(ioModuleModel);
            else
                headerModel.MoveDownModule(ioModuleModel);

            RecalculateModbusQueryAddressinParameters(headerModel);

            messageLogRepository.AddNewMessage(string.Format(Resources.PositionOfIOModuleIsChanged, ioModuleModel.UserName, ioModuleModel.OrderingCode), MessageTypes.Info);
        }


        /// <summary>
        /// Finds the header with ==, removes it and inserts the same object at the same index.
        /// Position stays unchanged, and the collection reports a remove followed by an insert for
        /// that slot.
        /// </summary>
        public void EditHeader(HeaderModel headerModel)
        {
            if (headerModel == null)
                throw new ArgumentNullException("headerModel");
            try
            {
                var selectedHeader = projects[0].HeaderCollection?.SingleOrDefault(h => h == headerModel);
                // If headerModel is not in the collection, selectedHeader is null and IndexOf
                // gives -1. RemoveAt(-1) then throws ArgumentOutOfRangeException.
                var headerIndex = (projects[0].HeaderCollection?.IndexOf(selectedHeader)).Value;
                projects[0].HeaderCollection?.RemoveAt(headerIndex);
                projects[0].HeaderCollection?.Insert(headerIndex, headerModel);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Empty strings are rejected as well as nulls, both with ArgumentNullException. The header
        /// is looked up by its current UserName and OrderingCode, and only UserName and
        /// StationNumber can change.
        /// </summary>
        public void EditHeader(string headerOrderingCode, string headerVersion, string headerUserName, string updatedHeaderUserName, int? updatedStationNumber)
        {
            if (string.IsNullOrEmpty(headerVersion))
                throw new ArgumentNullException("headerVersion");
            if (string.IsNullOrEmpty(headerUserName))
                throw new ArgumentNullException("headerUserName");
            if (string.IsNullOrEmpty(updatedHeaderUserName))
                throw new ArgumentNullException("updatedHeaderUserName");
            if (string.IsNullOrEmpty(headerOrderingCode))
                throw new ArgumentNullException("headerOrderingCode");
            try
            {
                // Find the header by current user name and ordering code.
                var header = projects[0].HeaderCollection?.SingleOrDefault(h =>
                h.UserName == headerUserName &&
                h.OrderingCode == headerOrderingCode);
                // Properties are assigned only when the value actually differs, so their setters
                // run only for real changes. No match leaves header null, and reading UserName
                // then throws.
                if (header.UserName != updatedHeaderUserName)
                    header.UserName = updatedHeaderUserName;
                // This is a nullable int comparison: null against null counts as equal, and null
                // against a number counts as different.
                if (header.StationNumber != updatedStationNumber)
                    header.StationNumber = updatedStationNumber;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Renames one IO module inside one header. If either the header or the module is not
        /// found, it returns silently without logging.
        /// </summary>
        public void EditIOModule(string orderingCode, string versionInfo, string userName, string updatedUserName, string headerOrderingCode, string headerVersion, string headerUserName)
        {
            if (string.IsNullOrEmpty(orderingCode))
                throw new ArgumentNullException("orderingCode");
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentNullException("userName");
            if (string.IsNullOrEmpty(updatedUserName))
                throw new ArgumentNullException("updatedUserName");
            if (string.IsNullOrEmpty(headerOrderingCode))
                throw new ArgumentNullException("headerOrderingCode");
            if (string.IsNullOrEmpty(headerUserName))
                throw new ArgumentNullException("headerUserName");
            try
            {
                // Find the header by current user name and ordering code.
                var header = projects[0].HeaderCollection.FirstOrDefault(h => !h.GetType().Equals(typeof(BaseRackModel)) ?
                h.UserName == headerUserName &&
                h.OrderingCode == headerOrderingCode :
                h.UserName == headerUserName &&
                ((BaseRackModel)h).OrderingCode == headerOrderingCode);
                if (header == null)
                    return;
                // The module is matched by its current UserName and OrderingCode. If two modules
                // share both values, only the first is renamed.
                var ioModule = header.IOModuleCollection.FirstOrDefault(m =>
                m.UserName == userName &&
                m.OrderingCode == orderingCode);
                if (ioModule == null)
                    return;
                ioModule.UserName = updatedUserName;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Power Extension Check .
        /// </summary>
        /// <param name="selectedHeader"></param>
        /// <param name="checkStatus"></param>
        public void SystemPowerConsumptionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            // The header fills checkStatus, maxPower and powerAfterAdding through the ref
            // arguments. The repository reads them only after the call returns and adds nothing
            // beyond the warning below.
            selectedHeader.SystemPowerConsumptionCheckBeforeAdding(selectedHeader, iOModuleToBeAdded, ref checkStatus, ref maxPower, ref powerAfterAdding, moduleCount);
            if (!checkStatus)
            {
                // A moduleCount above 1 selects the message about several modules. A count of 1 or
                // less selects the single-module message suggesting a power extension. Both
                // messages format maxPower and powerAfterAdding.
                if (moduleCount > 1)
                    messageLogRepository.AddNewMessage(string.Format(Resources.CannotAddNewmodulesSystemCurrentExceedsMaximumLimit, maxPower, powerAfterAdding), MessageTypes.Warning);
                else
                    messageLogRepository.AddNewMessage(string.Format(Resources.CannotAddNewModuleAddSystemPowerExtension, maxPower, powerAfterAdding), MessageTypes.Warning);
            }
        }
        /// <summary>
        /// Power Extension Check .
        /// </summary>
        /// <param name="selectedHeader"></param>
        /// <param name="checkStatus"></param>
        public void SystemPowerConsumptionCheckBeforeAdding(BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            // This overload is chosen when the argument is statically typed as BaseRackModel, so
            // the call binds to the base rack's version of the check.
            selectedHeader.SystemPowerConsumptionCheckBeforeAdding(selectedHeader, iOModuleToBeAdded, ref checkStatus, ref maxPower, ref powerAfterAdding, moduleCount);
            if (!checkStatus)
            {
                if (moduleCount > 1)
                    messageLogRepository.AddNewMessage(string.Format(Resources.CannotAddNewmodulesSystemCurrentExceedsMaximumLimit, maxPower, powerAfterAdding), MessageTypes.Warning);
                else
                    messageLogRepository.AddNewMessage(string.Format(Resources.CannotAddNewModuleAddSystemPowerExtension, maxPower, powerAfterAdding), MessageTypes.Warning);
            }
        }

        /// <summary>
        /// Power Extension Check.
        /// </summary>
        /// <param name="selectedModule"></param>
        /// <param name="checkStatus"></param>
        public void SystemPowerConsumptionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            // Routes through SystemPowerConsumptionCheckForModifications on the selected module's
            // Header rather than the before-adding check, passing the existing module together
            // with the one to add.
            selectedModule.Header.SystemPowerConsumptionCheckForModifications(selectedModule, iOModuleToBeAdded, ref checkStatus, ref maxPower, ref powerAfterAdding, moduleCount);
            if (!checkStatus)
            {
                if (moduleCount > 1)
                    messageLogRepository.AddNewMessage(string.Format(Resources.CannotAddNewmodulesSystemCurrentExceedsMaximumLimit, maxPower, powerAfterAdding), MessageTypes.Warning);
                else
                    messageLogRepository.AddNewMessage(string.Format(Resources.CannotAddNewModuleAddSystemPowerExtension, maxPower, powerAfterAdding), MessageTypes.Warning);
            }
        }

        /// <summary>
        /// Field Power Configuration Check .
        /// </summary>
        /// <param name="selectedHeader"></param>
        /// <param name="checkStatus"></param>
        public void FieldPowerDistributionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo)
        {
            // checkStatus and errorAtSlotNo are set by the header.
            selectedHeader.FieldPowerDistributionCheckBeforeAdding(selectedHeader, iOModuleToBeAdded, ref checkStatus, ref errorAtSlotNo);
            if (!checkStatus)
            {
                messageLogRepository.AddNewMessage(string.Format(Resources.FieldPowerMismatchEnterPowerIsolatorModule, errorAtSlotNo, selectedHeader.UserName), MessageTypes.Warning);
            }
        }/// <summary>
         /// Field Power Configuration Check .
         /// </summary>
         /// <param name="selectedHeader"></param>
         /// <param name="checkStatus"></param>
        public void FieldPowerDistributionCheckBeforeAdding(BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo)
        {
            // This overload is the base rack counterpart of the header check above. errorAtSlotNo
            // comes from the rack and appears in the warning together with the rack's UserName.
            selectedHeader.FieldPowerDistributionCheckBeforeAdding(selectedHeader, iOModuleToBeAdded, ref checkStatus, ref errorAtSlotNo);
            if (!checkStatus)
            {
                messageLogRepository.AddNewMessage(string.Format(Resources.FieldPowerMismatchEnterPowerIsolatorModule, errorAtSlotNo, selectedHeader.UserName), MessageTypes.Warning);
            }
        }

        /// <summary>
        /// Field Power Configuration Check.
        /// </summary>
        /// <param name="selectedModule"></param>
        /// <param name="checkStatus"></param>
        public void FieldPowerDistributionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo)
        {
            // The check runs on the header that owns selectedModule. The warning names that
            // header, not the module.
            selectedModule.Header.FieldPowerDistributionCheckBeforeAdding(selectedModule, iOModuleToBeAdded, ref checkStatus, ref errorAtSlotNo);
            if (!checkStatus)
            {
                messageLogRepository.AddNewMessage(string.Format(Resources.FieldPowerMismatchEnterPowerIsolatorModule, errorAtSlotNo, selectedModule.Header.UserName), MessageTypes.Warning);
            }
        }

        /// <summary>
        /// IO module limit check.
        /// </summary>
        /// <param name="selectedHeader"></param>
        /// <param name="checkStatus"></param>
        public void IOModuleLimitCheck(HeaderModel selectedHeader, IOModuleModel iOModule, ref bool checkStatus)
        {
            // Pure delegation: checkStatus is set by the header, and no message is logged here, so
            // the caller has to report a failed limit.
            selectedHeader.IOModuleLimitCheck(selectedHeader, iOModule, ref checkStatus);
        }

        /// <summary>
        /// Function replaces the selected module with different varaint of selected module.
        /// If Header Module is selected it replaces selected header module in selected header only.
        /// If IoModule is selected it replaces the selected IoModule with different variant module in selected header only.
        /// </summary>
        /// <param name="module"></param>
        /// <param name="updatedVersion"></param>
        public void ChangeModuleVersion(ModuleModel module, string updatedVersion, bool replaceAll = false, bool resetToDefault = true, bool isRedundantHeader = false)
        {
            // Both arguments are validated before anything is touched. An empty updatedVersion
            // counts as missing.
            if (module == null)
                throw new ArgumentNullException("module");
            if (string.IsNullOrEmpty(updatedVersion))
                throw new ArgumentNullException("updatedVersion");
            // The comparison is ordinal string Equals. A module whose VersionInfo is null throws
            // NullReferenceException here.
            if (module.VersionInfo.Equals(updatedVersion))
                // there is no need to change the module as it replacing the it with the same module.
                return;
            try
            {
                // The two `is` blocks are independent checks, so a module is handled only by the
                // block matching its runtime type, which can also be a subclass.
                if (module is HeaderModel)
                {
                    HeaderModel newHeaderModel = null;
                    // RequiresHeaderAssembly means the header lives inside a base rack's
                    // AssemblyModules rather than directly in the project's HeaderCollection.
                    if (module.RequiresHeaderAssembly)
                    {
                        var header = module as HeaderModel;

                        List<HeaderModel> headers = new List<HeaderModel>();
                        // The replacement set is chosen here. With replaceAll and
                        // isRedundantHeader, it takes exact HeaderModel entries of the same
                        // ordering code and version from every base rack. With isRedundantHeader
                        // alone, it takes them from this header's own rack. Otherwise only this
                        // header is replaced, including when replaceAll is set without
                        // isRedundantHeader.
                        if (replaceAll && isRedundantHeader)
                        {
                            // Retrieve all the headers outside the HeaderAssembly for the specified header.
                            var headerBaseracksOutsideHeaderAssembly = header.Project.HeaderCollection
                                .Where(h => h.GetType().Equals(typeof(BaseRackModel))).ToList();

                            // Retrieve all the headers of the currect header from all the base racks outside the HeaderAssembly
                            foreach (var baseRack in headerBaseracksOutsideHeaderAssembly)
                            {
                                var headersOfBaseRaks = ((BaseRackModel)baseRack).AssemblyModules.Where(a =>
                                a.GetType().Equals(typeof(HeaderModel)) &&
                                a.OrderingCode.Equals(header.OrderingCode) &&
                                a.VersionInfo.Equals(header.VersionInfo)).Cast<HeaderModel>();
                                headers.AddRange(headersOfBaseRaks);
                            }
                        }
                        else if (isRedundantHeader)
                        {
                            // If the Header Assembly for the below header contains same set of redundant headers, replace them as well.
                            var redundantBuddyHeaders = ((HeaderModel)module).BaseRack.AssemblyModules.Where(a =>
                            a.GetType().Equals(typeof(HeaderModel)) &&
                            a.OrderingCode.Equals(header.OrderingCode) &&
                            a.VersionInfo.Equals(header.VersionInfo)).Cast<HeaderModel>();
                            headers.AddRange(redundantBuddyHeaders);
                        }
                        else
                            headers.Add(header);
                       
                            // The field bus is resolved once, from the selected header's
                            // FieldBusId. Its Name further narrows the device description lookup
                            // to entries for that bus.
                            var fieldbus = SystemSettings.SystemSetting?.FieldBuses?.FirstOrDefault(f => f.Id == ((HeaderModel)module).FieldBusId);
                        foreach (var headerModel in headers)
                        {
                            string previousVersion = headerModel.VersionInfo;
                            var project = headerModel.Project;

                            // Keeping settings means the existing Header data is wrapped in a new
                            // model with only VersionInfo changed. A reset builds the model from
                            // the device description's defaults instead. A missing description
                            // throws NullReferenceException in either path.
                            if (!resetToDefault)
                            {
                                // If the Don't reset to Default values is clicked or based on the user setting. 
                                // No need to reset settings to default -- Only the device description should be considered from MIO_Headers.xml
                                var deviceDescription = HeaderReposiratory.HeaderDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(header.OrderingCode) && h.General.Version.Equals(updatedVersion) && h.General.FieldBus.Equals(fieldbus.Name));
                                headerModel.VersionInfo = deviceDescription.General.Version;
                                newHeaderModel = new HeaderModel(headerModel.Header);
                            }
                            else
                            {
                                // reset the header to Default values.
                                newHeaderModel = new HeaderModel(HeaderReposiratory.HeaderDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(header.OrderingCode) && h.General.Version.Equals(updatedVersion) && h.General.FieldBus.Equals(fieldbus.Name)));
                                newHeaderModel.FieldBusId = headerModel.FieldBusId;
                            }
                            
                            #region MIO_1Version
                            // The index of the owning base rack is also used for
                            // project.Project.Headers, so both lists must keep the same order.
                            int index = project.HeaderCollection.IndexOf(headerModel.BaseRack);
                            #endregion MIO_1Version
                            // Identity and placement are carried over from the old model, so the
                            // replacement keeps its name, station number, primary flag, rack and
                            // field bus.
                            newHeaderModel.Header.UserName = headerModel.UserName;
                            newHeaderModel.Header.StationNumber = headerModel.StationNumber;
                            newHeaderModel.IsDirty = true;
                            newHeaderModel.IsPrimaryHeader = headerModel.IsPrimaryHeader;
                            newHeaderModel.Project = project;
                            newHeaderModel.BaseRack = headerModel.BaseRack;
                            newHeaderModel.FieldBusId = headerModel.FieldBusId;
                            // The old entry is located in the rack by UserName, SystemModuleSlotNo
                            // and OrderingCode. Version is left out, so the lookup still works
                            // after VersionInfo was changed in the keep-settings path.
                            var previousHeader = (HeaderModel)(((BaseRackModel)project.HeaderCollection[index]).AssemblyModules.FirstOrDefault(h =>
                                h.UserName.Equals(headerModel.UserName) &&
                                h.SystemModuleSlotNo.Equals(headerModel.SystemModuleSlotNo) &&
                                h.OrderingCode.Equals(headerModel.OrderingCode)));

                            // Slot "H1" or "H" keeps slot 131. Any other slot becomes "H2" at 132.
                            if (headerModel.SystemModuleSlotNo.Equals("H1"))
                            {
                                // Since it is a Primary Header, slot number should stay at 131.
                                newHeaderModel.SlotNo = 131;
                                newHeaderModel.SystemModuleSlotNo = "H1";
                            }
                            else if (headerModel.SystemModuleSlotNo.Equals("H"))
                            {
                                // Since it is a Primary Header, slot number should stay at 131.
                                newHeaderModel.SlotNo = 131;
                                newHeaderModel.SystemModuleSlotNo = "H";
                            }
                            else
                            {
                                // Redundant header --> Slot numbers is always should be 132.
                                newHeaderModel.SlotNo = 132;
                                newHeaderModel.SystemModuleSlotNo = "H2";
                                // Redundant header will always take the Analog Channels of the Primary Header.
                                newHeaderModel.ProcessDataChannels = null;

                                //Retrieve the Buddy Primary Header model.
                                newHeaderModel.ProcessDataChannels = headerModel.BaseRack.AssemblyModules.FirstOrDefault(h => h.GetType().Equals(typeof(HeaderModel)) &&
                                h.IsPrimaryHeader).ProcessDataChannels;
                                newHeaderModel.FieldBusId = headerModel.FieldBusId;
                            }
                            // Retrieve the old header from its base rack.
                            int assemblyModulesIndex = ((BaseRackModel)project.HeaderCollection[index]).AssemblyModules.IndexOf(previousHeader);

                            // Replace the header in the observable collection.
                            ((BaseRackModel)project.HeaderCollection[index]).AssemblyModules[assemblyModulesIndex] = newHeaderModel;
                            // Update the header in the Header project as well.
                            ((BaseRack)project.Project.Headers[index]).AssemblyModules[assemblyModulesIndex] = newHeaderModel.Header;

                            // Calculate and update the analog data offsets.
                            ((HeaderModel)((BaseRackModel)project.HeaderCollection[index]).AssemblyModules[assemblyModulesIndex]).CalculateOffsets();

                            // Calculate and update the local addresses. 
                            ((HeaderModel)((BaseRackModel)project.HeaderCollection[index]).AssemblyModules[assemblyModulesIndex]).CalculateAllLocalAddresses();

                            // Calculate and update the sizes of Channel.
                            ((HeaderModel)((BaseRackModel)project.HeaderCollection[index]).AssemblyModules[assemblyModulesIndex]).CalculateSizesOfChannel();

                            // One log entry is written per replaced header, naming both the
                            // previous and the new version.
                            messageLogRepository.AddNewMessage(string.Format(Resources.HeaderIsReplacedFromVersion, newHeaderModel.Header.OrderingCode, newHeaderModel.Header.UserName, previousVersion, updatedVersion), MessageTypes.Info);
                        }
                    }
                    else
                    {
                        var header = module as HeaderModel;
                        List<HeaderModel> headers;
                        // Outside a header assembly, replaceAll collects every top-level header of
                        // exact HeaderModel type that shares the ordering code and the old
                        // version.
                        if (replaceAll)
                            // Retrieve all the headers outside the HeaderAssembly for the specified header.
                            headers = header.Project.HeaderCollection
                                .Where(h => h.GetType().Equals(typeof(HeaderModel)) &&
                                h.OrderingCode.Equals(header.OrderingCode) &&
                                h.VersionInfo.Equals(header.VersionInfo)).ToList();
                        else
                        {
                            headers = new List<HeaderModel>();
                            headers.Add(header);
                        }

                        foreach (var headerModel in headers)
                        {
                            string previousVersion = headerModel.VersionInfo;
                            var ioModuleList = headerModel.IOModuleCollection;
                            var project = headerModel.Project;

                            // This device description lookup, unlike the assembly branch, does not
                            // filter by field bus.
                            if (!resetToDefault)
                            {
                                // If the Don't reset to Default values is clicked or based on the user setting. 
                                // No need to reset settings to default -- Only the device description should be considered from MIO_Headers.xml
                                var deviceDescription = HeaderReposiratory.HeaderDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(header.OrderingCode) && h.General.Version.Equals(updatedVersion));
                                headerModel.VersionInfo = deviceDescription.General.Version;
                                newHeaderModel = new HeaderModel(headerModel.Header);

                                // Check on if the reserved modules are supported for the new ordering code of the header, if not update them.
                                foreach (var ioModule in newHeaderModel.IOModuleCollection)
                                    if (!newHeaderModel.ReservedModuleSupported && ioModule.IOModule.IsReserved)
                                        UnreservedIOModule(ioModule, newHeaderModel);

                            }
                            else
                            {
                                newHeaderModel = new HeaderModel(HeaderReposiratory.HeaderDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(header.OrderingCode) && h.General.Version.Equals(updatedVersion)));
                                // The reset path starts from a header with default settings. The
                                // old IOModuleModel objects are re-added in their original order
                                // to both the model collection and the serialized IOModules list.
                                foreach (var ioModule in ioModuleList)
                                {
                                    newHeaderModel.IOModuleCollection.Add(ioModule);
                                    if (!newHeaderModel.ReservedModuleSupported && ioModule.IOModule.IsReserved)
                                        UnreservedIOModule(ioModule, newHeaderModel);
                                    newHeaderModel.Header.IOModules.Add(ioModule.IOModule);
                                }
                            }
                            // The same index is used for Project.Headers and HeaderCollection,
                            // which relies on the two lists having the same order.
                            int index = project.HeaderCollection.IndexOf(headerModel);
                            newHeaderModel.Header.UserName = headerModel.UserName;
                            newHeaderModel.Header.StationNumber = headerModel.StationNumber;
                            // The new header starts with no communication mode and no COM port.
                            newHeaderModel.CommunicationMode = CommComponent.CommunicationType.None;
                            newHeaderModel.COMPort = null;
                            newHeaderModel.IsDirty = true;
                            // Modules listed in the old model are re-pointed to the new header, so
                            // none keeps a reference to the replaced model.
                            foreach (var item in headerModel.IOModuleCollection)
                            {
                                item.Header = newHeaderModel;
                            }
                            newHeaderModel.Project = project;

                            // The serialized data is replaced before the model collection, and the
                            // recalculations then run on the model now stored at that index.
                            project.Project.Headers[index] = newHeaderModel.Header;
                            project.HeaderCollection[index] = newHeaderModel;
                            project.HeaderCollection[index].CalculateOffsets();
                            project.HeaderCollection[index].CalculateAllLocalAddresses();
                            project.HeaderCollection[index].CalculateSizesOfChannel();
                            messageLogRepository.AddNewMessage(string.Format(Resources.HeaderIsReplacedFromVersion, newHeaderModel.Header.OrderingCode, newHeaderModel.Header.UserName, previousVersion, updatedVersion), MessageTypes.Info);
                        }
                    }
                }
                // Declared outside the branches and reassigned for each replaced module.
                IOModuleModel ioModuleModel = null;
                if (module is IOModuleModel)
                {
                    // Assembly IO modules sit in a base rack's AssemblyModules. Both replaceAll
                    // and the single-module case locate them through the module's BaseRack.
                    if (module.RequiresHeaderAssembly)
                    {
                        var ioModule = module as IOModuleModel;
                        List<IOModuleModel> ioModules = new List<IOModuleModel>();

                        // replaceAll gathers exact IOModuleModel entries with the same ordering
                        // code and old version from every base rack in the project. There is no
                        // isRedundantHeader variant here.
                        if (replaceAll)
                        {
                            // Retrieve all the ioModules from outside the HeaderAssembly for the specified ioModule.
                            var headerBaseracksOutsideHeaderAssembly = ioModule.BaseRack.Project.HeaderCollection
                                .Where(h => h.GetType().Equals(typeof(BaseRackModel))).ToList();

                            // Retrieve all the ioModules of the currect Header from all the base racks outside the HeaderAssembly
                            foreach (var baseRack in headerBaseracksOutsideHeaderAssembly)
                            {
                                var ioModulesOfBaseRaks = ((BaseRackModel)baseRack).AssemblyModules.Where(a =>
                                a.GetType().Equals(typeof(IOModuleModel)) &&
                                a.OrderingCode.Equals(ioModule.OrderingCode) &&
                                a.VersionInfo.Equals(ioModule.VersionInfo)).Cast<IOModuleModel>();
                                ioModules.AddRange(ioModulesOfBaseRaks);
                            }
                        }
                        else
                            ioModules.Add(ioModule);


                        foreach (var ioModule1 in ioModules)
                        {
                            string previousVersion = ioModule1.VersionInfo;
                            var baseRackModel = ioModule1.BaseRack;
                            // Keeping settings wraps the existing IOModule with only VersionInfo
                            // changed. A reset builds the module from the device description. A
                            // missing description throws in either path.
                            if (!resetToDefault)
                            {
                                // If the Don't reset to Default values is clicked or based on the user setting. 
                                // Only device description of existing IO module has to be considered 
                                var deviceDescription = IOModuleReposiratory.IOModulerDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(ioModule.OrderingCode) && h.General.Version.Equals(updatedVersion));
                                ioModule1.IOModule.VersionInfo = deviceDescription.General.Version;
                                ioModuleModel = new IOModuleModel(ioModule1.IOModule);
                            }
                            else
                                // reset the IOModule to Default Values.
                                ioModuleModel = new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(ioModule.OrderingCode) && h.General.Version.Equals(updatedVersion)));
                            var project = baseRackModel.Project;

                            // This is the index of the module's own rack in HeaderCollection. It
                            // is reused for Project.Headers below.
                            int index = baseRackModel.Project.HeaderCollection.IndexOf(baseRackModel);
                            // Identity and placement are copied so the new module keeps its name,
                            // rack, position and slot numbers. Both Header and BaseRack point to
                            // the rack.
                            ioModuleModel.UserName = ioModule1.UserName;
                            ioModuleModel.Header = ioModule1.BaseRack;
                            ioModuleModel.BaseRack = ioModule1.BaseRack;
                            ioModuleModel.Position = ioModule1.Position;
                            ioModuleModel.SlotNo = ioModule1.SlotNo;
                            ioModuleModel.SystemModuleSlotNo = ioModule1.SystemModuleSlotNo;


                            // The old module's index within the rack is written in both the model
                            // and the serialized AssemblyModules, so the two lists must be
                            // aligned.
                            int assemblyModulesIndex = ((BaseRackModel)project.HeaderCollection[index]).AssemblyModules.IndexOf(ioModule1);

                            // Replace the IOModule in the observable collection.
                            ((BaseRackModel)project.HeaderCollection[index]).AssemblyModules[assemblyModulesIndex] = ioModuleModel;

                            // Update the IOModule in the Header project as well.
                            ((BaseRack)project.Project.Headers[index]).AssemblyModules[assemblyModulesIndex] = ioModuleModel.IOModule;

                            // Recalculation runs only when the rack is exactly a BaseRackModel.
                            if (baseRackModel.GetType().Equals(typeof(BaseRackModel)))
                            {
                                baseRackModel.CalculateOffsets();
                                baseRackModel.CalculateAllLocalAddresses();
                                baseRackModel.CalculateSizesOfChannel();
                            }
                            // One log entry is written per replaced module, giving its slot, the
                            // owning rack and both versions.
                            messageLogRepository.AddNewMessage(
                                string.Format(Resources.AssemblyIOModuleOfHeaderIsReplaced,
                                ioModuleModel.OrderingCode, ioModuleModel.UserName, ioModuleModel.SlotNo,
                                baseRackModel.OrderingCode, baseRackModel.UserName, previousVersion, updatedVersion), MessageTypes.Info);
                        }

                    }
                    else
                    {
                        List<IOModuleModel> ioModules1;
                        var ioModule = module as IOModuleModel;
                        // Outside an assembly, replaceAll only reaches matching modules within the
                        // same header, not modules of other headers.
                        if (replaceAll)
                            // Retrieve all the IOModules from outside the HeaderAssembly for the specified IOModule.
                            ioModules1 = ioModule.Header.IOModuleCollection.Where(i => i.OrderingCode.Equals(ioModule.OrderingCode) && i.VersionInfo.Equals(ioModule.VersionInfo)).ToList();
                        else
                        {
                            ioModules1 = new List<IOModuleModel>();
                            ioModules1.Add(ioModule);
                        }

                        foreach (var ioModule1 in ioModules1)
                        {
                            var header = ioModule1.Header;
                            string previousVersion = ioModule1.VersionInfo;

                            if (!resetToDefault)
                            {
                                // If the Don't reset to Default values is clicked or based on the user setting. 
                                // Only device description of existing IO module has to be considered 
                                var deviceDescription = IOModuleReposiratory.IOModulerDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(ioModule.OrderingCode) && h.General.Version.Equals(updatedVersion));
                                ioModule1.IOModule.VersionInfo = deviceDescription.General.Version;
                                ioModuleModel = new IOModuleModel(ioModule1.IOModule);

                            }
                            else
                                // reset the IOModule to Default Values.
                                ioModuleModel = new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.FirstOrDefault(h => h.General.OrderingCode.Equals(ioModule.OrderingCode) && h.General.Version.Equals(updatedVersion)));

                            ioModuleModel.UserName = ioModule1.UserName;
                            ioModuleModel.Header = ioModule1.Header;
                            ioModuleModel.BaseRack = ioModule1.BaseRack;
                            ioModuleModel.Position = ioModule1.Position;
                            ioModuleModel.SlotNo = ioModule1.SlotNo;
                            ioModuleModel.SystemModuleSlotNo = ioModule1.SystemModuleSlotNo;


                            // The module keeps its position: the new model takes the old one's
                            // index in IOModuleCollection, and the same index is used for the
                            // serialized IOModules list below.
                            int index = header.IOModuleCollection.IndexOf(ioModule1);
                            header.IOModuleCollection[index] = ioModuleModel;

                            // These are called on the new model before the header recalculates
                            // offsets, addresses and channel sizes.
                            ioModuleModel.ChannelVisible();
                            ioModuleModel.UpdateDeviceMemoryInfo();


                            // A base rack keeps its serialized modules under BaseRack.IOModules,
                            // and a plain header under Header.IOModules. The same index is written
                            // into whichever one applies.
                            if (header.GetType().Equals(typeof(BaseRackModel)))
                            {
                                ((BaseRackModel)header).BaseRack.IOModules[index] = ioModuleModel.IOModule;
                                ((BaseRackModel)header).CalculateOffsets();
                                ((BaseRackModel)header).CalculateAllLocalAddresses();
                                ((BaseRackModel)header).CalculateSizesOfChannel();
                            }
                            else
                            {
                                header.Header.IOModules[index] = ioModuleModel.IOModule;
                                header.CalculateOffsets();
                                header.CalculateAllLocalAddresses();
                                header.CalculateSizesOfChannel();
                            }

                            // One log entry is written per replaced module, naming the header and
                            // both versions.
                            messageLogRepository.AddNewMessage(
                                string.Format(Resources.ModuleOfHeaderIsReplaced,
                                ioModuleModel.OrderingCode, ioModuleModel.UserName, ioModuleModel.SlotNo,
                                header.OrderingCode, header.UserName, previousVersion, updatedVersion), MessageTypes.Info);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces a reserved module to Unresevred state in case the ordering code of the header module doesnt support reserved modules.
        /// </summary>
        /// <param name="ioModule"></param>
        /// <param name="header"></param>
        public void UnreservedIOModule(IOModuleModel ioModule, HeaderModel header)
        {
            try
            {
                // The power check runs with the module as both the existing and the added module
                // and a count of 1, starting from checkStatus true and zero power values.
                bool checkStatus = true;
                float maxPower = 0, powerAfterAdding = 0;
                header.SystemPowerConsumptionCheckForModifications(ioModule, ioModule, ref checkStatus, ref maxPower, ref powerAfterAdding, 1);
                // Only when the header reports enough power is the module released. Otherwise it
                // stays reserved and nothing is logged.
                if (checkStatus)
                {
                    ioModule.IsReserved = false;
                    // ModuleType is taken from the device description with the module's ordering
                    // code and current version. SingleOrDefault throws on duplicates, and a
                    // missing entry throws at the next line.
                    var moduleInfo = IOModuleReposiratory.IOModulerDeviceDescriptionCollection.SingleOrDefault(m => m.General.OrderingCode == ioModule.OrderingCode && m.General.Version == ioModule.VersionInfo);
                    ioModule.IOModule.ModuleType = moduleInfo.General.ModuleType;
                    // The system slot label is cleared, then the header renumbers slots around the
                    // now unreserved module.
                    ioModule.IOModule.SystemModuleSlotNo = string.Empty;
                    header.UpdateSlotNumberAfterUnreservingIOModule(ioModule);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ReplaceHeader(HeaderModel headerModel, int index)
        {
            try
            {
                // There is no guard on the list, and the index is passed unchanged to the project
                // model.
                projects[0].ReplaceHeader(headerModel, index);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void AddBaseRack(BaseRackModel baseRackModel)
        {
            // This is guarded like AddHeader, and it logs with the same new-header message using
            // the rack's UserName.
            if (projects?.Count > 0)
            {
                projects[0]?.AddBaseRack(baseRackModel);
                messageLogRepository.AddNewMessage(string.Format(Resources.NewHeaderAddedToProject, baseRackModel.UserName, projects[0].Project?.ProjectName), MessageTypes.Info);
            }
        }

        /// <summary>
        /// For every module in the header whose ordering code equals
        /// Constants.OneChSerialCOMOrderingCode, shifts the address token of its filled "Modbus
        /// Query" parameters to match the module's word channel addresses. A null header does
        /// nothing.
        /// </summary>
        public void RecalculateModbusQueryAddressinParameters(HeaderModel headerModel)
        {
            try
            {
                IEnumerable<IOModuleModel> oneChSerial = headerModel != null ? headerModel.IOModuleCollection.Where(x => x.OrderingCode == Constants.OneChSerialCOMOrderingCode) : null;
                if (oneChSerial != null)
                {
                    foreach (var ioModule in oneChSerial)
                    {
                        IEnumerable<ParameterModel> modbusParameters = ioModule.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null &&
                        x.Parameter.Group.DefaultText == "Modbus Query" && !string.IsNullOrEmpty(x.Value));
                        if (modbusParameters != null)
                        {
                            int differenceAIValue = 0;
                            int queryAddress = 0;
                            int diffAO = 0;

                            // The channel is chosen by type: the single word channel of type "IW"
                            // serves input queries, and "QW" serves output queries. A missing or
                            // repeated channel throws here.
                            var analogInChannel = ioModule.ProcessDataChannels.SingleOrDefault(x => x.DataType == DataType.word.ToString() && x.Type == "IW").LocalAddress;
                            var analogOutChannel = ioModule.ProcessDataChannels.SingleOrDefault(x => x.DataType == DataType.word.ToString() && x.Type == "QW").LocalAddress;

                            bool checkAI = false;
                            bool checkAO = false;

                            foreach (var param in modbusParameters)
                            {
                                // ModbusValue is split on single spaces. Token 4 is the query ID
                                // and token 8 the address, so fewer than nine tokens or
                                // non-numeric text throw.
                                var strArr = param.ModbusValue.Split(' ');
                                int queryID = Convert.ToInt32(strArr[4]);
                                queryAddress = Convert.ToInt32(strArr[8]);
                                // Query IDs below 5 are aligned to the IW channel, and all others
                                // to the QW channel.
                                if (queryID < 5)
                                {
                                    if (!checkAI)
                                    {
                                        // The shift is worked out once per kind, from the first
                                        // query of that kind, and then added to every query of
                                        // that kind. For example, IW LocalAddress 20 with a first
                                        // input query at 10 gives a shift of 10, so queries at 10
                                        // and 12 become 20 and 22.
                                        differenceAIValue = analogInChannel - queryAddress;
                                        checkAI = true;
                                    }
                                    if (differenceAIValue != 0)
                                    {
                                        strArr = param.ModbusValue.Split(' ');
                                        strArr[8] = (queryAddress + differenceAIValue).ToString();
                                        // Value and ModbusValue receive the same rebuilt string.
                                        // With a shift of 0 the parameter is left as it is.
                                        param.Value = param.ModbusValue = string.Join(" ", strArr);
                                    }
                                }
                                else
                                {
                                    if (!checkAO)
                                    {
                                        // The output shift works the same way against the QW
                                        // channel address. For example, QW 40 and a first output
                                        // query at 40 give 0, so nothing changes.
                                        diffAO = analogOutChannel - queryAddress;
                                        checkAO = true;
                                    }
                                    if (diffAO != 0)
                                    {
                                        strArr = param.ModbusValue.Split(' ');
                                        strArr[8] = (queryAddress + diffAO).ToString();
                                        param.Value = param.ModbusValue = string.Join(" ", strArr);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void ReplaceBaseRack(BaseRackModel baseRackModel, int index)
        {
            // This is guarded on a non-empty list. The log records the new NumberOfRackSlots.
            if (projects?.Count > 0)
            {
                projects[0]?.ReplaceBaseRack(baseRackModel, index);
                messageLogRepository.AddNewMessage(string.Format(Resources.BaseRackConfigurationHasBeenChanged, baseRackModel.NumberOfRackSlots), MessageTypes.Info);
            }
        }

        public void ImportIOModuleCollection(HeaderModel selectedheader, string path)
        {
            try
            {
                // The IO modules in the file are loaded into a temporary Header that carries the
                // project's FieldBusId. Wrapping that Header in a HeaderModel turns them into
                // IOModuleModel objects.
                ImportedIOModules importedValue = SerializeExtensions.DeSerialize<ImportedIOModules>(path);
                Header header = new Header(false);
                header.IOModules = new List<IOModule>();
                foreach (var item in importedValue.Items)
                {
                    header.IOModules.Add(item);
                }
                header.FieldBusId = projects[0].Project.FieldBusId;
                HeaderModel importedheader = new HeaderModel(header);
                // Assembly headers and exact BaseRackModel instances go through the base rack
                // overload. All other headers go through the HeaderModel overload, which looks the
                // header up in the project and skips every module if it is not found.
                if (selectedheader.RequiresHeaderAssembly || selectedheader.GetType().Equals(typeof(BaseRackModel)))
                {
                    foreach (var importedModule in importedheader.IOModuleCollection)
                    {
                        // Each module is added on its own, so each addition recalculates Modbus
                        // addresses and writes its own log entry.
                        AddIOModule((BaseRackModel)selectedheader, importedModule);
                    }
                }
                else
                {
                    foreach (var importedModule in importedheader.IOModuleCollection)
                    {
                        AddIOModule(selectedheader, importedModule);
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
