using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// Provides utility functions for working with files and file paths.
    /// </summary>
    public sealed class FileUtility
    {

        private FileUtility()
        {
        }

        /// <summary>
        /// Append a relative path on to a URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="relativePath">The relative path to append to the URI.</param>
        /// <returns>The new URI.</returns>
        public static Uri AppendToUri(Uri uri, string relativePath)
        {
            if (null == uri)
            {
                throw new ArgumentNullException("uri");
            }

            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentNullException("fileName");
            }

            char[] slashChars = { '/', '\\' };
            // Host-based URIs (http, ftp, and the like) get forward slashes; UNC and local paths
            // go through Path.Combine instead.
            if ((UriHostNameType.Basic != uri.HostNameType) && !uri.IsUnc)
            {
                // Escape any trailing slashes before appending any file or folder.
                return new Uri(String.Concat(uri.GetLeftPart(UriPartial.Path).TrimEnd(slashChars), '/', relativePath.Trim(slashChars).Replace('\\', '/')));
            }

            // For UNC, just turn it to a file path and use that.
            return new Uri(Path.Combine(uri.LocalPath, relativePath.Trim(slashChars).Replace('/', '\\')));
        }

        /// <summary>
        /// Copies a file, retrying when the copy fails and overwriting is allowed.
        /// </summary>
        /// <param name="sourceFileName">Source file.</param>
        /// <param name="destFileName">Destination file.</param>
        /// <param name="overwrite">Whether an existing destination file may be overwritten.</param>
        public static void CopyFileSafe(string sourceFileName, string destFileName, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourceFileName))
            {
                throw new ArgumentNullException("sourceFileName");
            }

            if (string.IsNullOrEmpty(destFileName))
            {
                throw new ArgumentNullException("destFileName");
            }

            // Clearing the attributes lets a read-only destination be overwritten.
            if (overwrite && File.Exists(destFileName))
            {
                File.SetAttributes(destFileName, FileAttributes.Normal); // force the destination to update
            }

            // try the copy hard to workaround weird copy issues where copy returns but the file clearly isn't there yet
            for (int tries = 0; tries < 10; ++tries)
            {
                try
                {
                    File.Copy(sourceFileName, destFileName, overwrite);
                }
                catch (FileNotFoundException)
                {
                    throw;
                }
                catch (Exception)
                {
                    if (!overwrite)
                    {
                        throw;
                    }

                    if (9 == tries) // last time, re-throw
                    {
                        throw;
                    }

                    Thread.Sleep(1000); // be sure other threads are not holding handles to the directory
                    continue;
                }

                // success, don't try again.
                break;
            }
        }

        /// <summary>
        /// Creates a folder without throwing.
        /// </summary>
        /// <param name="folder">Folder to create.</param>
        public static void CreateFolderSafe(string folder)
        {
            if (!String.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Deletes a file without warning about it not existing, or about the directory not existing.
        /// </summary>
        /// <param name="fileName">File to delete.</param>
        /// <param name="force">Force files and folders to delete even if ACLs dont' allow the process to do so.</param>
        public static void DeleteFileSafe(string fileName, bool force)
        {
            string[] files = null;
            string directoryName = null;

            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            // The call to Path.GetFileName will clean out any malicious user provided
            // folders or other strings that are screwing up the request (x:, y:, \\). Then
            // we'll do a safe search for all the files that match the criteria and end up
            // with either a collection of the matched files (likely a collection of a single
            // file) or an empty collection. Then we delete each of the files in that
            // collection.

            try
            {
                directoryName = Path.GetDirectoryName(Path.GetFullPath(fileName));
                // A missing directory means nothing to delete, so the method returns without
                // error.
                if (!Directory.Exists(directoryName))
                {
                    return;
                }
                files = Directory.GetFiles(directoryName, Path.GetFileName(fileName));
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }
            catch (FileNotFoundException)
            {
                return;
            }

            // Each match first has its attributes cleared and is then deleted, each step tried up
            // to 10 times when force is set. Without force, the first other error is rethrown.
            foreach (string cleanedFileName in files)
            {
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        File.SetAttributes(cleanedFileName, FileAttributes.Normal); // force the file to delete if its readonly.
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // A file that vanishes between listing and deletion is not treated as an
                        // error.
                        continue;
                    }
                    catch (FileNotFoundException)
                    {
                        continue;
                    }
                    catch (Exception) // just try again unless the caller requested forcible removal
                    {
                        if (!force)
                        {
                            throw;
                        }

                        if (9 == i) // last time, re-throw
                        {
                            throw;
                        }

                        Thread.Sleep(1000); // be sure other threads are not holding handles to the file
                        continue;
                    }

                    //success, don't try again
                    break;
                }

                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        File.Delete(cleanedFileName);
                    }
                    catch (DirectoryNotFoundException)
                    {
                        continue;
                    }
                    catch (FileNotFoundException)
                    {
                        continue;
                    }
                    catch (Exception) // just try again unless the caller requested forcible removal
                    {
                        if (!force)
                        {
                            throw;
                        }

                        if (9 == i) // last time, re-throw
                        {
                            throw;
                        }

                        Thread.Sleep(1000); // be sure other threads are not holding handles to the file
                        continue;
                    }

                    //success, don't try again
                    break;
                }
            }
        }

        /// <summary>
        /// Deletes a folder without throwing.
        /// </summary>
        /// <param name="folder">Folder to delete.</param>
        /// <param name="bForce">Whether or not to force file system entities to delete even if ACLs dfon't allow the process to do so./</param>
        public static void DeleteFolderSafe(string folder, bool bForce)
        {
            if (String.IsNullOrEmpty(folder))
            {
                return;
            }

            //remove the files in this folder
            string[] directories = null;
            try
            {
                if (!Directory.Exists(folder))
                {
                    return;
                }

                directories = Directory.GetDirectories(folder);
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }

            foreach (string directory in directories)
            {
                DeleteFolderSafe(directory, bForce);
            }

            //delete the files in this specific directory. note: chose not to force here (ios).
            DeleteFileSafe(Path.Combine(folder, "*.*"), bForce);
            // Both patterns are passed; any file already deleted by the first is simply not found
            // again.
            DeleteFileSafe(Path.Combine(folder, "*"), bForce);

            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Directory.Delete(folder);
                }
                catch (DirectoryNotFoundException)
                {
                    break; // this is success because either the directory was deleted or deleted by someone else.
                }
                catch (Exception) // just try again.
                {
                    // Without bForce only one attempt is made; with it, up to 10 attempts, 1
                    // second apart.
                    if (!bForce || 9 == i) // last time, get outta here.
                    {
                        break;
                    }

                    Thread.Sleep(1000); // be sure other threads are not holding handles to the directory
                    continue;
                }

                // success, don't try again.
                break;
            }
        }

        /// <summary>
        /// Joins a collection of strings into one string using the provided separator without adding any escaping.
        /// </summary>
        /// <param name="sourceLocations">Collection of URI's containing escaped paths.</param>
        /// <param name="separator">Character to separate strings with.</param>
        /// <returns>The separated string built from the collection.</returns>
        public static string GetUriCollectionAsString(Collection<Uri> sourceLocations, char separator)
        {
            if (null == sourceLocations || 0 >= sourceLocations.Count)
            {
                return String.Empty;
            }

            StringBuilder sourceLocationString = new StringBuilder();
            foreach (Uri uri in sourceLocations)
            {
                if (0 < sourceLocationString.Length)
                {
                    sourceLocationString.Append(separator);
                }

                sourceLocationString.Append(uri.OriginalString);
            }

            return sourceLocationString.ToString();
        }

        /// <summary>
        /// Finds the HRESULT for a given Win32 error number.
        /// 
        /// LAME: MSI doesn't return non-winerror error numbers and since we're getting those we need
        /// to MAKE_HRESULT ourselves.
        /// </summary>
        /// <param name="errorNumber">Error number to turn into an error code.</param>
        /// <returns>The HRESULT that represents the given Win32 error number.</returns>
        public static int HResultFromWin32Error(int errorNumber)
        {
            if (0 < errorNumber)
            {
                unchecked
                {
                    // negative numbers are error-codes other than the winerror codes and need
                    // to be mapped to a failed HR.
                    // MAKE_HRESULT = http://msdn.microsoft.com/library/default.asp?url=/library/en-us/debug/base/make_hresult.asp 
                    errorNumber = 0 != (errorNumber & 0x80000000) ? errorNumber : ((errorNumber & 0x0000FFFF) | (7 << 16) | (int)0x80000000);
                }
            }

            return errorNumber;
        }

        /// <summary>
        /// Moves a file without warning about it not existing, or about the directory not existing.
        /// </summary>
        /// <param name="sourceFileName">File to move.</param>
        /// <param name="destFileName">Destination file path.</param>
        /// <param name="overwrite">Whether an existing destination file is replaced.</param>
        public static void MoveFileSafe(string sourceFileName, string destFileName, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourceFileName))
            {
                throw new ArgumentNullException("sourceFileName");
            }

            if (string.IsNullOrEmpty(destFileName))
            {
                throw new ArgumentNullException("destFileName");
            }

            if (overwrite && File.Exists(destFileName))
            {
                File.SetAttributes(destFileName, FileAttributes.Normal); // force the destination to update
            }

            if (overwrite) // to replicate .Net 2.0 behavior need to remove existing file if it exist
            {
                DeleteFileSafe(destFileName, true);
            }

            // try the move hard to workaround weird move issues where items are in use at the time of move
            for (int tries = 0; tries < 10; ++tries)
            {
                try
                {
                    File.Move(sourceFileName, destFileName);
                }
                catch (FileNotFoundException)
                {
                    throw;
                }
                catch (Exception)
                {
                    if (!overwrite)
                    {
                        throw;
                    }

                    if (9 == tries) // last time, re-throw
                    {
                        throw;
                    }

                    Thread.Sleep(1000); // be sure other threads are not holding handles to the directory
                    continue;
                }

                // success, don't try again.
                break;
            }
        }

        /// <summary>
        /// Checks that an exception to be rethrown is given.
        /// </summary>
        public static void PreserveStackTrace(Exception exception)
        {
            if (null == exception)
            {
                throw new ArgumentNullException("exception");
            }
        }

        /// <summary>
        /// Takes a URI to a file and returns a URI to the folder containing it.
        /// </summary>
        /// <param name="uri">The URI to remove segments from.</param>
        /// <param name="numberOfSegmentsToTrim">The number of segments to remove from the end. The last segment is removed by default. If a local UNC path, minimum stops at 4 segments, everything else 3.</param>
        /// <returns>URI to the folder containing the item at the end of the URI.</returns>
        /// <remarks>Separators are automatically trimmed by the time a string segment is reached.</remarks>
        public static Uri TrimSegmentsFromUri(Uri uri, int numberOfSegmentsToTrim)
        {
            if (null == uri)
            {
                throw new ArgumentNullException("uri");
            }

            if (numberOfSegmentsToTrim < 1 || numberOfSegmentsToTrim > (uri.Segments.Length - 1))
            {
                throw new InvalidOperationException("Invalid number");
            }

            StringBuilder folderUriString = new StringBuilder();

            // Pull the root path, which takes three forms: local (file:///c:/temp), 
            // unix share or remote (file://remote/[ex3], file://server/v1/relativepath]), or 
            // local UNC (file://///server/path/relativepath => file:////filepath).
            //
            // NOTE: For Unix-hosted .NET (Mono), the form of a Windows local file is different:
            // C:\ => file://// and C:\file.txt => file:///file.txt where most other forms are:
            // /home/path => file:// and /home/path/file.exe => file:///home/path/file.exe
            //
            // See docs for Uri for more info.
            char pathCharacter = Uri.UnescapeDataString(uri.Segments[0])[0];
            char slashChar = pathCharacter;
            if ((UriHostNameType.Basic != uri.HostNameType) && !uri.IsUnc)
            {
                folderUriString.Append(uri.Scheme);
                folderUriString.Append(":");
                folderUriString.Append(slashChar);
                folderUriString.Append(slashChar);
            }
            else // UNC
            {
                // Do this because Windows is the only system where Uri.IsUnc will be false for\UNC.
                slashChar = Path.DirectorySeparatorChar;
            }

            if (UriHostNameType.Basic != uri.HostNameType) // remote machine path
            {
                if (uri.IsUnc)
                {
                    folderUriString.Append(slashChar);
                    folderUriString.Append(slashChar);
                }

                folderUriString.Append(uri.Host);
                folderUriString.Append(slashChar);
            }

            // walk each of the remaining segments, except the number to be trimmed at the end.
            // uri.Segment returns a //-delimited string even for Windows, and the final segment
            // includes the file name if a file-based url (file:/// as opposed to ftp:// or http://).
            for (int iLast = uri.Segments.Length - numberOfSegmentsToTrim - 1, i = 1; i <= iLast; ++i)
            {
                folderUriString.Append(Uri.UnescapeDataString(uri.Segments[i]));
            }

            // Segment separators are swapped for slashChar, and the trailing one is trimmed so the
            // result names the folder itself.
            return new Uri(folderUriString.ToString().Replace(pathCharacter, slashChar).TrimEnd(new char[] { slashChar }));
        }
    }
}
