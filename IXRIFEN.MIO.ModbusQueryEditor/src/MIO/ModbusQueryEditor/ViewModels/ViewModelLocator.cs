/*
 * Sets SimpleIoc as the service locator once, in the static constructor, by registering the slave
 * device operation service, the dialog service and the four view models. Each view model is then
 * exposed through a property that resolves it from the container. Because SimpleIoc caches the
 * default instance, every binding gets the same view model, so its messenger registrations happen
 * only once.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using IXRIFEN.MIO.ModbusQueryEditor.Core;
using IXRIFEN.MIO.ModbusQueryEditor.Services;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public class ViewModelLocator
    {
        #region ViewModelLocator Constructor

        static ViewModelLocator()
        {
            // The static constructor runs before any property is read, so the provider is always
            // set before the first GetInstance call.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Register all view models using SimpleIOC
            SimpleIoc.Default.Register<ISlaveDeviceOperationService, SlaveDeviceOperationService>();
            // SimpleIoc builds the view models through their constructors and resolves each
            // constructor parameter from these registrations.
            SimpleIoc.Default.Register<ModbusQueryEditorViewModel>();
            SimpleIoc.Default.Register<SlaveDevicesViewModel>();
            SimpleIoc.Default.Register<ModbusQueriesViewModel>();
            SimpleIoc.Default.Register<SettingViewModel>();
            SimpleIoc.Default.Register<ICustomDialogService, CustomDialogService>();
        }

        #endregion ViewModelLocator Constructor

        #region ViewModelLocator Properties

        public ModbusQueryEditorViewModel ModbusQueryEditorViewModel
        {
            get
            {
                // Returns the cached default instance, so views that bind here share one view
                // model.
                return ServiceLocator.Current.GetInstance<ModbusQueryEditorViewModel>();
            }
        }

        public SlaveDevicesViewModel SlaveDevicesViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SlaveDevicesViewModel>();
            }
        }

        public ModbusQueriesViewModel ModbusQueriesViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ModbusQueriesViewModel>();
            }
        }

        public SettingViewModel SettingViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SettingViewModel>();
            }
        }
        #endregion ViewModelLocator Properties
    }
}
