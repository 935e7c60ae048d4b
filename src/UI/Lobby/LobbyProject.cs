/*
 * Represents one project tile in the lobby, identified by a project ID. Setting that ID loads the
 * project file and fills in the title and date. The name is read from the project file on each
 * request, and a rename is saved straight back to it. Loading, deleting and duplicating are passed
 * to the lobby manager. On destruction, the tile frees the preview textures it holds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using UI;
using Model.Project;
using Consts = UI.Consts;

namespace UI.Lobby
{
    public class LobbyProject : MonoBehaviour
    {
        public LobbyProjectTitle Title;
        public Text Date;
        public RawImage CanvasPreview;
        public RawImage SDTPreview;
        public AspectRatioFitter CanvasAspectRatioFitter;
        public AspectRatioFitter SDTAspectRatioFitter;

        /// <summary>
        /// Kept only as an identifier; project data is reloaded from disk whenever it is needed.
        /// </summary>
        private Guid projectID;

        #region properties
        public string Name
        {
            get
            {
                // Every read loads the project file again, so the name always reflects what is
                // stored on disk.
                return PersisterUtilities.LoadProjectFile(projectID).Name;
            }
        }

        public Guid ProjectID
        {
            get
            {
                return this.projectID;
            }
            set
            {
                // The ID must be stored before loading, because the load and SetProjectDate both
                // read this field.
                this.projectID = value;
                var project = PersisterUtilities.LoadProjectFile(projectID);
                Title.SetTitle (project.Name);
                SetProjectDate ();
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Passing false replaces the date label with the project ID; LobbyProjectButton does this
        /// while a long press is active.
        /// </summary>
        public void SetProjectDate(bool date = true)
        {
            if (date)
            {
                var project = PersisterUtilities.LoadProjectFile(projectID);
                Title.SetTitle (project.Name);
                // The date is formatted as year-month-day, for example 2-digit month and day after
                // a 4-digit year.
                Date.text = string.Format("{0:yyyy-MM-dd}", project.LastOpenDate);
            }
            else
            {
                Date.text = projectID.ToString();
            }
        }

        public void UpdateName(string value)
        {
            AnalyticsLogger.Instance.LogApplicationEvent ("Project renamed");
            // Load, modify and save in sequence, so only the name changes and the project's other
            // stored fields are written back as loaded.
            var project = PersisterUtilities.LoadProjectFile (projectID);
            project.Name = value;
            PersisterUtilities.SaveProjectFile (project);
        }

        public void LoadProject()
        {
            LobbyManager.Instance.LoadProject(ProjectID);
        }

        public void DeleteProject(LobbyProjectButton projectButton)
        {
            LobbyManager.Instance.DeleteProject (this, projectButton);
        }

        public void DuplicateProject()
        {
            AnalyticsLogger.Instance.LogApplicationEvent ("Project duplicated");
            // The project file path and its data directory are both passed so the manager can copy
            // the whole project.
            LobbyManager.Instance.DuplicateProject (false, PersisterUtilities.GetProjectFilePath(ProjectID), PersisterUtilities.GetProjectDataDirectoryPath(ProjectID));
        }
        #endregion

        public void OnDestroy()
        {
            // The preview textures are destroyed explicitly and the references cleared, so the
            // textures do not outlive the tile.
            if (CanvasPreview && CanvasPreview.texture) {
                Destroy (CanvasPreview.texture);
                CanvasPreview.texture = null;
            }
            if (SDTPreview && SDTPreview.texture) {
                Destroy (SDTPreview.texture);
                SDTPreview.texture = null;
            }
        }
    }
}
