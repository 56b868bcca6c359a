// Stand-in for Plugin.Media (NuGet package Xam.Plugin.Media): CrossMedia.Current, the device's camera and gallery.
// This machine has neither, so the folder named by the environment variable DRALATEC_PICTURES plays both:
// a pick or a photo takes its newest image file (.jpg, .jpeg, .png; equal times by name). A pick returns a copy
// in the app's temporary pictures folder, a photo a copy at options.Directory/options.Name in the app's pictures
// folder, as the plugin does (the app deletes that file once it has resized it). An unset variable, a missing
// folder or one without images is a cancelled pick or photo: null, as the plugin returns on cancel.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class PickMediaOptions
    {
    }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly IMedia _current = new MediaImplementation();

        public static IMedia Current
        {
            get { return _current; }
        }
    }

    public class MediaImplementation : IMedia
    {
        public const string PicturesFolderVariable = "DRALATEC_PICTURES";
        private static readonly string[] PictureExtensions = { ".jpg", ".jpeg", ".png" };

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable
        {
            get { return true; }
        }

        public bool IsTakePhotoSupported
        {
            get { return true; }
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var picture = FindPicture();
            if (picture == null)
                return Task.FromResult<MediaFile>(null);
            var target = UniquePath(Path.Combine(AppPicturesDirectory(), "temp"), Path.GetFileName(picture));
            File.Copy(picture, target);
            return Task.FromResult(new MediaFile(target));
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var picture = FindPicture();
            if (picture == null)
                return Task.FromResult<MediaFile>(null);
            var name = options?.Name;
            if (string.IsNullOrEmpty(name))
                name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            if (string.IsNullOrEmpty(Path.GetExtension(name)))
                name += Path.GetExtension(picture).ToLowerInvariant();
            var directory = Path.Combine(AppPicturesDirectory(), options?.Directory ?? string.Empty);
            var target = UniquePath(directory, name);
            File.Copy(picture, target);
            return Task.FromResult(new MediaFile(target));
        }

        private static string FindPicture()
        {
            var folder = Environment.GetEnvironmentVariable(PicturesFolderVariable);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            return new DirectoryInfo(folder).GetFiles()
                .Where(f => PictureExtensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .ThenBy(f => f.Name, StringComparer.Ordinal)
                .Select(f => f.FullName)
                .FirstOrDefault();
        }

        private static string AppPicturesDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Pictures");
        }

        // Like the plugin, a name already taken gets a number: name_1.jpg, name_2.jpg, ...
        private static string UniquePath(string directory, string fileName)
        {
            Directory.CreateDirectory(directory);
            var baseName = Path.GetFileNameWithoutExtension(fileName);
            var extension = Path.GetExtension(fileName);
            var path = Path.Combine(directory, fileName);
            for (var i = 1; File.Exists(path); i++)
                path = Path.Combine(directory, baseName + "_" + i + extension);
            return path;
        }
    }
}
