/*
 * Wraps a stored project for editing and keeps its stored header list in step with an observable
 * list of header models. The constructor builds a model for each stored header, takes a snapshot
 * of that list, and only then starts listening for collection changes. Each later add, remove,
 * replace, move or reset of HeaderCollection is copied into Project.Headers, and it recomputes
 * IsDirty. Header models report their own dirty state through PropertyChanged, which also
 * recomputes IsDirty. AcceptChanges makes the current list and values the new baseline.
 */
#region NameSpaces

using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

#endregion NameSpaces

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Model of one project. It wraps the stored Project; HeaderCollection and Project.Headers
    /// hold the same headers at the same indexes, whichever way the collection is changed.
    /// </summary>
    public class ProjectModel : ObservableObject
    {
        #region Private Fields

        private Project project;
        private ObservableCollection<HeaderModel> headerCollection;
        private ObservableCollection<HeaderModel> originalHeaderCollection;
        private bool isDirty;
        private bool isGxWorks3Project;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Builds a header model, or a base rack model for a stored rack, for every header of the
        /// project. The fieldbus is not saved with the headers, so it is copied from the project.
        /// </summary>
        public ProjectModel(Project project)
        {
            this.project = project;
            // A project loaded without headers gets an empty list, so the loop below and the
            // change handler can always index and insert into it.
            if (this.project.Headers == null)
            {
                this.project.Headers = new List<Header>();
            }
            headerCollection = new ObservableCollection<HeaderModel>();
            foreach (var header in this.project.Headers)
            {
                // The stored header gets the project's fieldbus as well as its model.
                header.FieldBusId = this.project.FieldBusId;
                HeaderModel headerModel;
                if (header is BaseRack)
                {
                    var baseRackModel = new BaseRackModel((BaseRack)header);
                    // OfType skips assembly modules that are not header models; only those that
                    // are header models are linked to this project and to their rack.
                    foreach (var assemblyHeader in baseRackModel.AssemblyModules.OfType<HeaderModel>())
                    {
                        assemblyHeader.Project = this;
                        assemblyHeader.BaseRack = baseRackModel;
                    }
                    headerModel = baseRackModel;
                }
                else
                {
                    headerModel = new HeaderModel(header);
                }
                headerModel.FieldBusId = this.project.FieldBusId;
                headerModel.Project = this;
                // Header models report their dirty state through this subscription; the change
                // handler adds and removes it for headers added or removed later.
                headerModel.PropertyChanged += Header_PropertyChanged;
                headerCollection.Add(headerModel);
            }
            // This is a separate list, so later edits to HeaderCollection leave the baseline
            // unchanged.
            originalHeaderCollection = new ObservableCollection<HeaderModel>(headerCollection);
            // This is subscribed only after the loop, so filling the collection does not insert
            // each header into Project.Headers a second time.
            headerCollection.CollectionChanged += HeaderCollection_CollectionChanged;
        }

        #endregion Constructor

        #region Properties

        public Project Project
        {
            get { return project; }
        }

        public ObservableCollection<HeaderModel> HeaderCollection
        {
            get { return headerCollection; }
        }

        public string FilePath { get; set; }

        public string ProjectName
        {
            get { return project.ProjectName; }
            set
            {
                // An equal name returns without raising a notification or marking the project
                // dirty.
                if (project.ProjectName == value)
                {
                    return;
                }
                project.ProjectName = value;
                RaisePropertyChanged("ProjectName");
                IsDirty = true;
            }
        }

        public int FieldBusId
        {
            get { return project.FieldBusId; }
            // This sets only the stored project's value and raises no notification; header models
            // keep the FieldBusId they were given at construction.
            set { project.FieldBusId = value; }
        }

        public bool IsInEditMode
        {
            get { return project.IsInEditMode; }
            set { project.IsInEditMode = value; }
        }

        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                // The notification is raised on every set, even when the value does not change.
                isDirty = value;
                RaisePropertyChanged("IsDirty");
            }
        }

        public bool IsGxWorks3Project
        {
            get { return isGxWorks3Project; }
            set
            {
                isGxWorks3Project = value;
                RaisePropertyChanged("IsGxWorks3Project");
            }
        }

        /// <summary>
        /// Header limit of the project's fieldbus in the system settings.
        /// </summary>
        public int MaxHeadersAllowed
        {
            // This is 0 when the settings, their fieldbus list or a fieldbus with this Id is
            // missing. For example, FieldBusId 3 with no fieldbus of Id 3 gives 0.
            get { return SystemSettings.SystemSetting?.FieldBuses?.FirstOrDefault(f => f.Id == FieldBusId)?.MaximumHeaderLimit ?? 0; }
        }

        public string InstancePassword { get; set; }

        public bool RememberPassword { get; set; }

        public SecurityUserType UserType { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Takes the current headers and modules as the new baseline. A base rack accepts only its
        /// own values, so its assembly and IO modules are accepted here.
        /// </summary>
        public void AcceptChanges()
        {
            foreach (var headerModel in HeaderCollection)
            {
                if (headerModel is BaseRackModel)
                {
                    var baseRackModel = (BaseRackModel)headerModel;
                    // The rack's modules are accepted before the rack itself.
                    foreach (var module in baseRackModel.AssemblyModules.Concat(baseRackModel.IOModuleCollection))
                    {
                        module.AcceptChanges();
                    }
                }
                headerModel.AcceptChanges();
            }
            // The new snapshot keeps the current order, so UpdateIsDirty compares against it from
            // now on.
            originalHeaderCollection = new ObservableCollection<HeaderModel>(HeaderCollection);
            IsDirty = false;
        }

        public void AddHeader(HeaderModel headerModel)
        {
            // Every add goes through HeaderCollection, so the change handler inserts the stored
            // header and links the model to this project.
            HeaderCollection.Add(headerModel);
        }

        public void AddHeader(BaseRackModel baseRackModel)
        {
            HeaderCollection.Add(baseRackModel);
        }

        public void AddBaseRack(BaseRackModel baseRackModel)
        {
            HeaderCollection.Add(baseRackModel);
        }

        public void RemoveHeader(HeaderModel headerModel)
        {
            HeaderCollection.Remove(headerModel);
        }

        public void ReplaceHeader(HeaderModel headerModel, int index)
        {
            // Setting through the indexer raises a Replace change, which swaps the stored header
            // at the same index.
            HeaderCollection[index] = headerModel;
        }

        public void ReplaceBaseRack(BaseRackModel baseRackModel, int index)
        {
            HeaderCollection[index] = baseRackModel;
        }

        /// <summary>
        /// The stored record of a header model: the rack itself for a base rack.
        /// </summary>
        private static Header StoredHeader(HeaderModel headerModel)
        {
            // For a BaseRackModel, the BaseRack it wraps is stored in the header list, not its
            // Header.
            return (headerModel is BaseRackModel) ? ((BaseRackModel)headerModel).BaseRack : headerModel.Header;
        }

        /// <summary>
        /// Applies every change of HeaderCollection to Project.Headers at the same index, and links
        /// new headers to this project.
        /// </summary>
        private void HeaderCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new item goes to NewStartingIndex + i. For example, two items added at
                    // 4 become stored headers 4 and 5, in the same order.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var headerModel = (HeaderModel)e.NewItems[i];
                        headerModel.Project = this;
                        headerModel.PropertyChanged += Header_PropertyChanged;
                        project.Headers.Insert(e.NewStartingIndex + i, StoredHeader(headerModel));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (HeaderModel headerModel in e.OldItems)
                    {
                        headerModel.PropertyChanged -= Header_PropertyChanged;
                        // Each removed item is removed at the same start index, because the stored
                        // headers after it shift down by one each time.
                        project.Headers.RemoveAt(e.OldStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Only the first old and new items are handled, for a single-item replace.
                    var oldHeaderModel = (HeaderModel)e.OldItems[0];
                    var newHeaderModel = (HeaderModel)e.NewItems[0];
                    oldHeaderModel.PropertyChanged -= Header_PropertyChanged;
                    newHeaderModel.Project = this;
                    newHeaderModel.PropertyChanged += Header_PropertyChanged;
                    project.Headers[e.NewStartingIndex] = StoredHeader(newHeaderModel);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // The stored header is moved the same way as its model: it is taken out at the
                    // old index and inserted at the new one.
                    var movedHeader = project.Headers[e.OldStartingIndex];
                    project.Headers.RemoveAt(e.OldStartingIndex);
                    project.Headers.Insert(e.NewStartingIndex, movedHeader);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a reset, the stored list is rebuilt from the current models. It is
                    // empty if HeaderCollection was cleared.
                    project.Headers.Clear();
                    project.Headers.AddRange(HeaderCollection.Select(StoredHeader));
                    break;
            }
            // The project's dirty state is recomputed after each kind of change.
            UpdateIsDirty();
        }

        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names change the project's dirty state; other property
            // changes are ignored.
            if (e.PropertyName == "IsDirty" || e.PropertyName == "IsParameterCollectionDirty")
            {
                UpdateIsDirty();
            }
        }

        /// <summary>
        /// The project is dirty while its header list differs from the accepted one or any header
        /// is dirty.
        /// </summary>
        private void UpdateIsDirty()
        {
            // The lists are compared item by item and in order. For example, moving the third
            // header to the front makes the project dirty even when no header is dirty. Moving it
            // back clears the flag again.
            IsDirty = !HeaderCollection.SequenceEqual(originalHeaderCollection) || HeaderCollection.Any(h => h.IsDirty || h.IsParameterCollectionDirty);
        }

        #endregion Methods
    }
}
