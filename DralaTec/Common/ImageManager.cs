/*
 * Picks a photo from the library or captures one with the camera, then writes a downsized copy
 * into the documents folder under a tick-stamped name. The new path, or an error text, is reported
 * through callbacks. Both flows initialise the media plugin, check permissions and request them
 * when needed, and stop without calling back when the user cancels. Resizing goes through the
 * IImageManager resolved from DependencyService and cached on first use.
 */
using DralaTec.Interfaces;
using System;
using System.IO;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DralaTec.Resources;

namespace DralaTec.Common
{
    public class ImageManager
    {
        private static IImageManager _instance;
        public static IImageManager Instance
        {
            get
            {
                return _instance??(_instance = DependencyService.Get<IImageManager>());
            }
        }

        public static string AppImageDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "images") + System.IO.Path.DirectorySeparatorChar;
        /// <summary>
        /// The {0} slot is filled with DateTime.Now.Ticks, giving each saved picture a time-based
        /// name.
        /// </summary>
        private const string PictureFileName = "Simplicity_{0}.jpg";
        public const int THUMBNAIL_WIDTH = 150;
        public const int THUMBNAIL_HEIGHT = 150;
        public const int RESIZEDIMAGE_WIDTH = 1024;
        public const int RESIZEDIMAGE_HEIGHT = 1024;
        /// <summary>
        /// Being async void, this returns to the caller at its first await. The outcome arrives
        /// only through callback or errorCallback. errorCallback may be null, but callback is
        /// invoked without a check.
        /// </summary>
        public static async void SelectPhoto(Action<string> callback, Action<string> errorCallback)
        {
            var dateNow = DateTime.Now.Ticks;
            var fileName = string.Format(PictureFileName, dateNow);

            // Initialize has to finish before the plugin's pick or capture calls are made.
            await CrossMedia.Current.Initialize();
            var photoPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.MediaLibrary);
            if (photoPermission != PermissionStatus.Granted)
            {
                // The user is prompted only when the check did not return Granted. The status from
                // the request then replaces the checked one.
                var photoPermissionResults = await CrossPermissions.Current.RequestPermissionsAsync(Permission.MediaLibrary);
                photoPermission = photoPermissionResults[Permission.MediaLibrary];
            }
            // Any status other than Granted after the request ends the flow with
            // Permission_Denied.
            if (photoPermission != PermissionStatus.Granted)
            {
                if (errorCallback != null)
                    errorCallback.Invoke(Errors.Permission_Denied);
                return;
            }
            var result = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());

            // A null result means the picker was closed without a choice, so neither callback
            // runs.
            if (result == null)
            {
                return;
            }

            var documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The resized copy goes to the documents folder, for example documents +
            // "/Simplicity_<ticks>.jpg". The picked file at result.Path is the resize source.
            var resizedFilePath = string.Format("{0}/{1}", documentDirectory, fileName);
            var isResized = Instance.CreateResizedImage(result.Path, resizedFilePath, false);

            if (isResized)
            {
                // The source file is deleted only after a successful resize; on failure it stays
                // and the error callback fires.
                File.Delete(result.Path);
                callback(resizedFilePath);
            }
            else if (errorCallback != null)
            {
                errorCallback.Invoke(Errors.Unknown_Error);
            }
        }

        /// <summary>
        /// Follows the same steps as SelectPhoto, but takes the picture from the camera. The target
        /// path is fixed before capture, so its tick stamp records when this call started.
        /// </summary>
        public static async void TakePhoto(Action<string> callback, Action<string> errorCallback)
        {
            var dateNow = DateTime.Now.Ticks;
            var documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var fileName = string.Format(PictureFileName, dateNow);
            var resizedFilePath = string.Format("{0}/{1}", documentDirectory, fileName);

            await CrossMedia.Current.Initialize();
            // A device without a usable camera gets Not_Supported before any permission prompt.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                if (errorCallback != null)
                    errorCallback.Invoke(Errors.Not_Supported);
                return;
            }
            // Capture is gated on the Camera and Storage permissions; both are asked for when
            // either is missing.
            var cameraPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (cameraPermission != PermissionStatus.Granted || storagePermission != PermissionStatus.Granted)
            {
                // Both permissions are requested together, and both results are read back before
                // the second check.
                var cameraPermissionResults = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                cameraPermission = cameraPermissionResults[Permission.Camera];
                storagePermission = cameraPermissionResults[Permission.Storage];
            }
            if (cameraPermission != PermissionStatus.Granted || storagePermission != PermissionStatus.Granted)
            {
                if (errorCallback != null)
                    errorCallback.Invoke(Errors.Permission_Denied);
                return;
            }

            // The plugin stores the capture in its Photos folder and keeps it out of the album.
            // That file is the resize source and is deleted once the resize succeeds.
            var result = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                Directory = "Photos",
                Name = "Simplicity"
            });
            // A null result means the camera was closed without a picture; neither callback runs.
            if (result == null)
            {
                return;
            }
            var isResized = Instance.CreateResizedImage(result.Path, resizedFilePath, false);
            if (isResized)
            {
                File.Delete(result.Path);
                callback(resizedFilePath);
            }
            else if (errorCallback != null)
            {
                errorCallback.Invoke(Errors.Unknown_Error);
            }
        }
    }
}
