/*
 * Splash window that shows a version label, preferring the ClickOnce deployment version and
 * falling back to the executing assembly's version.
 */
#region USING DIRECTIVES
using IXRIFEN.MIO.View.Properties;
using System;
using System.Deployment.Application;
using System.Reflection;
using System.Windows;
#endregion

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        #region CONSTRUCTOR
        /// <summary>
        /// Constructor to initialize member variables
        /// </summary>
        public SplashScreen()
        {
            InitializeComponent();
            string version = string.Empty;
            try
            {
                // CurrentDeployment throws InvalidDeploymentException when the application was not
                // started through ClickOnce, which leads to the fallback below.
                version = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            catch(InvalidDeploymentException)
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            Version.Text = Properties.Resources.Version + ": " + version;
        }
        #endregion
    }
}
