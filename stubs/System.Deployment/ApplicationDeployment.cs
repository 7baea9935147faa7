// Stand-in for the ClickOnce deployment API of the .NET Framework (System.Deployment.Application), which .NET does not
// have. This program is never installed as a ClickOnce deployment, so, as the framework does for a program started
// any other way, CurrentDeployment throws InvalidDeploymentException; both callers then show the assembly version.

namespace System.Deployment.Application
{
    /// <summary>
    /// The ClickOnce deployment of the running program.
    /// </summary>
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        /// <summary>
        /// The deployment of the running program; there is none, so the access throws.
        /// </summary>
        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidDeploymentException("The application was not deployed through ClickOnce."); }
        }

        /// <summary>
        /// The version of the deployment.
        /// </summary>
        public Version CurrentVersion { get; private set; }
    }

    /// <summary>
    /// Thrown when the running program has no ClickOnce deployment.
    /// </summary>
    public class InvalidDeploymentException : SystemException
    {
        public InvalidDeploymentException(string message)
            : base(message)
        {
        }
    }
}
