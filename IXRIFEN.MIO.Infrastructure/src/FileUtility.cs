namespace IXRIFEN.MIO.Infrastructure
{
    using System;
    using System.IO;

    /// <summary>
    /// Utility class for file checking
    /// </summary>
    public class FileUtility
    {
        /// <summary>
        /// Project Path
        /// </summary>
        public static string ProjectPath = string.Empty;

        /// <summary>
        /// Check Is file exists at given path
        /// </summary>
        /// <param name="path">directory loaction</param>
        /// <param name="fileName">file name</param>
        /// <returns>true if existed</returns>
        public static bool FileExists(string path, string fileName)
        {
            // Paths and names are checked before use; the catch blocks only rethrow.
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException("path");
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException("fileName");
                }

                // The project extension is appended here, so callers pass the bare name, e.g.
                // "Plant1" becomes "Plant1.mio".
                fileName += Constants.ProjectFileExtension;
                return File.Exists(Path.Combine(path, fileName));
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// delete a particular file
        /// </summary>
        /// <param name="path">directory location</param>
        /// <param name="fileName">file name</param>
        public static void DeleteFile(string path, string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException("path");
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException("fileName");
                }

                fileName += Constants.ProjectFileExtension;
                // File.Delete does nothing when the file does not exist, but throws
                // DirectoryNotFoundException when the folder is missing.
                File.Delete(Path.Combine(path, fileName));
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (PathTooLongException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (NotSupportedException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
        }


        /// <summary>
        /// Method to Compare Version
        /// </summary>
        /// <param name="configuredVersion"> Configured Version </param>
        /// <param name="targetVersion">Target Version </param>
        /// <returns>True if the major version of the target version is greater than or equal to that of the configured version</returns>
        public static bool CompareVersion(string configuredVersion, string targetVersion)
        {
            try
            {
                // System.Version needs two to four numeric parts, so a string like "1" throws
                // ArgumentException.
                System.Version configured = new System.Version(configuredVersion);
                System.Version target = new System.Version(targetVersion);

                // Only the major parts are compared, e.g. "2.0" against "2.9" gives true and "3.1"
                // against "2.9" gives false.
                if (target.Major >= configured.Major)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Creates the file with specified content.
        /// </summary>
        /// <param name="enquiryFilePath">Complete file path. </param>
        /// <param name="content">Parameter data to be written.</param>
        public static void CreateFile(string enquiryFilePath, string content)
        {
            try
            {
                File.WriteAllText(enquiryFilePath, content);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Save Data to File
        /// </summary>
        /// <param name="configData">Config Data</param>
        /// <param name="filePath">file Path</param>
        public static void SaveData(byte[] configData, string filePath)
        {
            System.IO.FileStream fileStream = null;
            System.IO.BinaryWriter binaryWriter = null;
            try
            {
                // File.Create overwrites an existing file, which is truncated to the new data.
                fileStream = System.IO.File.Create(filePath);
                if (fileStream != null)
                {
                    binaryWriter = new System.IO.BinaryWriter(fileStream);
                    binaryWriter.Write(configData);
                    binaryWriter.Flush();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closing the BinaryWriter also closes the FileStream; if the writer was never
                // created, the stream is left open.
                if (binaryWriter != null)
                {
                    binaryWriter.Close();
                }
            }
        }

        /// <summary>
        /// read Binary file 
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <returns>binary file</returns>
        public static byte[] ReadConfigFile(string fileName)
        {
            // The whole file is read into memory at once.
            return File.ReadAllBytes(fileName);
        }
    }
}
