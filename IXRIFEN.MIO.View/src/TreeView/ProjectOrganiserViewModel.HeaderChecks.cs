/*
 * Validates headers, decides when header checks are allowed, scans headers and racks for version
 * mismatches, and mirrors changes in the model's header collection onto the tree's header view
 * models. The mismatch scan posts a warning for each mismatched header or IO module and keeps the
 * first one found in mismatchModule. ExecuteMismatchForSelectedModule selects such a module in the
 * tree and, once the user confirms a dialog, passes it to ExecuteChangeVersion.
 * HeaderCollection_CollectionChanged turns Add, Remove, Move and Replace actions into matching
 * edits on Projects[0].HeaderCollection, wrapping models in new view models and moving
 * collection-change subscriptions along with them.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.DataControl.Models;

namespace IXRIFEN.MIO.View.TreeView
{
    public sealed partial class ProjectOrganiserViewModel : ViewModelBase
    {
        /// <summary>
        /// execute check header command
        /// </summary>
        /// <param name="header">header to check</param>
        internal void ExecuteCheckHeader(HeaderModel header = null)
        {
            // The validation outputs are not inspected here, so the user only gets feedback when
            // validation throws: the exception is logged and a generic invalid-data message is
            // posted.
            try
            {
                // An explicit header takes priority; otherwise the model behind ChosenHeader is
                // used, and if nothing is chosen, null is what reaches the service.
                var isvalid = offlineOperationsService.ValidateConfigurationService(header == null ? ChosenHeader?.Header : header, out
                    _, out _, out _);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                this.messageRepository.AddNewMessage(string.Format(Resources.InvalidDataCannotCreateConfigurationFile), MessageTypes.Error);
            }
        }
        /// <summary>
        /// if can check header conditon
        /// </summary>
        internal bool CanCheckHeader(TreeNodeViewModel item = null)
        {
            // Checking needs at least one project, the first project unlocked, and offline mode;
            // in every other case the result is false.
            if (Projects?.Count > 0 && !Projects[0].IsLocked && !IsOnline)
            { 
                // Even offline, checks are disabled when the project or module-collections node is
                // selected, or while either of the two Constants flags is set.
                if (SelectedNodeType == typeof(ProjectViewModel) || SelectedNodeType == typeof(ModuleCollectionsViewModel) || Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Execute command to check mismatch for modules
        /// </summary>
        internal bool ExecuteMismatchCheckForModules(bool checkAllModules)
        {
            // The flag accumulates across all headers, so every mismatch gets its warning rather
            // than stopping at the first one.
            bool isMismatched = false;
            ObservableCollection<HeaderViewModel> HeaderCollection = null;
            // Reset so that after the scan the field holds the first mismatched module of this
            // run, or null if none was found.
            mismatchModule = null;
            // With no projects the method returns false and leaves mismatchModule null.
            if (Projects.Count > 0)
            {
                if (checkAllModules)
                {
                    HeaderCollection = Projects[0].HeaderCollection;
                }
                else
                {
                    // Wrapping the chosen header in a one-item collection lets the same loop scan
                    // just that header.
                    HeaderCollection = new ObservableCollection<HeaderViewModel>() { chosenHeader };
                }
                foreach (HeaderViewModel h in HeaderCollection)
                {
                    // Exact type equality is used, so a subclass of BaseRackViewModel takes the
                    // plain-header branch instead.
                    if (h.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        var index = Projects[0].HeaderCollection.IndexOf(h);
                        // The "Assembly Modules" group is dereferenced directly, so a rack must
                        // have it here. The "IO Modules" group may be absent and is null-checked
                        // below, but SingleOrDefault throws if two groups share that name.
                        ObservableCollection<ModuleViewModel> assmModules = ((BaseRackViewModel)h).SubModulesGroups.FirstOrDefault(sm => sm.ModuleGroupName.Equals("Assembly Modules")).SubModules;
                        ObservableCollection<ModuleViewModel> ioModules = ((BaseRackViewModel)h).SubModulesGroups.SingleOrDefault(sm => sm.ModuleGroupName.Equals("IO Modules"))?.SubModules;
                        foreach (ModuleViewModel m in assmModules)
                        {
                            // Assembly-group members are tested by exact type as IO module or
                            // header view models, each against its own model's IsVersionMismatched
                            // flag; other types are skipped.
                            if (m.GetType().Equals(typeof(IOModuleViewModel)) && ((IOModuleViewModel)m).IOModule.IsVersionMismatched) 
                            {
                                isMismatched = true;
                                if (this.mismatchModule == null)
                                {
                                    this.mismatchModule = m;
                                }
                                this.messageRepository.AddNewMessage(string.Format(Resources.UnrecognizedAssemblyModuleVersionDetectedForModule, m.OrderingCode, m.VersionInfo), MessageTypes.Warning);
                            }
                            else if (m.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)m).Header.IsVersionMismatched) 
                            {
                                isMismatched = true;
                                if (this.mismatchModule == null)
                                {
                                    this.mismatchModule = m;
                                }
                                this.messageRepository.AddNewMessage(string.Format(Resources.UnrecognizedAssemblyModuleVersionDetectedForModule, m.OrderingCode, m.VersionInfo), MessageTypes.Warning);
                            }
                        }
                        // Each rack IO module warning names the owning header's user name and the
                        // slot number, along with the ordering code and version.
                        if (ioModules != null)
                        {
                            // Every item in the IO group is cast to IOModuleViewModel, both in the
                            // filter and by the foreach.
                            foreach (IOModuleViewModel io in ioModules.Where(io => ((IOModuleViewModel)io).IOModule.IsVersionMismatched))
                            {
                                isMismatched = true;
                                if (this.mismatchModule == null)
                                {
                                    this.mismatchModule = io;
                                }
                                this.messageRepository.AddNewMessage(string.Format(Resources.UnrecognizedAssemblyModuleVersionDetectedForHeader, io.Header.UserName, io.SlotNo,io.OrderingCode, io.VersionInfo), MessageTypes.Warning);
                            }
                        }
                    }
                    else
                    {
                        // For a plain header, the header itself is checked first and then each of
                        // its IO modules, which sets the order that decides mismatchModule.
                        if (h.Header.IsVersionMismatched) 
                        {
                            isMismatched = true;
                            if (this.mismatchModule == null)
                            {
                                this.mismatchModule = h;
                            }
                            this.messageRepository.AddNewMessage(string.Format(Resources.UnrecognizedAssemblyModuleVersionDetectedForModule, h.OrderingCode, h.Header.VersionInfo), MessageTypes.Warning);
                        }
                        foreach (var io in h.IOModuleCollection.Where(io => io.IOModule.IsVersionMismatched))
                        {
                            isMismatched = true;
                            if (this.mismatchModule == null)
                            {
                                this.mismatchModule = io;
                            }
                            this.messageRepository.AddNewMessage(string.Format(Resources.UnrecognizedAssemblyModuleVersionDetectedForHeader, io.Header.UserName, io.SlotNo, io.OrderingCode, io.VersionInfo), MessageTypes.Warning);
                        }
                    }
                }
            }
            // Example: if header A is fine and its slot 2 IO module and header B both mismatch,
            // two warnings are posted, the result is true, and mismatchModule is the slot 2
            // module.
            return isMismatched;
        }
        /// <summary>
        /// Execute command to mismatch for selected module
        /// </summary>
        internal void ExecuteMismatchForSelectedModule(ModuleViewModel moduleVM)
        {
            if (moduleVM != null)
            {
                // The chosen header, IO module and rack are updated and the node is selected
                // before the dialog, so the confirmation and version change apply to this module.
                // For an IO module, its header and rack are taken from the module itself.
                if (moduleVM is HeaderViewModel)
                {
                    ChosenHeader = (HeaderViewModel)moduleVM;
                    ChosenHeader.IsSelected = true;
                }
                else if(moduleVM is IOModuleViewModel)
                {
                    ChosenIOModule = (IOModuleViewModel)moduleVM;
                    ChosenHeader = ChosenIOModule.Header;
                    ChosenBaseRack = ChosenIOModule.BaseRack;
                    ChosenIOModule.IsSelected = true;
                }
                // The dialog result is nullable, and only an explicit true continues. False or a
                // dismissal keeps the new selection but changes no version.
                var isConfirm = customDialogService.ShowMessageBox(true);
                if (isConfirm.HasValue && isConfirm.Value)
                {
                    if (moduleVM is HeaderViewModel)
                    {
                        // A header passes its own RequiresHeaderAssembly flag, while an IO module
                        // always passes false.
                        ExecuteChangeVersion(moduleVM, ((HeaderViewModel)moduleVM).Header.RequiresHeaderAssembly);
                    }
                    else if (moduleVM is IOModuleViewModel)
                    {
                        ExecuteChangeVersion(moduleVM, false);
                    }
                }
            }
        }

        private void HeaderCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Null event args give a null action, which matches no case, so nothing happens.
            switch (e?.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    try
                    {
                        // Only the first new item is mirrored, so each model add is expected to
                        // carry a single item.
                        if (e.NewItems[0] is BaseRackModel)
                        {
                            // add another rack to project in case add rack 
                            BaseRackViewModel newBaseRack = new BaseRackViewModel((BaseRackModel)e.NewItems[0], Projects[0]) { IsSelected = true };
                            // Selecting the rack also selects its primary header.
                            newBaseRack.PrimaryHeader.IsSelected = true; // select primary header
                            Projects[0].HeaderCollection.Add(newBaseRack);
                            // A rack view model subscribes to both the assembly-module and
                            // IO-module collections of its model, while a plain header subscribes
                            // only to IO modules. Remove and Replace detach these handlers.
                            newBaseRack.BaseRackModel.AssemblyModules.CollectionChanged += AssemblyModules_CollectionChanged;
                            newBaseRack.BaseRackModel.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
                        }
                        else
                        {
                            // add another Header to project 
                            HeaderViewModel h = new HeaderViewModel((HeaderModel)e.NewItems[0], Projects[0]);
                            h.IsSelected = true;
                            Projects[0].HeaderCollection.Add(h);
                            h.Header.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged and swallowed, which can leave the tree out of step
                        // with the model.
                        logger.Log(ex, ex.Message, LogLevel.Error);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    try
                    {
                        if (e.OldItems[0] is BaseRackModel)
                        {
                            // remove header from projects
                            BaseRackModel header = (BaseRackModel)e.OldItems[0];
                            // The view model is found by ordering code and user name, not by
                            // reference, because it is a separate wrapper. SingleOrDefault throws
                            // on duplicates, and a null match fails on the next line; both land in
                            // the catch below.
                            BaseRackViewModel headertoRemove = (BaseRackViewModel)Projects[0].HeaderCollection.SingleOrDefault(h => (h.OrderingCode == header.OrderingCode) && (((BaseRackViewModel)h).UserName == header.UserName));
                            headertoRemove.BaseRackModel.IOModuleCollection.CollectionChanged -= IOModuleCollection_CollectionChanged;
                            Projects[0].HeaderCollection.Remove(headertoRemove);
                            // Once the header is gone, selection falls back to the project node.
                            Projects[0].IsSelected = true; // once header is removed from a project , project should be selected.
                        }
                        else
                        {
                            // remove header from projects
                            HeaderModel header = (HeaderModel)e.OldItems[0];
                            HeaderViewModel headertoRemove = Projects[0].HeaderCollection.SingleOrDefault(h => (h.OrderingCode == header.OrderingCode) && (h.UserName == header.UserName));
                            headertoRemove.Header.IOModuleCollection.CollectionChanged -= IOModuleCollection_CollectionChanged;
                            Projects[0].HeaderCollection.Remove(headertoRemove);
                            Projects[0].IsSelected = true; // once header is removed from a project , project should be selected.
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Log(ex, ex.Message, LogLevel.Error);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:

                    // The move reuses the model's indexes, so both collections must keep the same
                    // order. This case has no try block, so its exceptions reach the caller.
                    Projects[0].HeaderCollection.Move(e.OldStartingIndex, e.NewStartingIndex);
                    projects[0].HeaderCollection[e.NewStartingIndex].IsSelected = true;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // The old model is unsubscribed before the new one is wrapped, so events from
                    // the detached model no longer reach the tree.
                    if (e.OldItems[0].GetType().Equals(typeof(BaseRackModel)))
                    {
                        BaseRackModel oldBasemodel = (BaseRackModel)e.OldItems[0];
                        oldBasemodel.IOModuleCollection.CollectionChanged -= IOModuleCollection_CollectionChanged;
                        oldBasemodel.AssemblyModules.CollectionChanged -= AssemblyModules_CollectionChanged;

                        BaseRackViewModel newBaseRack = new BaseRackViewModel((BaseRackModel)e.NewItems[0], Projects[0]);
                        // The replacement is written at the model's index, which again relies on
                        // both collections keeping the same order; the new view model then
                        // receives its subscriptions and its primary header is selected.
                        Projects[0].HeaderCollection[e.NewStartingIndex] = newBaseRack;
                        ((BaseRackViewModel)Projects[0].HeaderCollection[e.NewStartingIndex]).BaseRackModel.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
                        ((BaseRackViewModel)Projects[0].HeaderCollection[e.NewStartingIndex]).BaseRackModel.AssemblyModules.CollectionChanged += AssemblyModules_CollectionChanged;

                        ((BaseRackViewModel)projects[0].HeaderCollection[e.NewStartingIndex]).PrimaryHeader.IsSelected = true;
                    }
                    else
                    {
                        HeaderModel oldModel = (HeaderModel)e.OldItems[0];
                        oldModel.IOModuleCollection.CollectionChanged -= IOModuleCollection_CollectionChanged;
                        HeaderViewModel newHeader = new HeaderViewModel((HeaderModel)e.NewItems[0], Projects[0]);
                        // A replaced plain header gets a new view model at the same index, which
                        // subscribes to its IO modules and is then selected.
                        Projects[0].HeaderCollection[e.NewStartingIndex] = newHeader;
                        Projects[0].HeaderCollection[e.NewStartingIndex].Header.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
                        projects[0].HeaderCollection[e.NewStartingIndex].IsSelected = true;
                    }
                    break;
            }
        }
    }
}
