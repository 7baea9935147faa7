/*
 * Event arguments that pass a single project model to event handlers.
 */
using System;
using IXRIFEN.MIO.DataControlLogic.Models;

namespace IXRIFEN.MIO.DataControl.Repositories
{
    public class ProjectEventArgs : EventArgs
    {
        public ProjectEventArgs(ProjectModel project)
        {
            Project = project;
        }

        /// <summary>
        /// Set only by the constructor; a null project is stored as given, without a check.
        /// </summary>
        public ProjectModel Project { get; private set; }
    }
}
