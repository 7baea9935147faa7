/*
 * Mirrors changes in a collection of IO module models into the tree-view nodes shown under a
 * header or a base rack, and moves selection to a fitting neighbour after each change. The
 * collection-changed handler branches first on the change action, then on whether the affected
 * module sits under a plain header or a base rack. Base-rack modules live in a group named "IO
 * Modules" inside SubModulesGroups; that group is created on demand and dropped once it empties.
 * The handler depends on state held elsewhere in the class: SelectedNodeType, ChosenHeader,
 * ChosenBaseRack, ChosenIOModule and the projects list. The remaining members forward project
 * property changes, communication-mode edits, Modbus address recalculation and UI events.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using IXRIFEN.CommComponent;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ViewModel;
#endregion

namespace IXRIFEN.MIO.View.TreeView
{
    public sealed partial class ProjectOrganiserViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Handles a single change at a time, reading only NewItems[0] or OldItems[0]. Exceptions
        /// in the Add, Remove and Move branches are logged and swallowed, while the Replace branch
        /// has no try block, so its exceptions reach whoever raised the event.
        /// </summary>
        private void IOModuleCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A null event argument yields a null action that matches no case, so nothing happens.
            switch (e?.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Collection insertion when adding one item
                    try
                    {
                        // The branch follows the node type that was selected when the model was
                        // added, and each new view model wraps the added model together with the
                        // parent node it will sit under.
                        if (SelectedNodeType == typeof(HeaderViewModel))
                        {
                            // A header that needs header assembly has its modules shown in the
                            // base rack's "IO Modules" group rather than in its own
                            // IOModuleCollection.
                            if (ChosenHeader.Header.RequiresHeaderAssembly)
                            {
                                IOModuleViewModel SubModuleItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenBaseRack);
                                // Both sides are lower-cased before comparing, so a group named
                                // "io modules" or "IO MODULES" counts as the existing group.
                                if (ChosenBaseRack.SubModulesGroups.FirstOrDefault(s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower())) == null)
                                {
                                    ChosenBaseRack.SubModulesGroups.Add(new ModuleCollectionsViewModel { ModuleGroupName = "IO Modules", SubModules = new ObservableCollection<ModuleViewModel>() });
                                }
                                var moduleGroupForIOModules = ChosenBaseRack.SubModulesGroups.FirstOrDefault(s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                                // Clears selection on every sibling so that the new item ends up
                                // as the only selected one; ToList iterates over a copy of the
                                // collection.
                                moduleGroupForIOModules.SubModules.ToList().ForEach(m => { m.IsSelected = false; });
                                // Position is 1-based, so a module at Position 3 is inserted at
                                // index 2. If Position - 1 is negative or greater than Count,
                                // Insert throws and the catch below logs it.
                                moduleGroupForIOModules.SubModules.Insert(SubModuleItem.Position - 1, SubModuleItem);
                                SubModuleItem.IsSelected = true;
                            }
                            else
                            {
                                IOModuleViewModel IoModuleTypeItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenHeader);
                                ChosenHeader.IOModuleCollection.ToList().ForEach(m => { m.IsSelected = false; });
                                ChosenHeader.IOModuleCollection.Insert(IoModuleTypeItem.Position - 1, IoModuleTypeItem);
                                IoModuleTypeItem.IsSelected = true;
                            }

                        }
                        else if (SelectedNodeType == typeof(IOModuleViewModel))
                        {
                            // A null sender casts to null without throwing, so this just returns
                            // when there is no sender.
                            if ((ObservableCollection<IOModuleModel>)sender == null) return;
                            // The chosen module's Header decides the target: a base rack sends the
                            // new module into its "IO Modules" group, and any other header takes
                            // it in its own IOModuleCollection.
                            if (ChosenIOModule.Header is BaseRackViewModel)
                            {
                                IOModuleViewModel SubModuleItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenIOModule.BaseRack);
                                ModuleCollectionsViewModel subModuleGroup =
                              ChosenBaseRack.SubModulesGroups.FirstOrDefault(
                      s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                                if (subModuleGroup == null)
                                {
                                    ChosenBaseRack.SubModulesGroups.Add(new ModuleCollectionsViewModel { ModuleGroupName = "IO Modules", SubModules = new ObservableCollection<ModuleViewModel>() });
                                    subModuleGroup = ChosenBaseRack.SubModulesGroups.FirstOrDefault(
                      s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                                }
                                subModuleGroup.SubModules.ToList().ForEach(m => { m.IsSelected = false; });

                                subModuleGroup.SubModules.Insert(SubModuleItem.Position - 1, SubModuleItem);
                                // Replaces SubModules with a new collection sorted by Position.
                                // OrderBy is stable, so items with equal positions keep their
                                // inserted order, and an item whose index did not match its
                                // neighbours' positions is moved into place.
                                subModuleGroup.SubModules = subModuleGroup.SubModules.OrderBy(m => m.Position).ToObservableCollection();
                                SubModuleItem.IsSelected = true;
                            }
                            else
                            {
                                // Modules that hang directly under a header are inserted into that
                                // header's collection and then re-sorted in the same way.
                                IOModuleViewModel IoModuleTypeItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenIOModule.Header);
                                ChosenHeader.IOModuleCollection.ToList().ForEach(m => { m.IsSelected = false; });
                                ChosenIOModule.Header.IOModuleCollection.Insert(IoModuleTypeItem.Position - 1, IoModuleTypeItem);
                                ChosenIOModule.Header.IOModuleCollection = ChosenIOModule.Header.IOModuleCollection.OrderBy(m => m.Position).ToObservableCollection();
                                IoModuleTypeItem.IsSelected = true;
                            }

                        }
                        else if (SelectedNodeType == typeof(BaseRackViewModel))
                        {

                            // Same steps as the header-assembly path above: ensure the group
                            // exists, clear selection, insert by 1-based position and select the
                            // new item.
                            IOModuleViewModel SubModuleItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenBaseRack);
                            if (ChosenBaseRack.SubModulesGroups.FirstOrDefault(s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower())) == null)
                            {
                                ChosenBaseRack.SubModulesGroups.Add(new ModuleCollectionsViewModel { ModuleGroupName = "IO Modules", SubModules = new ObservableCollection<ModuleViewModel>() });
                            }
                            var moduleGroupForIOModules = ChosenBaseRack.SubModulesGroups.FirstOrDefault(s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                            moduleGroupForIOModules.SubModules.ToList().ForEach(m => { m.IsSelected = false; });
                            moduleGroupForIOModules.SubModules.Insert(SubModuleItem.Position - 1, SubModuleItem);
                            SubModuleItem.IsSelected = true;

                        }
                    }
                    catch (Exception exception)
                    {
                        logger.Log(exception, exception.Message, LogLevel.Error);
                    }

                    break;
                // Removal works from the chosen module view model. It still holds the removed
                // module's Position, which is used afterwards to pick the neighbour to select.
                case NotifyCollectionChangedAction.Remove:
                    // Collection deletion when removing one item
                    try
                    {
                        // A null ChosenIOModule or Header falls through to the checks below, which
                        // end in the lookup by name.
                        if (ChosenIOModule?.Header?.GetType() == typeof(BaseRackViewModel))
                        {
                            // Requires a base rack with an IOModuleCollection; otherwise the else
                            // branch below finds the module by name instead.
                            if (ChosenIOModule != null && ChosenIOModule.BaseRack != null && ChosenIOModule.BaseRack.IOModuleCollection != null)
                            {
                                ModuleCollectionsViewModel subModuleGroup =
                               ChosenBaseRack.SubModulesGroups.FirstOrDefault(
                       s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                                // Removes the chosen module through the backing field, then
                                // re-sorts the group by Position.
                                subModuleGroup.SubModules.Remove(chosenIOModule);
                                subModuleGroup.SubModules = subModuleGroup.SubModules.OrderBy(m => m.Position).ToObservableCollection();
                                // When the group empties, the rack is selected, the empty group is
                                // removed, and selection ends on the rack's primary header.
                                if (subModuleGroup.SubModules.Count == 0)
                                {
                                    ChosenIOModule.BaseRack.IsSelected = true;
                                    ChosenBaseRack.SubModulesGroups.Remove(subModuleGroup);
                                    ChosenBaseRack.PrimaryHeader.IsSelected = true;
                                }
                                else if (subModuleGroup.SubModules.Count > 0 && ChosenIOModule.Position == 1)
                                {
                                    // The removed module was first, so the new first item is
                                    // selected.
                                    subModuleGroup.SubModules[0].IsSelected = true;
                                }
                                else if (ChosenIOModule.Position - 2 <= subModuleGroup.SubModules.Count
                                && ChosenIOModule.Position - 2 >= 0)
                                {
                                    // Example: removing Position 4 leaves 3 items, and 4 - 1 == 3,
                                    // so index 2, the new last item, is selected. If 5 items
                                    // remain, index 3 is selected instead, which is the module
                                    // that followed the removed one.
                                    if (ChosenIOModule.Position - 1 == subModuleGroup.SubModules.Count)
                                    {
                                        subModuleGroup.SubModules[ChosenIOModule.Position - 2].IsSelected =
                                            true;
                                    }
                                    else
                                    {
                                        subModuleGroup.SubModules[ChosenIOModule.Position - 1].IsSelected =
                                            true;
                                    }
                                }

                            }
                            else
                            {
                                // Fallback: finds the header in the first project whose UserName
                                // and OrderingCode match the removed model's header, then the
                                // module matching OrderingCode and UserName. SingleOrDefault
                                // throws if more than one matches, and the catch logs it.
                                IOModuleModel module = (IOModuleModel)e.OldItems[0];
                                HeaderViewModel header = projects[0]?.HeaderCollection?.SingleOrDefault(h => h.UserName == module?.Header?.UserName && h.OrderingCode == module.Header.OrderingCode);
                                IOModuleViewModel SubModule = header?.IOModuleCollection?.SingleOrDefault(m => m.OrderingCode == module.OrderingCode && m.UserName == module.UserName);
                                if (SubModule != null)
                                    header.IOModuleCollection.Remove(SubModule);
                            }
                        }
                        else if (ChosenIOModule != null && ChosenIOModule.Header != null && ChosenIOModule.Header.IOModuleCollection != null)
                        {
                            // A module under a plain header is removed from that header's
                            // collection, which is then rebuilt sorted by Position.
                            ChosenIOModule.Header?.IOModuleCollection?.Remove(ChosenIOModule);
                            ChosenIOModule.Header.IOModuleCollection =
                                ChosenIOModule.Header.IOModuleCollection.OrderBy(m => m.Position)
                                    .ToObservableCollection();
                            // When no modules remain, the header itself is selected.
                            if (ChosenIOModule.Header?.IOModuleCollection?.Count == 0)
                            {
                                ChosenIOModule.Header.IsSelected = true;
                            }
                            else if (ChosenIOModule.Header?.IOModuleCollection?.Count > 0 && ChosenIOModule.Position == 1)
                            {
                                ChosenIOModule.Header.IOModuleCollection[0].IsSelected = true;
                            }
                            else if (ChosenIOModule.Position - 2 <= ChosenIOModule.Header.IOModuleCollection.Count
                             && ChosenIOModule.Position - 2 >= 0)
                            {
                                // Uses the same neighbour rule as the base-rack branch: select the
                                // previous item when the removed module was last, otherwise the
                                // item that now occupies its slot.
                                if (ChosenIOModule.Position - 1 == ChosenIOModule.Header.IOModuleCollection.Count)
                                {
                                    ChosenIOModule.Header.IOModuleCollection[ChosenIOModule.Position - 2].IsSelected =
                                        true;
                                }
                                else
                                {
                                    ChosenIOModule.Header.IOModuleCollection[ChosenIOModule.Position - 1].IsSelected =
                                        true;
                                }
                            }

                        }
                        else
                        {
                            IOModuleModel module = (IOModuleModel)e.OldItems[0];
                            HeaderViewModel header = projects[0]?.HeaderCollection?.SingleOrDefault(h => h.UserName == module?.Header?.UserName && h.OrderingCode == module.Header.OrderingCode);
                            IOModuleViewModel SubModule = header?.IOModuleCollection?.SingleOrDefault(m => m.OrderingCode == module.OrderingCode && m.UserName == module.UserName);
                            if (SubModule != null)
                                header.IOModuleCollection.Remove(SubModule);
                        }


                    }
                    catch (Exception exception)
                    {
                        logger.Log(exception, exception.Message, LogLevel.Error);
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    //Collection sorting when dragging one item

                    try
                    {
                        if (ChosenIOModule.Header.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            IOModuleViewModel moduleTypeItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenIOModule?.BaseRack);
                            ModuleCollectionsViewModel subModuleGroup =
                                 ChosenBaseRack.SubModulesGroups.FirstOrDefault(
                         s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                            // Applies the same index move as the model collection. The sort that
                            // follows then reorders by Position, so the final order depends on the
                            // Position values rather than on the indexes alone.
                            subModuleGroup.SubModules.Move(e.OldStartingIndex, e.NewStartingIndex);

                            subModuleGroup.SubModules = subModuleGroup.SubModules.OrderBy(m => m.Position).ToObservableCollection();

                            // Selects whatever sits at the old index after sorting. Nothing is
                            // selected only when both indexes are 0.
                            if (e.OldStartingIndex != 0 || e.NewStartingIndex != 0)
                            {
                                subModuleGroup.SubModules[e.OldStartingIndex].IsSelected = true;
                            }
                        }
                        else
                        {
                            if (ChosenIOModule?.Header == null) return;
                            ChosenIOModule.Header.IOModuleCollection.Move(e.OldStartingIndex,
                                e.NewStartingIndex);

                            ChosenIOModule.Header.IOModuleCollection =
                                ChosenIOModule.Header.IOModuleCollection.OrderBy(m => m.Position)
                                    .ToObservableCollection();
                            if (e.OldStartingIndex != 0 || e.NewStartingIndex != 0)
                            {
                                ChosenIOModule.Header.IOModuleCollection[e.OldStartingIndex].IsSelected = true;
                            }
                        }

                    }
                    catch (Exception exception)
                    {
                        logger.Log(exception, exception.Message, LogLevel.Error);
                    }

                    break;
                // Replace returns early when there is no chosen module or header. Otherwise it
                // swaps the item at NewStartingIndex for a new view model of the replacing model.
                case NotifyCollectionChangedAction.Replace:
                    //// Collection replacement when replacing one item
                    if (ChosenIOModule?.Header == null) return;
                    if (ChosenIOModule.Header.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        IOModuleViewModel SubModuleItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenIOModule.BaseRack);
                        ModuleCollectionsViewModel subModuleGroup =
                   ChosenBaseRack.SubModulesGroups.FirstOrDefault(
           s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                        // Clears selection on all siblings so that the replacement is the only
                        // selected item.
                        subModuleGroup.SubModules.ToList().ForEach(m => { m.IsSelected = false; });
                        subModuleGroup.SubModules[e.NewStartingIndex] = SubModuleItem;
                        subModuleGroup.SubModules[e.NewStartingIndex] = SubModuleItem;

                        subModuleGroup.SubModules[e.NewStartingIndex].IsSelected = true;
                    }
                    else
                    {
                        IOModuleViewModel IoModuleTypeItem = new IOModuleViewModel((IOModuleModel)e.NewItems[0], ChosenIOModule.Header);
                        ChosenIOModule.Header.IOModuleCollection[e.NewStartingIndex] = IoModuleTypeItem;
                        ChosenIOModule.Header.IOModuleCollection[e.NewStartingIndex] = IoModuleTypeItem;

                        ChosenIOModule.Header.IOModuleCollection[choosenModuleIndex].IsSelected = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Update UI bindings according project properties
        /// </summary>
        private void Project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copies the three watched project properties into this view model's own properties,
            // keyed by property-name strings; any other property name is ignored.
            ProjectViewModel project = (ProjectViewModel)sender;

            if (e.PropertyName == "IsOnline")
                IsOnline = (project?.IsOnline).Value;
            if (e.PropertyName == "IsDirty")
                IsDirty = (project?.IsDirty).Value;
            if (e.PropertyName == "OutputTestModeEnabled")
                OutputTestModeEnabled = (project?.OutputTestModeEnabled).Value;

        }

        public void RecalculateModbusQueryAddressinParameters(HeaderModel module)
        {
            // Delegates to the repository and does nothing when there is no repository.
            projectRepository?.RecalculateModbusQueryAddressinParameters(module);
        }

        /// <summary>
        /// Item1 is the communication type and Item2 the IP address text, which is applied only for
        /// Ethernet. The interface id and physical address are used only for UART and default to
        /// null.
        /// </summary>
        public void UpdateCommunicationModeOfHeader(Tuple<CommunicationType, string> communicationMode, string networkInterfaceId = null, string networkInterfacePhysicalAddress = null)
        {
            try
            {
                // Compares exact runtime types, so a BaseRackViewModel never takes this branch
                // even if it derives from HeaderViewModel.
                if (ChosenHeader.GetType().Equals(typeof(HeaderViewModel)))
                {
                    // The mode is written only when it differs. Modes other than UART and Ethernet
                    // leave both the interface fields and the IP address as they were.
                    if (chosenHeader.CommunicationMode != communicationMode.Item1)
                    {
                        chosenHeader.CommunicationMode = communicationMode.Item1;
                    }
                    if (communicationMode.Item1 == CommunicationType.UART)
                    {
                        chosenHeader.NetworkInterfaceId = networkInterfaceId;
                        chosenHeader.NetworkInterfacePhysicalAddress = networkInterfacePhysicalAddress;
                    }
                    if (communicationMode.Item1 == CommunicationType.Ethernet)
                    {
                        chosenHeader.IPAddress = communicationMode.Item2;
                    }
                }
                else if (ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    ((BaseRackViewModel)ChosenHeader).PrimaryHeader.CommunicationMode = communicationMode.Item1;
                    ((BaseRackViewModel)ChosenHeader).PrimaryHeader.IPAddress = string.Empty;
                    // The IP address is cleared first, so for any non-Ethernet mode the primary
                    // header ends with an empty address.
                    if (communicationMode.Item1 == CommunicationType.Ethernet)
                    {
                        ((BaseRackViewModel)ChosenHeader).PrimaryHeader.IPAddress = communicationMode.Item2;
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures, including a null ChosenHeader, are logged and not rethrown.
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// These three methods pass the UI event arguments unchanged to the matching On* handlers.
        /// </summary>
        private void SelectionChangedExecute(SelectionChangedEventArgs e)
        {
            OnSelectionChanged(e);
        }

        private void MouseDoubleClickExecute(MouseButtonEventArgs e)
        {
            OnMouseDoubleClick(e);
        }

        private void RightClickExecute(MouseButtonEventArgs e)
        {
            OnRightClick(e);
        }

        #endregion
    }
}
