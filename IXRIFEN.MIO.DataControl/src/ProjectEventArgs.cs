/*
 * Carries the ProjectModel an event refers to; Project is set once by the constructor.
 */
using IXRIFEN.MIO.DataControlLogic.Models;
using System;

    public class ProjectEventArgs : EventArgs
    {
        public ProjectEventArgs(ProjectModel project)
        {
            Project = project;
        }

        public ProjectModel Project { get; private set; }
    }
