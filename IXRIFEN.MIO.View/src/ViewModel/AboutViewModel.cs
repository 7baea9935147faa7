/*
 * Backs an About dialog. The constructor builds the displayed version text from a resource format
 * string and wires an OK command that ends the dialog by setting flags rather than touching a
 * window. Each property setter raises change notification under its own name on every assignment,
 * so a view bound to DialogResult and CloseSignal reacts when OK runs. About is never assigned
 * here and stays null until someone sets it.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows;
using IXRIFEN.MIO.View.Services;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.View.Properties;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        #region Field
        private bool closeSignal;
        private string version;
        private bool? dialogResult;
        private string about;
        #endregion Field
        public AboutViewModel(string version)
        {
            // The resource string supplies the wording, and the passed version fills its
            // placeholder {0}. The stored text is therefore already formatted, not the raw
            // version.
            this.version = string.Format(Resources.AboutVersion, version);
            OkCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
            {
                // DialogResult is set before CloseSignal, so a listener reacting to the close flag
                // already sees the true result.
                DialogResult = true;
                CloseSignal = true;
            });
        }
        #region Properties
        public ICommand OkCommand { get; set; }
        public bool CloseSignal
        {
            get
            {
                return closeSignal;
            }
            set
            {
                closeSignal = value;
                // Notification is raised even when the new value equals the old one.
                RaisePropertyChanged("CloseSignal");
            }
        }
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                RaisePropertyChanged("Version");
            }
        }
        public bool? DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }
        public string About
        {
            get
            {
                return about;
            }
            set
            {
                about = value;
                RaisePropertyChanged("About");
            }
        }

        #endregion Properties
    }
}
