using System;
using System.IO;

using System.Runtime.Serialization;
using System.Xml;

namespace IXRIFEN.MIO.DataControlLogic.Model
{
    /// <summary>
    /// extension method class for serialization
    /// </summary>
    public static class SerializeExtensions
    {
        /// <summary>
        /// Add serialize method operation to any of object
        /// </summary>
        /// <typeparam name="T">Object type argument</typeparam>
        /// <param name="data">instance of object type t</param>
        /// <param name="path">serialization destination</param>
        /// <exception cref="ArgumentNullException">thrown when path is null</exception>
        public static void Serialize<T>(this T data, string path)
        {
            // A null or empty path is rejected before any file is created, so no empty output file
            // is left behind.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            try
            {
                // Tab indentation only affects layout; a reader of the file sees the same data
                // with or without it.
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                using (var outFile = XmlWriter.Create(path, settings))
                {
                    // The dictionary writer wraps the XmlWriter, so disposing it first and then
                    // the outer writer flushes the file in order.
                    using (var writer = XmlDictionaryWriter.CreateDictionaryWriter(outFile))
                    {
                        // Writing uses DataContractSerializer, while both DeSerialize overloads
                        // read with XmlSerializer, so a type must be readable by both for a saved
                        // file to load back.
                        var serializer = new DataContractSerializer(typeof(T));
                        serializer.WriteObject(writer, data);
                    }
                }
            }
            catch (ArgumentNullException)
            {

                // Every catch block only rethrows, so callers see the original exception and stack
                // unchanged.
                throw;
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (InvalidDataContractException)
            {
                throw;
            }
            catch (SerializationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// Deserialization from a file stream
        /// </summary>
        /// <typeparam name="T">Object type argument</typeparam>
        /// <param name="fileStreamObject">source file stream object</param>
        /// <returns>instance of object type</returns>
        public static T DeSerialize<T>(FileStream fileStreamObject)
        {
            try
            {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException.
                var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                T result = (T)deserializer.Deserialize(fileStreamObject);
                // The stream is closed here only on success; on an exception it stays open for the
                // caller to dispose.
                fileStreamObject.Close();
                return result;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deserialization from a file path
        /// </summary>
        /// <typeparam name="T">Object type argument</typeparam>
        /// <param name="path">relative/absolute path</param>
        /// <returns>instance of object type</returns>
        public static T DeSerialize<T>(this string path)
        {
            try
            {
                // FileMode.Open throws FileNotFoundException when the file is missing; nothing is
                // created.
                using (FileStream fileStreamObject = new FileStream(path, FileMode.Open))
                {
                    // The inner overload closes the stream and this using block disposes it again,
                    // which a FileStream tolerates.
                    return DeSerialize<T>(fileStreamObject);
                }
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentOutOfRangeException)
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
            catch (FileNotFoundException)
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
            catch (System.Security.SecurityException)
            {
                throw;
            }

        }

        /// <summary>
        /// Deserialization of a file written by <see cref="Serialize{T}(T, string)"/>
        /// </summary>
        /// <typeparam name="T">Object type argument</typeparam>
        /// <param name="path">relative/absolute path</param>
        /// <returns>instance of object type</returns>
        public static T ReadObject<T>(string path)
        {
            using (var reader = XmlReader.Create(path))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }
    }
}
