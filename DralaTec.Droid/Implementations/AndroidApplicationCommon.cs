/*
 * Provides Android application info and is registered with the Xamarin.Forms DependencyService by
 * the assembly attribute. Version queries go to MainActivity.Main, and the server URL comes from
 * AppConfig. The master-data sync time is stored as one line in datasync.dat under the
 * ApplicationData folder, so the Set and Get methods pair up through that file.
 */
using DralaTec.Configs;
using DralaTec.Interfaces;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidApplicationCommon))]

namespace DralaTec.Droid.Implementations
{
    public class AndroidApplicationCommon : IApplicationCommon
    {
        public string GetCurrentAppPackageName()
        {
            // Returns a fixed value whatever package is installed.
            return "Live";
        }

        public string GetCurrentAppVersion()
        {
            return MainActivity.Main.GetCurrentAppVersion();
        }

        public string GetCurrentAppVersionNumber()
        {
            return MainActivity.Main.GetCurrentAppVersionNumber();
        }

        /// <summary>
        /// Returns only the first line of the file. It returns an empty string when the file does
        /// not exist yet, for example before the first SetMasterDataSyncTime call.
        /// </summary>
        public string GetMasterDataSyncTime()
        {
            string data = "";

            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filename = Path.Combine(path, "datasync.dat");
            if (File.Exists(filename))
            {
                using (var streamReader = new StreamReader(filename))
                {
                    data = streamReader.ReadLine();
                    streamReader.Close();
                }
            }

            return data;
        }

        /// <summary>
        /// Makes sure the folder exists, then replaces the file's contents because append is false.
        /// It returns true whenever nothing throws; I/O errors reach the caller.
        /// </summary>
        public bool SetMasterDataSyncTime(string dataTimes)
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filename = Path.Combine(path, "datasync.dat");

            Directory.CreateDirectory(path);
            using (var streamWriter = new StreamWriter(filename, false))
            {
                streamWriter.WriteLine(dataTimes);
                streamWriter.Flush();
                streamWriter.Close();
            }
            return true;
        }

        public string GetServerURL()
        {
            return AppConfig.WebAPIUrl;
        }
    }
}
