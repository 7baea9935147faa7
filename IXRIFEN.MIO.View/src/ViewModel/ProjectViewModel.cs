/*
 * Wraps a ProjectModel as the root tree node. The constructor builds one header view model per
 * header or base rack in the model and subscribes to each one's PropertyChanged. This keeps
 * IsOnline and OutputTestModeEnabled as "any header" aggregates. Headers added later to
 * HeaderCollection are wired by the CollectionChanged handler. For every header built or added, a
 * "LoadUserManual" message carrying its ordering code is sent. IsDirty mirrors the model's flag
 * through the model's PropertyChanged event.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;

using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControlLogic.Models;

namespace IXRIFEN.MIO.View.ViewModel
{
    public sealed class ProjectViewModel : TreeNodeViewModel
    {
        #region Field

        private ProjectModel project;

        private string offlineStatusText = string.Empty;

        private ObservableCollection<HeaderViewModel> headerCollection;

        private bool isLocked;

        private bool isOnline;

        private bool outputTestModeEnabled;

        private bool isDirty;

        private ObservableCollection<ModuleViewModel> headersAndAssemblies;

        #endregion Field

        #region ctor

        public ProjectViewModel(ProjectModel project)
        {
            this.Project = project;

            // Runs before the CollectionChanged subscription below. The Adds made while building
            // therefore do not reach that handler, which would subscribe each header a second time
            // and send "LoadUserManual" twice.
            this.BuildHeaderCollection();

            this.Project.PropertyChanged += Project_PropertyChanged;

            // BuildHeaderCollection returns early when the model has no header list. This makes
            // sure a collection exists before the handler is attached.
            if (this.HeaderCollection == null)
            {
                this.HeaderCollection = new ObservableCollection<HeaderViewModel>();
            }

            this.HeaderCollection.CollectionChanged += HeaderCollection_CollectionChanged;
        }

        #endregion ctor

        #region Properties

        public ProjectModel Project
        {
            get
            {
                return this.project;
            }

            set
            {
                Set(() => Project, ref this.project, value);
            }
        }

        public string ProjectName
        {
            get
            {
                return this.Project.ProjectName;
            }

            set
            {
                // Assigning the current name returns early, so no "ProjectName" notification is
                // raised for a no-op.
                if (this.Project.ProjectName == value)
                {
                    return;
                }
                Project.ProjectName = value;
                RaisePropertyChanged("ProjectName");
            }
        }

        public ObservableCollection<HeaderViewModel> HeaderCollection
        {
            get
            {
                return this.headerCollection;
            }

            set
            {
                Set(() => HeaderCollection, ref this.headerCollection, value);
            }
        }

        public bool OutputTestModeEnabled
        {
            get { return this.outputTestModeEnabled; }

            set
            {
                this.outputTestModeEnabled = value;
                RaisePropertyChanged("OutputTestModeEnabled");
            }
        }

        public bool IsOnline
        {
            get { return this.isOnline; }
            // Private setter: the value is only recomputed from the headers in
            // Header_PropertyChanged.
            private set
            {
                this.isOnline = value;
                RaisePropertyChanged("IsOnline");
            }
        }

        public bool IsDirty
        {
            get { return this.isDirty; }
            set
            {
                this.isDirty = value;
                RaisePropertyChanged("IsDirty");
            }
        }

        public bool IsLocked
        {
            get
            {
                return this.isLocked;
            }

            set
            {
                Set(() => IsLocked, ref this.isLocked, value);
            }
        }

        #endregion Properties

        #region Method

        private void BuildHeaderCollection()
        {
            if (this.Project.HeaderCollection == null)
            {
                return;
            }

            if (this.HeaderCollection == null)
            {
                this.HeaderCollection = new ObservableCollection<HeaderViewModel>();
            }

            foreach (HeaderModel item in project.HeaderCollection)
            {
                // Uses exact runtime type checks, so an item whose type is neither HeaderModel nor
                // BaseRackModel is skipped and gets no view model.
                if (item.GetType().Equals(typeof(HeaderModel)))
                {
                    this.HeaderCollection.Add(new HeaderViewModel(item, this));

                    // Announces the ordering code under the token "LoadUserManual" for any
                    // registered recipient.
                    MessengerInstance.Send(item.OrderingCode, "LoadUserManual");
                }
                else if (item.GetType().Equals(typeof(IXRIFEN.MIO.DataControl.Models.BaseRackModel)))
                {
                    this.HeaderCollection.Add(new BaseRackViewModel((IXRIFEN.MIO.DataControl.Models.BaseRackModel)item, this));

                    MessengerInstance.Send(((IXRIFEN.MIO.DataControl.Models.BaseRackModel)item).OrderingCode, "LoadUserManual");
                }
            }

            // Subscribes after the loop so that every header built above is covered, including
            // ones present before this call.
            foreach (HeaderViewModel header in this.HeaderCollection)
            {
                header.PropertyChanged += this.Header_PropertyChanged;
            }
        }
        
        private void HeaderCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add is handled, and only the first entry of NewItems is subscribed.
            // ObservableCollection.Add raises one item per event. Removals do not unsubscribe.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {   if (e.NewItems != null && e.NewItems.Count > 0)
                {
                    ((HeaderViewModel)e.NewItems[0]).PropertyChanged += this.Header_PropertyChanged;
                }

                MessengerInstance.Send(((HeaderViewModel)e.NewItems[0]).OrderingCode, "LoadUserManual");
            }
        }

        // check header module status&  display the status
        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e?.PropertyName == "IsOnline")
            {
                // Recomputed across all headers, not taken from the sender. For example, with two
                // headers where one is online, IsOnline stays true when the other goes offline.
                this.IsOnline = this.HeaderCollection.Any(h => h.IsOnline);
            }

            if (e?.PropertyName == "OutputTestModeEnabled")
            {
                // Same any-header rule: test mode counts as enabled while at least one header has
                // it enabled.
                this.OutputTestModeEnabled = this.HeaderCollection.Any(h => h.OutputTestModeEnabled);
            }
        }

        private void Project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e?.PropertyName == "IsDirty")
            {
                ProjectModel projectModel = (ProjectModel)sender;
                // Copies the model's flag through the IsDirty setter, which raises "IsDirty" for
                // the view.
                IsDirty = (bool)projectModel?.IsDirty;
            }
        }

        public void AcceptChanges()
        {
            // If the model raises "IsDirty" while accepting, Project_PropertyChanged updates
            // IsDirty here.
            this.Project.AcceptChanges();
        }

        #endregion Method

        /// <summary>
        /// This class never fills this collection; it is assigned from outside and raises a
        /// notification on every assignment.
        /// </summary>
        public ObservableCollection<ModuleViewModel> HeadersAndAssemblies
        {
            get { return headersAndAssemblies; }

            set 
            {
                headersAndAssemblies = value;
                RaisePropertyChanged("HeadersAndAssemblies");
            }
        }
    }
}
