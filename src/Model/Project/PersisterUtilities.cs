/*
 * Keeps the path and file routines for saved projects, user audio clips and preview images in one
 * static class, reading and writing JSON through IOUtil and Newtonsoft.Json. A static flag set by
 * DetermineWritablePaths decides whether projects, media and documents go under the user's
 * Documents and Pictures folders or under the app's persistent data folder, so it has to run
 * before the path getters and UpgradeOldProjects. Each project file is named by its Guid and has a
 * sibling folder of the same Guid holding previews and clip data. The readers log failures and
 * return null; the two writers let exceptions through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Model;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Managers;
using System.Xml.Serialization;

namespace Model.Project
{
    public static class PersisterUtilities
    {
        /// <summary>
        ///     Project File Extension
        /// </summary>
        public const string ProjectExtension = ".proj";

        public const string UserClipExtension = ".json";
        
        public const string UserClipDataExtension = ".clipdata";

        /// <summary>
        ///     Default Project Name
        /// </summary>
        public const string DefaultProjectName = "Default";

        /// <summary>
        ///     Default Project File
        /// </summary>
        public const string DefaultProjectStreamingAsset = "/Default.proj";

        /// <summary>
        /// Starts true, so until DetermineWritablePaths runs, every path getter assumes the user
        /// Documents and Pictures folders can be written.
        /// </summary>
        private static bool userFoldersWritable = true;

        /// <summary>
        /// Moves project files from the old flat location into the current save folder, renaming
        /// each to its Guid. For example, '&lt;persistent&gt;/Foo.proj' with Id g becomes
        /// '&lt;Documents&gt;/WeDo/Projects/g.proj', and the folder 'Foo/' becomes 'g/'.
        /// </summary>
        public static void UpgradeOldProjects()
        {
            // When the folders are not writable, ApplicationProjectSavePath falls back to the same
            // persistent data folder the old files are in, so there is nothing to move.
            if (!userFoldersWritable)
            {
                Debug.Log("Skipping the upgrade of old projects: user domain storage folders are not writable");
                return;
            }

            try
            {
                string appSaveLocation = V1_0_AND_V1_1_ApplicationProjectSavePath();
                string[] fileLocations = IOUtil.Directory.GetFiles(appSaveLocation, "*.proj");

                foreach (string fileLocation in fileLocations)
                {                   
                    // Only a file that deserializes into a Project can be moved, because its Guid
                    // gives the new name.
                    Project p = LoadProjectFile(fileLocation);
                    if (p != null)
                    {
                        string oldLocation = fileLocation;
                        string newLocation = ApplicationProjectSavePath() + p.Id + ProjectExtension;
                        // Skips a file already at its target and never overwrites an existing
                        // project with the same Id, so running the upgrade again does no harm.
                        if(oldLocation != newLocation && !IOUtil.File.Exists(newLocation))
                        {
                            Debug.Log("Moving project file from " + oldLocation + " to " + newLocation);
                            IOUtil.File.Move(oldLocation, newLocation);

                            // The data folder sits beside the file, with the extension swapped for
                            // a slash: 'Foo.proj' pairs with 'Foo/'. It moves only when the target
                            // folder is absent and the old one exists.
                            string oldFolder = fileLocation.Replace(ProjectExtension, "/");
                            string newFolder = ApplicationProjectSavePath() + p.Id + "/";
                            if(!IOUtil.Directory.Exists(newFolder) && IOUtil.Directory.Exists(oldFolder))
                            {
                                Debug.Log("Moving project folder from " + oldFolder + " to " + newFolder);
                                IOUtil.Directory.Move(oldFolder, newFolder);
                            }
                        }
                    }
                    else if (!IOUtil.File.Exists(fileLocation)) // a file that can't be read stays; a folder whose file is gone is no longer needed
                    {
                        if(IOUtil.File.Exists(fileLocation))
                        {
                            IOUtil.File.Delete(fileLocation);
                        }
                        string oldFolder = fileLocation.Replace(ProjectExtension, "/");
                        if(IOUtil.Directory.Exists(oldFolder))
                        {
                            IOUtil.Directory.DirectoryDelete(oldFolder);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // One failing file ends the whole loop, so later files stay where they are until
                // the next run.
                Debug.LogError("Project upgrade Failed: " + e);
            }
        }

        public static string GetDefaultProjectFilePath()
        {
            // On Android this first copies the asset out of the package; see
            // GetFileFromStreamingAssets.
            return GetFileFromStreamingAssets (DefaultProjectStreamingAsset);
        }
        /// <summary>
        /// Gets the Default project StreamingAssets directory
        /// </summary>
        /// <returns>The directory Path</returns>
        public static string GetDefaultProjectDataPath()
        {
            return Application.streamingAssetsPath + "/Default/";
        }

        public static string V1_0_AND_V1_1_ApplicationProjectSavePath()
        {
            // The old save location, where project files sat directly in the persistent data
            // folder.
            return Application.persistentDataPath + "/";
        }

        /// <summary>
        /// Gets the saved project location on the device
        /// </summary>
        /// <returns>The projects files directory path.</returns>
        public static string ApplicationProjectSavePath()
        {
            // Both choices end in a slash, because callers append file names directly. The folder
            // is created on first use, so the returned path can be written at once.
            var directory = userFoldersWritable
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/WeDo/Projects/"
                : V1_0_AND_V1_1_ApplicationProjectSavePath();
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }

        public static string GetProjectCanvasLobbyPreviewPath(Guid projectID)
        {
            return GetProjectDataDirectoryPath(projectID) + "LobbyPreview.jpg";
        }

        public static string GetMediaStorageLocation()
        {
            // The fallback is the current project's save path read from AppManager.Instance, not
            // the persistent data root.
            string path = userFoldersWritable
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/WeDo/"
                : AppManager.Instance.CurrentProjectSavePath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetDocumentStorageLocation()
        {
            // Same rule as GetMediaStorageLocation, but under Documents instead of Pictures.
            string path = userFoldersWritable
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/WeDo/"
                : AppManager.Instance.CurrentProjectSavePath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Gets the location of the SDT preview image of a project
        /// </summary>
        /// <returns>The SDT preview image path.</returns>
        /// <param name="projectID">Project UUID</param>
        public static string GetProjectSDTLobbyPreviewPath(Guid projectID)
        {
            return GetProjectDataDirectoryPath(projectID) + "SDTPreview.jpg";
        }

        public static string GetUserClipPathForProjectID(Guid projectID)
        {
            return GetProjectDataDirectoryPath(projectID) + "UserClip.json";
        }

        public static string GetUserClipDataPathForProjectID(Guid projectID)
        {
            return GetProjectDataDirectoryPath(projectID) + "UserClip.clipdata";
        }

        public static string GetProjectFilePath (Guid projectID)
        {
            string directory = PersisterUtilities.ApplicationProjectSavePath ();
            // Gives '<save folder><guid>.proj', with the Guid in its default hyphenated form.
            return directory + projectID + PersisterUtilities.ProjectExtension;
        }

        public static Project LoadProjectFile (string projectFilePath)
        {
            // Returns null when the file is missing or is not valid Project JSON.
            return PersisterUtilities.ReadFromJsonFile<Project>(projectFilePath);
        }

        public static Project LoadProjectFile(System.Guid id)
        {
            return ReadFromJsonFile<Project>(GetProjectFilePath(id));
        }
        
        public static void SaveProjectFile(Project project)
        {
            // Overwrites any existing file for this Id; serialization and disk errors are not
            // caught here.
            WriteToJsonFile<Project>(GetProjectFilePath(project.Id), project);
        }

        public static string GetProjectDataDirectoryPath(System.Guid projectID, bool relative = false)
        {
            // With relative set to true, only '<guid>/' is returned.
            string relativeURL = string.Format("{0}/", projectID);
            string directory = PersisterUtilities.ApplicationProjectSavePath();
            string url = directory + relativeURL;
            // The folder is created even for a relative request, so the preview and clip paths
            // built on this can be written without a separate check.
            IOUtil.Directory.CreateDirectory(url);
			return relative ? relativeURL : url;
        }

        public static void WriteSamplesToBinaryFile(string filePath, float[] objectToWrite)
        {
            // Despite the name, the samples are written as UTF-8 text, one float per line,
            // formatted with the current culture, which float.Parse expects when reading back.
            string directoryPath = Path.GetDirectoryName(filePath);
            IOUtil.Directory.CreateDirectory(directoryPath);
            using (StreamWriter outputFile = new StreamWriter(IOUtil.File.Open(filePath), Encoding.UTF8))
            {
                foreach(float f in objectToWrite)
                {
					outputFile.WriteLine(f);
                }
            }
        }

        public static float[] ReadSamplesFromBinaryFile(string filePath)
        {
			try 
			{
				List<float> samples = new List<float>();
				using (StreamReader inputFile = new StreamReader(IOUtil.File.OpenRead(filePath), Encoding.UTF8))
				{
					// Peek returns -1 at the end of the stream, so an empty file gives an empty
					// array rather than an error.
					while (inputFile.Peek() >= 0)
					{
						samples.Add(float.Parse(inputFile.ReadLine()));
					}
				}
				return samples.ToArray();
			} 
			catch(Exception e)
			{
				Debug.LogError("Primary Couldnt read file at " + filePath + " " + e.ToString());
			}
			// if we couldnt do it the nice way, lets do it the old way
			try
			{
				// This second path reads a float[] serialized with BinaryFormatter, and it is
				// tried only after the text parse throws.
				Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");
				using (Stream openFileStream = new FileStream(filePath, FileMode.Open))
				{
					BinaryFormatter deserializer = new BinaryFormatter();
					// The binder limits the stream to float[]; any other type throws and ends in
					// the null return.
					deserializer.Binder = new FloatArrayBinder();
					float[] data = (float[])deserializer.Deserialize(openFileStream);
					return data;
				} 	
			}
			catch(Exception e)
			{
				Debug.LogError("Secondary Couldnt read file at " + filePath + " " + e.ToString());
			}
            // Reached only when both the text and the binary read have failed.
            return null;
        }

        public static T ReadFromJsonFile<T>(string filePath) where T : class
        {
            try {
                if (IOUtil.File.Exists(filePath))
                {
                    string content = IOUtil.File.ReadAllText(filePath, Encoding.UTF8);

                    // A missing file or a parse error logs and returns null.
                    return JsonConvert.DeserializeObject<T>(content);
                }
                else
                {
                    Debug.LogError("File not found at " + filePath);
                }
            } catch (Exception e) {
                Debug.LogError("Couldnt read file at " + filePath + " " + e.ToString());
            }
            return null;
        }

        public static T ReadFromJsonString<T>(string jsonString) where T : class
        {
            try {
                // Null or empty input logs and returns null without calling the deserializer.
                if (!String.IsNullOrEmpty(jsonString))
                {
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
                else
                {
                    Debug.LogError("The string is empty");
                }
            } catch (Exception e) {
                Debug.LogError("Couldnt read from stirng " + e.ToString());
            }
            return null;
        }

        public static void WriteToJsonFile<T>(string filePath, T objectToWrite)
        {
            string directoryPath = Path.GetDirectoryName(filePath);
            // Creates the parent folder, so the first save into a new project folder succeeds.
            IOUtil.Directory.CreateDirectory(directoryPath);

            string content = JsonConvert.SerializeObject(objectToWrite);
            IOUtil.File.WriteAllText(filePath, content);
        }

        private static string GetFileFromStreamingAssets(string path)
        {
            string filePath = Application.streamingAssetsPath + path;
            string result = string.Empty;
            // Android streaming assets are packed inside the app and can't be opened as a plain
            // path. So the bytes are fetched with WWW and copied to a file in persistent data, and
            // that file's path is returned instead.
            if (Application.platform == RuntimePlatform.Android)
            {
                // Android
                WWW reader = new WWW(filePath);
                // Blocks the calling thread until the download finishes.
                while (!reader.isDone)
                {
                }

                string newPath = Application.persistentDataPath + "/wedo";

                // The copy always goes to the same file name, so each call overwrites the previous
                // copy.
                IOUtil.File.WriteAllBytes(newPath, reader.bytes);
                result = newPath;
            }
            else
            {
                result = filePath;
            }

            return result;
        }

        public static void DetermineWritablePaths()
        {
            // Both folders must pass. If either fails, projects, media and documents all fall back
            // together.
            userFoldersWritable = CheckFolderWritable(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) &&
                                  CheckFolderWritable(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));

            Debug.Log(userFoldersWritable ? "User domain storage folders are writable" : "Falling back to app-specific data folder for persistence!");
        }

        private static bool CheckFolderWritable(string folderPath)
        {
            try
            {
                // A random name avoids touching an existing file, and the test file is deleted
                // again on success.
                string filePath = Path.Combine(folderPath, "WeDo_" + Path.GetRandomFileName() + ".test");
                IOUtil.File.WriteAllText(filePath, "test");
                if (!IOUtil.File.Exists(filePath))
                {
                    throw new Exception("couldn't create test file");
                }

                IOUtil.File.Delete(filePath);
            }
            catch (Exception e)
            {
                Debug.Log(string.Format("Folder '{0}' is NOT writable: {1}", folderPath, e.Message));
                return false;
            }

            Debug.Log(string.Format("Folder '{0}' is writable", folderPath));
            return true;
        }

        /// <summary>
        /// Used only by the fallback sample reader; it allows float[] and rejects every other type
        /// name.
        /// </summary>
        private sealed class FloatArrayBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(float[]).FullName)
                {
                    return typeof(float[]);
                }
                throw new SerializationException("Unexpected type in sample file: " + typeName);
            }
        }
    }

    /// <summary>
    /// Holds a recorded clip's samples and format together with its trim window. Public fields and
    /// a parameterless constructor let a serializer fill it.
    /// </summary>
    [Serializable]
    public class SerializedUserClip
    {
        public float[] Samples;
        public int Frequency;
        public int Channels;
        public float ClipBeginTime;
        public float ClipEndTime;
        
        public SerializedUserClip(){
        }
        
        /// <summary>
        /// Channels comes before frequency in the parameter list, the reverse of the field order.
        /// </summary>
        public SerializedUserClip(float[] samples, int channels, int frequency, float clipBeginTime, float clipEndTime)
        {
            Samples = samples;
            Frequency = frequency;
            Channels = channels;
            ClipBeginTime = clipBeginTime;
            ClipEndTime = clipEndTime;
        }
    }
}
