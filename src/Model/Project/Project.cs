/*
 * Serializable project record that PersisterUtilities saves as JSON in a file named by Id, holding
 * its name, dates, canvas JSON and documentation-tool state.
 */
using System;

namespace Model.Project
{
    [Serializable]
    public class Project
    {
        public string Name;
        public Guid Id;
        public DateTime CreationDate;
        public DateTime LastOpenDate;
        public string CanvasJson;
        public string StudentDocumentationToolProject = null;
        public bool SDTLockedState = false;

        public Project ()
        {
        }

        /// <summary>
        /// CanvasJson is not set here and stays null until assigned.
        /// </summary>
        public Project (string name, Guid id, DateTime creationDate, DateTime lastOpenTime, string studentDocumentationToolProject, bool sDTLockedState)
        {
            this.Name = name;
            this.Id = id;
            this.CreationDate = creationDate;
            this.LastOpenDate = lastOpenTime;
            this.StudentDocumentationToolProject = studentDocumentationToolProject;
            this.SDTLockedState = sDTLockedState;
        }
    }
}
