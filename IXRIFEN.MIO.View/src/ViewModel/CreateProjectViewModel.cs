/*
 * Backs the new-project dialog: it offers the field buses and product series from SystemSetting,
 * preselecting the first of each, and keeps the chosen folder in
 * SystemSetting.LastProjectFilePath. CreateProject validates first, and ValidateData checks the
 * name, the folder and any existing project file. When the user agrees to replace an existing
 * project, ValidateData creates the project itself and returns false so CreateProject does not
 * create it again. On success the project is added through the project management service,
 * FileUtility.ProjectPath is set and CloseSignal asks the view to close.
 */
using IXRIFEN.MIO.DataControlLogic;
using static IXRIFEN.MIO.DataControlLogic.SystemSettings;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;
using System;
using System.Text.RegularExpressions;
using System.IO;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Project input screen viewModel
    /// </summary>
    public class CreateProjectViewModel : ViewModelBase
    {
        public CreateProjectViewModel(IMessageDialogService dialogService, ICustomDialogService customDialogService, IProjectManagementService projectManegementService)
        {
            this.dialogService = dialogService;
            this.projectManegementService = projectManegementService;
            this.customDialogService = customDialogService;

            CreateProjectCommand = new RelayCommand(CreateProject, () => true, false);

            // Either list may be null or empty; the matching selection is then left unset.
            FieldBuses = SystemSetting.FieldBuses;
            if (FieldBuses != null && FieldBuses.Length > 0)
            {
                FieldBus = FieldBuses[0];
            }

            ProductSeries = SystemSetting.ProductSeries;
            if (ProductSeries != null && ProductSeries.Length > 0)
            {
                Series = ProductSeries[0];
            }
        }

        #region Variables
        private IMessageDialogService dialogService;
        private ICustomDialogService customDialogService;
        private IProjectManagementService projectManegementService;
        private FieldBus fieldBus;
        private Series series;
        private bool closeSignal;
        /// <summary>
        /// Starts empty rather than null, so validation rejects it as an invalid name until the
        /// user types one.
        /// </summary>
        private string projectName = string.Empty;
        #endregion

        #region Properties
        public FieldBus[] FieldBuses { get; set; }

        public Series[] ProductSeries { get; set; }

        public string ProjectName
        {
            get { return projectName; }
            set { Set(() => ProjectName, ref projectName, value); }
        }

        public string ProjectFilePath
        {
            // Reads and writes the shared setting directly, so any other reader of
            // LastProjectFilePath sees the folder chosen here.
            get { return SystemSetting.LastProjectFilePath; }
            set { SystemSetting.LastProjectFilePath = value; RaisePropertyChanged("ProjectFilePath"); }
        }

        public FieldBus FieldBus
        {
            get
            {
                return fieldBus;
            }
            set { Set(() => FieldBus, ref fieldBus, value); }
        }

        public Series Series
        {
            get
            {
                return series;
            }
            set
            {
                Set(() => Series, ref series, value);
                // Choosing the series named Block IO, compared case-insensitively, resets the
                // field bus to the first in the list; other series leave it unchanged.
                if (value?.Name.ToLower() == "Block IO".ToLower())
                {
                    FieldBus = FieldBuses[0];
                }
            }
        }

        public bool CloseSignal
        {
            get { return closeSignal; }
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        public ICommand CreateProjectCommand { get; set; }
        #endregion

        private void CreateProject()
        {
            //Validate Project Name and other entry.
            if (!ValidateData())
            {
                return;
            }

            // Reached only when ValidateData returns true, which the replace path never does.
            projectManegementService.AddProjectService(ProjectName, FieldBus.Id, ProjectFilePath);
            FileUtility.ProjectPath = ProjectFilePath;
            CloseSignal = true;
        }

        private bool ValidateData()
        {
            // Name rules: 1 to 32 characters, starting with a letter, using word characters,
            // hyphen or dot, and ending with a letter, digit or an underscore not preceded by
            // hyphen or dot; e.g. Plant_1 passes, 1Plant fails the first letter, and a-_ fails the
            // ending.
            if (string.IsNullOrEmpty(ProjectName) || ProjectName.Length > 32 || !Regex.IsMatch(ProjectName, @"^(?=[a-zA-Z])[-\w.]{0,32}([a-zA-Z\d]|(?<![-.])_)$"))
            {
                customDialogService.ShowMessageBox(string.Format(Properties.Resources.InvalidEntry, Properties.Resources.ProjectName), Properties.Resources.Error, MIOMessageBoxButtons.OK);
                return false;
            }
            else if (string.IsNullOrEmpty(ProjectFilePath))
            {
                customDialogService.ShowMessageBox(Properties.Resources.SelectProjectFilePath, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                return false;
            }
            else
            {
                try
                {
                    // A missing folder and any exception while checking it are reported with the
                    // same invalid-path message.
                    if (!Directory.Exists(ProjectFilePath))
                    {
                        customDialogService.ShowMessageBox(string.Format(Properties.Resources.InvalidEntry, Properties.Resources.ProjectFilePath), Properties.Resources.Error, MIOMessageBoxButtons.OK);
                        return false;
                    }
                }
                catch (Exception)
                {
                    customDialogService.ShowMessageBox(string.Format(Properties.Resources.InvalidEntry, Properties.Resources.ProjectFilePath), Properties.Resources.Error, MIOMessageBoxButtons.OK);
                    return false;
                }
                // With an existing project file the answer decides: Yes deletes it and creates the
                // project here, No leaves the dialog open; both return false.
                if (FileUtility.FileExists(ProjectFilePath, projectName))
                {
                    var result = customDialogService.ShowMessageBox(string.Format(Properties.Resources.ProjectAlreadyExistWantToReplaceIt, projectName), Properties.Resources.Warning, MIOMessageBoxButtons.YesNo);
                    // A null result is treated like No.
                    if (result.HasValue && result.Value)
                    {
                        FileUtility.DeleteFile(ProjectFilePath, projectName);
                        this.projectManegementService.AddProjectService(ProjectName, FieldBus.Id, ProjectFilePath);
                        FileUtility.ProjectPath = ProjectFilePath;
                        CloseSignal = true;
                    }
                    return false;
                }
            }
            if (string.IsNullOrEmpty(ProjectFilePath))
            {
                customDialogService.ShowMessageBox(Properties.Resources.PleaseSelectProjectLocation, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                return false;
            }
            // Rejects a missing field bus, which happens when the settings list none.
            if (this.FieldBus == null)
            {
                customDialogService.ShowMessageBox(Properties.Resources.PleaseSelectProjectFieldBus, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                return false;
            }
            return true;
        }
    }
}
