/*
 * Implements the image service on Android by decoding image files into bitmaps, transforming them,
 * and writing the result back to disk. The public string-returning methods build full paths from
 * the app image directory, call a bool worker, and return the written path or an empty string.
 * Each worker decodes its source fully before opening the destination with FileMode.Create, so a
 * destination equal to the source is read before it is truncated.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Media;
using DralaTec.Interfaces;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidImageManager))]

namespace DralaTec.Droid.Implementations
{
    public class AndroidImageManager : IImageManager
    {
        #region ImageManipulation Constants

        /// <summary>
        /// Values of the EXIF orientation tag; only Rotate90, Rotate180 and Rotate270 are acted on
        /// when resizing.
        /// </summary>
        public struct Orientation
        {
            public const int Undefined = 0;
            public const int Normal = 1;
            public const int FlipHorizontal = 2;
            public const int Rotate180 = 3;
            public const int FlipVertical = 4;
            public const int Transpose = 5;
            public const int Rotate90 = 6;
            public const int Transverse = 7;
            public const int Rotate270 = 8;
        }
        #endregion
        #region Android SpecificImplementation

        /// <summary>
        /// Overlays the first image onto the second and returns the second image's path, whose file
        /// now holds the merged picture.
        /// </summary>
        public string CombineImage(string image1FileName, string image2FileName, bool isJpeg)
        {

            string image1Path = Common.ImageManager.AppImageDirectory + image1FileName;
            string image2Path = Common.ImageManager.AppImageDirectory + image2FileName;
            if(CombineImageImplementation(image1Path,image2Path,isJpeg))
                return image2Path;
            return string.Empty;
        }

        public bool CombineImageImplementation(string image1Path, string image2Path, bool isJPG)
        {
            var bitmapOptions = new BitmapFactory.Options { InJustDecodeBounds = false };
            bool result = false;
            FileStream fileStream = null;
            var image1Bitmap = BitmapFactory.DecodeFile(image1Path, bitmapOptions);
            var image2Bitmap = BitmapFactory.DecodeFile(image2Path, bitmapOptions);

            // The output takes the first image's size, so any part of the second image beyond it
            // is cut off.
            var resultBitmap = Bitmap.CreateBitmap(image1Bitmap.Width, image1Bitmap.Height, Bitmap.Config.Argb8888);

            // creates a canvas that we can draw a bitmap onto
            var canvas = new Canvas(resultBitmap);
            // Drawing order matters: the second image is the background and the first is painted
            // over it, so transparent areas of the first let the second show through.
            canvas.DrawBitmap(image2Bitmap, 0f, 0f, null);
            canvas.DrawBitmap(image1Bitmap, 0f, 0f, null);
            // Overwrites the second image's file; both bitmaps are already in memory at this
            // point.
            using (fileStream = new FileStream(image2Path, FileMode.Create))
            {
                resultBitmap.Compress(isJPG ? Bitmap.CompressFormat.Jpeg : Bitmap.CompressFormat.Png, 100, fileStream);
                fileStream.Flush();
                fileStream.Close();
                result = true;
            }
            GC.Collect();
            return result;
        }

        public string CreateThumbnailImage(string fileName)
        {
            string imagePath = Common.ImageManager.AppImageDirectory + fileName;
            // Inserts the suffix before the last dot, e.g. "photo.jpg" becomes
            // "photo_thumbnail.jpg"; a name without a dot makes Insert throw for index -1.
            string destImagePath = Common.ImageManager.AppImageDirectory + fileName.Insert(fileName.LastIndexOf('.'), "_thumbnail");
            // Any existing thumbnail is removed first so it is always regenerated.
            if (File.Exists(destImagePath))
                File.Delete(destImagePath);
            if (CreateResizedImage(imagePath, destImagePath,true))
                return destImagePath;
            else
                return string.Empty;
        }

        public void GetImageDimensions(string imageurl, out int width, out int height)
        {
            width = height = 0;
            if (string.IsNullOrEmpty(imageurl))
                return;
            // A bounds-only decode reads the size from the header without allocating pixels.
            var bitmapOptions = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(imageurl, bitmapOptions);
            width = bitmapOptions.OutWidth;
            height = bitmapOptions.OutHeight;
        }

        public string SaveCanvasImage(string dataURL, string fileName, int width, int height)
        {
            
            string imagePath = Common.ImageManager.AppImageDirectory + fileName;
            if (File.Exists(imagePath))
                File.Delete(imagePath);
            // Writes the decoded bytes first, then scales that same file in place to the requested
            // size.
            if (SaveDataURLToImage(dataURL, imagePath))
            {
                if (CreateResizedImage(imagePath, imagePath, width, height))
                    return imagePath;
                else
                    return string.Empty;
            }
            else
                return string.Empty;
        }
        public bool SaveDataURLToImage(string dataURL, string filePath)
        {
            // Takes everything after the first comma following "data:image/"; with no match the
            // group is empty, decoding yields no bytes and an empty file is written.
            var base64Data = Regex.Match(dataURL, @"data:image/(?<type>.+?),(?<data>.+)").Groups["data"].Value;
            // Decoding runs outside the try, so malformed base64 throws instead of returning
            // false.
            var binData = Convert.FromBase64String(base64Data);
            try
            {
                using (var stream = new MemoryStream(binData))
                {
                    File.WriteAllBytes(filePath, binData);
                }
                return true;
            }
            catch (Exception ex)
            {
                // File write failures are reported as false rather than thrown.
                return false;
            }
        }

        public bool CreateResizedImage(string imagePath, string destImagePath,int newWidth,int newHeight)
        {
            var bitmapOptions = new BitmapFactory.Options { InJustDecodeBounds = true };
            FileStream fileStream = null;
            bool result = false;
            bitmapOptions.InJustDecodeBounds = false;
            var bitmap = BitmapFactory.DecodeFile(imagePath, bitmapOptions);
            // Scales to exactly the given width and height; the aspect ratio is not kept.
            var resultedImage = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, false);
            using(fileStream = new FileStream(destImagePath, FileMode.Create))
            {
                resultedImage.Compress(Bitmap.CompressFormat.Png, 100, fileStream);
                fileStream.Flush();
                fileStream.Close();
                result = true;
            }
            GC.Collect();
            return result;
        }

        /// <summary>
        /// Produces a JPEG whose longer side is 1024 pixels, or, when isThumbNail is set, a 150x150
        /// centre-cropped thumbnail, applying EXIF rotation in both cases.
        /// </summary>
        public bool CreateResizedImage(string imagePath, string destImagePath, bool isThumbNail)
        {
            var bitmapOptions = new BitmapFactory.Options { InJustDecodeBounds = true };
            // This first pass only fills the dimensions in bitmapOptions.
            BitmapFactory.DecodeFile(imagePath, bitmapOptions);
            FileStream fileStream = null;
            bool result = false;
            ExifInterface exif = new ExifInterface(imagePath);
            // A missing tag yields null, which Convert.ToInt32 turns into 0, so no rotation is
            // applied.
            int orientation = Convert.ToInt32(exif.GetAttribute(ExifInterface.TagOrientation));
            // The variable is reused to hold degrees; the flip and transpose codes fall to default
            // and are left uncorrected.
            switch (orientation)
            {
                case Orientation.Rotate90:
                    orientation = 90;
                    break;
                case Orientation.Rotate180:
                    orientation = 180;
                    break;
                case Orientation.Rotate270:
                    orientation = 270;
                    break;
                default:
                    orientation = 0;
                    break;
            }
            int requiredHeight, requiredWidth;
            float actualHeight = bitmapOptions.OutHeight;
            float actualWidth = bitmapOptions.OutWidth;
            // Example: a 4000x3000 landscape image gives 200x150 for a thumbnail (short side 150)
            // or 1024x768 otherwise; square images take the else branch.
            if (actualWidth > actualHeight)
            {
                if (isThumbNail)
                {
                    requiredHeight = 150;
                    requiredWidth = (int)(requiredHeight * actualWidth / actualHeight);
                }
                else
                {
                    requiredWidth = 1024;
                    requiredHeight = (int)(requiredWidth * actualHeight / actualWidth);
                }
            }
            else
            {
                if (isThumbNail)
                {
                    requiredWidth = 150;
                    requiredHeight = (int)(requiredWidth * actualHeight / actualWidth);
                }
                else
                {
                    requiredHeight = 1024;
                    requiredWidth = (int)(requiredHeight * actualWidth / actualHeight);
                }
            }
            bitmapOptions.InJustDecodeBounds = false;
            var bitmap = BitmapFactory.DecodeFile(imagePath, bitmapOptions);
            // Scaling is applied to the stored pixels before rotation, so for a 90 or 270 degree
            // image the width and height swap afterwards.
            var resultedImage = Bitmap.CreateScaledBitmap(bitmap, requiredWidth, requiredHeight, false);
            var matrix = new Matrix();
            matrix.PostRotate(orientation);
            var rotatedBitMap = Bitmap.CreateBitmap(resultedImage, 0, 0, resultedImage.Width, resultedImage.Height, matrix, true);
            Bitmap croppedImage;
            if (isThumbNail)
            {
                // Crops a centred square whose side is the shorter dimension; e.g. 150x200 gives a
                // 150x150 region starting at y = 100 - 75 = 25.
                if (rotatedBitMap.Width >= rotatedBitMap.Height)
                {
                    croppedImage = Bitmap.CreateBitmap(rotatedBitMap, (rotatedBitMap.Width / 2) - (rotatedBitMap.Height / 2), 0, rotatedBitMap.Height, rotatedBitMap.Height);
                }
                else
                {
                    croppedImage = Bitmap.CreateBitmap(rotatedBitMap, 0, (rotatedBitMap.Height / 2) - (rotatedBitMap.Width / 2), rotatedBitMap.Width, rotatedBitMap.Width);
                }
            }
            else
            {
                croppedImage = rotatedBitMap;
            }
            using (fileStream = new FileStream(destImagePath, FileMode.Create))
            {
                // Output is always JPEG at quality 70, whatever the source format or the
                // destination file's extension.
                croppedImage.Compress(Bitmap.CompressFormat.Jpeg, 70, fileStream);
                fileStream.Flush();
                fileStream.Close();
                result = true;
            }
            GC.Collect();
            return result;
        }
        #endregion
    }
}
