/*
 * Caches the platform IFileManager, resolved from DependencyService on first use, and defines
 * cache and log folders under the documents folder.
 */
using DralaTec.Interfaces;
using System;
using Xamarin.Forms;

namespace DralaTec.Common
{
    public class FileManager
    {
        private static IFileManager _instance;
        public static IFileManager Instance => _instance ?? (_instance = DependencyService.Get<IFileManager>());
        /// <summary>
        /// This path ends with a separator so a file name can be appended directly; LogDirectory
        /// does not.
        /// </summary>
        public static string CacheDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "caches") + System.IO.Path.DirectorySeparatorChar;
        public static string LogDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs");
    }
}
