/*
 * Lists the modules of a whole project, or of one station in it, as rows of ordering code,
 * description and quantity, and exports those rows to an Excel workbook. Choosing a scope or a
 * station through the bound properties regenerates GeneratedEnquiry at once, so the rows follow
 * the latest selection. Generation collects module view models from the project's header
 * collection, groups them by ordering code and numbers the groups from 1. The save command is
 * enabled only while rows exist. It asks for a path with a Windows Forms save dialog, writes the
 * rows through C1XLBook and logs the outcome to the message repository.
 */
using C1.WPF.Excel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Forms;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class EnquiryGenerationViewModel : ViewModelBase
    {
        /// <summary>
        /// Scope choices as (id, label) pairs. GenerateEnquiry and SaveEnquiry test the ids 1
        /// (whole project) and 2 (one station) directly, so these ids must stay in step with
        /// LoadEnquiryScope.
        /// </summary>
        List<Tuple<int, string>> enquiryScope;
        readonly ProjectViewModel project;
        readonly ILogMessageRepository messageRepository;
        int selectedEnquiryScope;
        bool showModularIOStationList;
        HeaderViewModel selectedModularIOStation;
        string title = Resources.Enquiry;
        bool closeSignal;
        /// <summary>
        /// Each row is (row number, ordering code, description, quantity). GenerateEnquiry uses
        /// this field and the GeneratedEnquiry property interchangeably, since both hold the same
        /// instance.
        /// </summary>
        ObservableCollection<Tuple<int, string, string, int>> generatedEnquiry;

        public EnquiryGenerationViewModel(ProjectViewModel project, ILogMessageRepository messageRepository)
        {
            this.project = project;
            this.messageRepository = messageRepository;
            LoadEnquiryScope();

            // CanExecute compares a nullable count. While GeneratedEnquiry is null, null > 0 is
            // false, so saving stays disabled until a non-empty enquiry exists.
            SaveToFileCommand = new RelayCommand(() => SaveEnquiry(), () => GeneratedEnquiry?.Count > 0);
        }

        public string Title => title;

        public List<Tuple<int, string>> EnquiryScope => enquiryScope;

        public int SelectedEnquiryScope
        {
            get { return selectedEnquiryScope; }
            // Choosing the first scope (id 1) hides the station list and clears the station. Any
            // other id shows the list only if the project has stations; otherwise the visibility
            // is left unchanged.
            set
            {
                selectedEnquiryScope = value;
                if (enquiryScope.Count > 0)
                {
                    if (selectedEnquiryScope != enquiryScope[0].Item1)
                    {
                        if (ModularIOStationList?.Count > 0)
                        {
                            ShowModularIOStationList = true;
                        }
                    }
                    else
                    {
                        ShowModularIOStationList = false;
                        // Setting the station to null runs GenerateEnquiry through that setter, so
                        // switching to scope 1 regenerates twice: once here and once at the end of
                        // this setter.
                        SelectedModularIOStation = null;
                    }
                }
                RaisePropertyChanged("SelectedEnquiryScope");
                GenerateEnquiry();
            }
        }

        public bool ShowModularIOStationList
        {
            get { return showModularIOStationList; }
            set
            {
                showModularIOStationList = value;
                RaisePropertyChanged("ShowModularIOStationList");
            }
        }


        /// <summary>
        /// Returns a new List on each read, copied from the project's header collection, or null
        /// when there is no project.
        /// </summary>
        public List<HeaderViewModel> ModularIOStationList => project?.HeaderCollection.ToList();

        public HeaderViewModel SelectedModularIOStation
        {
            get { return selectedModularIOStation; }
            set
            {
                selectedModularIOStation = value;
                RaisePropertyChanged("SelectedModularIOStation");
                // Regenerates on every station change, null included. Under scope 2, a null
                // station leaves the enquiry empty.
                GenerateEnquiry();
            }
        }

        public bool CloseSignal
        {
            get { return closeSignal; }
            set
            {
                closeSignal = value;
                RaisePropertyChanged("CloseSignal");
            }
        }

        public ObservableCollection<Tuple<int, string, string, int>> GeneratedEnquiry
        {
            get { return generatedEnquiry; }
            set
            {
                generatedEnquiry = value;
                RaisePropertyChanged("GeneratedEnquiry");
            }
        }

        public ICommand SaveToFileCommand { get; set; }

        void LoadEnquiryScope()
        {
            // Fills the list only on the first call, with ids 1 and 2 in that order, so index 0 is
            // the project scope.
            if (enquiryScope == null)
            {
                enquiryScope = new List<Tuple<int, string>>()
                {
                    new Tuple<int, string>(1, Resources.Project),
                    new Tuple<int, string>(2, Resources.ModularIOStation)
                };
            }
        }

        void GenerateEnquiry()
        {
            try
            {
                // Clearing the existing collection keeps bound views on the same instance. A new
                // instance is created only on the first run.
                if (GeneratedEnquiry == null)
                {
                    GeneratedEnquiry = new ObservableCollection<Tuple<int, string, string, int>>();
                }
                else
                {
                    GeneratedEnquiry.Clear();
                }
                if (project != null)
                {
                    List<ModuleViewModel> modulestoQuote = new List<ModuleViewModel>();
                    int rowCount;

                    // Scope 1 adds every header first and then its children. Only the exact types
                    // are expanded: a plain HeaderViewModel adds its IO modules and a
                    // BaseRackViewModel adds the submodules of every group. Other header subtypes
                    // count only as themselves.
                    if (selectedEnquiryScope == 1 && project.HeaderCollection != null && project.HeaderCollection.Count > 0)
                    {
                        modulestoQuote.AddRange(project.HeaderCollection);
                        foreach (HeaderViewModel header in project.HeaderCollection)
                        {
                            if (header.GetType().Equals(typeof(HeaderViewModel)))
                            {
                                if (header.IOModuleCollection != null && header.IOModuleCollection.Count > 0)
                                {
                                    modulestoQuote.AddRange(header.IOModuleCollection);
                                }
                            }
                            else if (header.GetType().Equals(typeof(BaseRackViewModel)))
                            {
                                BaseRackViewModel headerModule = (BaseRackViewModel)header;
                                ModuleCollectionsViewModel assModule = headerModule.SubModulesGroups.FirstOrDefault(x => x.ModuleGroupName.Equals("Assembly Modules", StringComparison.InvariantCultureIgnoreCase));
                                foreach (ModuleCollectionsViewModel moduleGroup in headerModule.SubModulesGroups)
                                {
                                    modulestoQuote.AddRange(moduleGroup.SubModules);
                                }
                            }
                        }
                    }
                    if (selectedEnquiryScope == 2)
                    {
                        // Returning here leaves the enquiry empty, because it was cleared above.
                        if (selectedModularIOStation == null)
                        {
                            return;
                        }
                        // The station is matched by name, not by reference, with UserName read
                        // through BaseRackViewModel for racks. When names repeat, the first header
                        // in project order wins.
                        Func<HeaderViewModel, string> stationName = h => h is BaseRackViewModel rack ? rack.UserName : h.UserName;
                        HeaderViewModel selectedModularStation = project.HeaderCollection.FirstOrDefault(h => stationName(h) == stationName(selectedModularIOStation));
                        if (selectedModularStation == null)
                        {
                            return;
                        }
                        modulestoQuote.Add(selectedModularStation);
                        if (selectedModularStation.GetType().Equals(typeof(HeaderViewModel)))
                        {
                            if (selectedModularStation.IOModuleCollection != null && selectedModularStation.IOModuleCollection.Count > 0)
                            {
                                modulestoQuote.AddRange(selectedModularStation.IOModuleCollection);
                            }
                        }
                        else if (selectedModularStation.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            BaseRackViewModel header = (BaseRackViewModel)selectedModularStation;
                            ModuleCollectionsViewModel assModule = header.SubModulesGroups.FirstOrDefault(x => x.ModuleGroupName.Equals("Assembly Modules", StringComparison.InvariantCultureIgnoreCase));
                            foreach (ModuleCollectionsViewModel moduleGroup in header.SubModulesGroups)
                            {
                                modulestoQuote.AddRange(moduleGroup.SubModules);
                            }
                        }
                    }
                    // GroupBy yields one group per ordering code, in the order each code first
                    // appears. Modules with a null code form one group of their own. For modules
                    // A, B, A, the rows are (1, A, description of the first A, 2) and (2, B,
                    // description of B, 1).
                    List<IGrouping<string, ModuleViewModel>> modulesCountList = modulestoQuote.GroupBy(m => m.OrderingCode).ToList();
                    rowCount = 1;
                    foreach (IGrouping<string, ModuleViewModel> orderingCodeGroup in modulesCountList)
                    {
                        List<ModuleViewModel> moduleList = orderingCodeGroup.ToList();
                        // The description comes from the first module of the group; the
                        // descriptions of the other modules in the group are not used.
                        generatedEnquiry.Add(new Tuple<int, string, string, int>(rowCount, orderingCodeGroup.Key, moduleList[0].Description, moduleList.Count));
                        rowCount++;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        void SaveEnquiry()
        {
            try
            {
                if (project == null || GeneratedEnquiry == null)
                {
                    return;
                }
                List<CsvLine> csvLines = new List<CsvLine>();

                CsvLine header = new CsvLine();
                header.Add("No");
                header.Add("Ordering Code");
                header.Add("Description");
                header.Add("Quantity");
                csvLines.Add(header);
                foreach (Tuple<int, string, string, int> enquiryRow in GeneratedEnquiry)
                {
                    CsvLine line = new CsvLine();
                    line.Add(enquiryRow.Item1.ToString() ?? string.Empty);
                    line.Add(enquiryRow.Item2 ?? string.Empty);
                    line.Add(enquiryRow.Item3 ?? string.Empty);
                    line.Add(enquiryRow.Item4.ToString() ?? string.Empty);

                    csvLines.Add(line);
                }
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.CheckPathExists = true;
                    // The suggested name depends on the scope id: 1 gives ProjectName + "_Enquiry"
                    // and any other id gives ProjectName + "_Modular_IO_Station_Enquiry".
                    // AddExtension appends .xlsx when the chosen name has no extension.
                    saveFileDialog.FileName = selectedEnquiryScope == 1 ? project.ProjectName + "_Enquiry" : project.ProjectName + "_Modular_IO_Station_Enquiry";
                    saveFileDialog.Filter = "Text files (*.xlsx)|*.xlsx";
                    saveFileDialog.DefaultExt = ".xlsx";
                    // Cancelling writes nothing and leaves the window open. CloseSignal is raised
                    // only on the OK path.
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        C1XLBook c1XLBook = new C1XLBook();
                        // Row 0 holds the localized column titles and the enquiry rows start at
                        // row 1. Because row numbers also count from 1, enquiry row n lands in
                        // sheet row n.
                        XLSheet sheet = c1XLBook.Sheets[0];
                        int row = 0;
                        sheet[row, 0].Value = Resources.No;
                        sheet[row, 1].Value = Resources.OrderingCode;
                        sheet[row, 2].Value = Resources.Description;
                        sheet[row, 3].Value = Resources.Quantity;
                        ++row;
                        foreach (Tuple<int, string, string, int> enquiryRow in GeneratedEnquiry)
                        {
                            sheet[row, 0].Value = enquiryRow.Item1.ToString();
                            sheet[row, 1].Value = enquiryRow.Item2 ?? string.Empty;
                            sheet[row, 2].Value = enquiryRow.Item3 ?? string.Empty;
                            sheet[row, 3].Value = enquiryRow.Item4.ToString();

                            row++;
                        }
                        SaveExcel(c1XLBook, saveFileDialog.FileName);
                        CloseSignal = true;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports the outcome through the message log instead of throwing. An empty path does
        /// nothing, a successful save logs the path as information, and any exception from Save
        /// becomes a single error message, so the caller continues either way.
        /// </summary>
        private void SaveExcel(C1XLBook book, string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                book.Save(filePath);
                this.messageRepository.AddNewMessage(
                    string.Format(Resources.DataExportedToExcelAndSaved, filePath), MessageTypes.Information);
            }
            catch (Exception)
            {
                this.messageRepository.AddNewMessage(
                    Resources.ErrorOccuredWhileSavingFile, MessageTypes.Error);
            }
        }
    }
}
