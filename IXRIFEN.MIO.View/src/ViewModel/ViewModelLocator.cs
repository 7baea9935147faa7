/*
 * Fills the SimpleIoc default container with the application's services and view models, and
 * points the common service locator at that container. Each property then resolves one view model
 * through ServiceLocator.Current. Each interface is mapped to one implementation, so a view
 * model's constructor parameters can be resolved from the same container. The static constructor
 * must finish before any property is read; C# ensures this, since it runs before the first
 * instance of the class is created.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Help;
using IXRIFEN.MIO.View.Image;
using IXRIFEN.MIO.View.Manuals;
using IXRIFEN.MIO.View.Parameters;
using IXRIFEN.MIO.View.ProcessData;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.ToolBar;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.MIO.View.ViewModels;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Gives views their view models through the common service locator. App.xaml declares it as
    /// the resource "Locator", so the registrations are made before the application starts. Each
    /// view model is created when it is first asked for, and every view gets the same instance.
    /// </summary>
    public class ViewModelLocator
    {
        #region ViewModelLocator Constructor

        /// <summary>
        /// Runs once per application domain, before the XAML resource's instance exists, so every
        /// registration is in place before a binding reads a property.
        /// </summary>
        static ViewModelLocator()
        {
            // ServiceLocator.Current asks this provider each time it is read, so all the
            // properties below resolve from SimpleIoc.Default; this line must run before any of
            // them is used.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Each interface maps to one implementation, created on first request and shared with
            // every view model whose constructor asks for that interface.
            SimpleIoc.Default.Register<ILogger, MIOLogger>();
            SimpleIoc.Default.Register<ILogMessageRepository, LogMessageRepository>();
            SimpleIoc.Default.Register<IProjectRepository, ProjectRepository>();
            SimpleIoc.Default.Register<IProjectManagementService, ProjectManagementService>();
            SimpleIoc.Default.Register<IOnlineOperationsService, OnlineOperationsService>();
            SimpleIoc.Default.Register<IOfflineOperationsService, OfflineOperationsService>();
            SimpleIoc.Default.Register<ICustomDialogService, CustomDialogService>();
            SimpleIoc.Default.Register<IMessageDialogService, MessageDialogService>();

            // Register all view models using SimpleIOC; the project organiser is the one instance
            // that all the others are handed.
            SimpleIoc.Default.Register<ProjectOrganiserViewModel>();
            // Registering a concrete type with no interface keys it under its own type. Nothing is
            // created here, so registration order does not matter; dependencies are looked up only
            // when an instance is first requested.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<ToolBarViewModel>();
            SimpleIoc.Default.Register<ParameterTabViewModel>();
            SimpleIoc.Default.Register<ProcessDataViewModel>();
            SimpleIoc.Default.Register<ImageViewModel>();
            SimpleIoc.Default.Register<HelpViewModel>();
            SimpleIoc.Default.Register<ManualsViewModel>();
            SimpleIoc.Default.Register<MessagesViewModel>();
            // The calibration view models are cached like the rest, so reopening a calibration
            // window gets back the same instance, with whatever state it was left in.
            SimpleIoc.Default.Register<LoadCellUserCalibrationViewModel>();
            SimpleIoc.Default.Register<LoadCellFactoryCalibrationViewModel>();
            SimpleIoc.Default.Register<LoadCellHardwareCalibrationViewModel>();
            SimpleIoc.Default.Register<LoadCellInputModuleCalibrationViewModel>();
        }

        #endregion ViewModelLocator Constructor

        #region ViewModelLocator Properties

        public MainViewModel Main
        {
            // GetInstance without a key returns the cached default instance, creating it on the
            // first call with its constructor parameters taken from the container.
            get { return ServiceLocator.Current.GetInstance<MainViewModel>(); }
        }

        public ToolBarViewModel ToolBar
        {
            get { return ServiceLocator.Current.GetInstance<ToolBarViewModel>(); }
        }

        public ProjectOrganiserViewModel ProjectOrganiser
        {
            get { return ServiceLocator.Current.GetInstance<ProjectOrganiserViewModel>(); }
        }

        public ParameterTabViewModel ParameterTab
        {
            get { return ServiceLocator.Current.GetInstance<ParameterTabViewModel>(); }
        }

        public ProcessDataViewModel ProcessData
        {
            get { return ServiceLocator.Current.GetInstance<ProcessDataViewModel>(); }
        }

        public ImageViewModel Image
        {
            get { return ServiceLocator.Current.GetInstance<ImageViewModel>(); }
        }

        public HelpViewModel Help
        {
            get { return ServiceLocator.Current.GetInstance<HelpViewModel>(); }
        }

        public ManualsViewModel Manuals
        {
            get { return ServiceLocator.Current.GetInstance<ManualsViewModel>(); }
        }

        public MessagesViewModel Messages
        {
            get { return ServiceLocator.Current.GetInstance<MessagesViewModel>(); }
        }

        public LoadCellUserCalibrationViewModel LoadCellUserCalibration
        {
            get { return ServiceLocator.Current.GetInstance<LoadCellUserCalibrationViewModel>(); }
        }

        public LoadCellFactoryCalibrationViewModel LoadCellFactoryCalibration
        {
            get { return ServiceLocator.Current.GetInstance<LoadCellFactoryCalibrationViewModel>(); }
        }

        public LoadCellHardwareCalibrationViewModel LoadCellHardwareCalibration
        {
            get { return ServiceLocator.Current.GetInstance<LoadCellHardwareCalibrationViewModel>(); }
        }

        public LoadCellInputModuleCalibrationViewModel LoadCellInputModuleCalibration
        {
            get { return ServiceLocator.Current.GetInstance<LoadCellInputModuleCalibrationViewModel>(); }
        }

        #endregion ViewModelLocator Properties
    }
}
