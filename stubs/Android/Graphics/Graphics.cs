// Stands in for Android.Graphics (Bitmap, BitmapFactory, Canvas, Matrix, Paint, Typeface) and
// Android.Media.ExifInterface; the image work is done with SkiaSharp.
using System;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        internal readonly SKPaint Native = new SKPaint();
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Native = SKMatrix.Identity;

        public Matrix()
        {
        }

        /// <summary>Rotates after the current transform, clockwise for positive degrees (y points down).</summary>
        public bool PostRotate(float degrees)
        {
            Native = Native.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Native;

        internal Bitmap(SKBitmap native)
        {
            Native = native;
        }

        public int Width => Native.Width;

        public int Height => Native.Height;

        public sealed class Config : Java.Lang.Object
        {
            internal readonly SKColorType ColorType;

            Config(SKColorType colorType)
            {
                ColorType = colorType;
            }

            public static Config Argb8888 { get; } = new Config(SKImageInfo.PlatformColorType);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal readonly SKEncodedImageFormat Format;

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }

        static SKImageInfo InfoLike(SKBitmap source, int width, int height) =>
            new SKImageInfo(width, height, source.ColorType == SKColorType.Unknown ? SKImageInfo.PlatformColorType : source.ColorType, source.AlphaType == SKAlphaType.Unknown ? SKAlphaType.Premul : source.AlphaType);

        /// <summary>A new, fully transparent bitmap.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            var native = new SKBitmap(new SKImageInfo(width, height, config.ColorType, SKAlphaType.Premul));
            native.Erase(SKColors.Transparent);
            return new Bitmap(native);
        }

        /// <summary>A copy of the given part of the source.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            return CreateBitmap(source, x, y, width, height, null, false);
        }

        /// <summary>
        /// The given part of the source, transformed by the matrix; the result is as large as the
        /// transformed part, moved to the origin.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new ArgumentException("The part lies outside the bitmap.");
            var matrix = m?.Native ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            int w = (int)Math.Round(bounds.Width), h = (int)Math.Round(bounds.Height);
            var result = new SKBitmap(InfoLike(source.Native, w, h));
            result.Erase(SKColors.Transparent);
            using (var image = SKImage.FromBitmap(source.Native))
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(matrix);
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), sampling, null);
            }
            return new Bitmap(result);
        }

        /// <summary>The source scaled to exactly the given size; filter false samples the nearest pixel.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (src == null) throw new ArgumentNullException(nameof(src));
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            var scaled = src.Native.Resize(InfoLike(src.Native, dstWidth, dstHeight), sampling);
            return new Bitmap(scaled);
        }

        /// <summary>Encodes the bitmap into the stream; quality counts for JPEG only.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Native))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
                return true;
            }
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int OutWidth { get; internal set; }

            public int OutHeight { get; internal set; }
        }

        /// <summary>
        /// Decodes the file as stored (no EXIF rotation). With InJustDecodeBounds only the size is
        /// read and null returned. A file that cannot be opened leaves the sizes as they were; one
        /// that cannot be decoded sets them to -1; both return null.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            Stream stream;
            try
            {
                stream = File.OpenRead(pathName);
            }
            catch (Exception)
            {
                return null;
            }
            using (stream)
            using (var codec = SKCodec.Create(stream))
            {
                if (codec == null)
                {
                    if (opts != null) opts.OutWidth = opts.OutHeight = -1;
                    return null;
                }
                if (opts != null)
                {
                    opts.OutWidth = codec.Info.Width;
                    opts.OutHeight = codec.Info.Height;
                    if (opts.InJustDecodeBounds)
                        return null;
                }
                var native = SKBitmap.Decode(codec, codec.Info.WithColorType(SKImageInfo.PlatformColorType).WithAlphaType(codec.Info.AlphaType == SKAlphaType.Opaque ? SKAlphaType.Opaque : SKAlphaType.Premul));
                if (native == null)
                {
                    if (opts != null) opts.OutWidth = opts.OutHeight = -1;
                    return null;
                }
                return new Bitmap(native);
            }
        }
    }

    /// <summary>Draws into a bitmap; each call changes the bitmap at once.</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap target;

        public Canvas(Bitmap bitmap)
        {
            target = bitmap ?? throw new ArgumentNullException(nameof(bitmap));
        }

        /// <summary>Draws the bitmap with its top-left corner at (left, top), over what is there.</summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            if (bitmap == null) throw new ArgumentNullException(nameof(bitmap));
            using (var image = SKImage.FromBitmap(bitmap.Native))
            using (var canvas = new SKCanvas(target.Native))
            {
                canvas.DrawImage(image, left, top, paint?.Native);
                canvas.Flush();
            }
        }
    }

    public class Typeface : Java.Lang.Object
    {
        internal readonly SKTypeface Native;

        Typeface(SKTypeface native)
        {
            Native = native;
        }

        /// <summary>The font in the app's assets under that name.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            using (var stream = mgr.Open(path))
            {
                var native = SKTypeface.FromStream(stream);
                if (native == null)
                    throw new Exception("Font asset not found " + path);
                return new Typeface(native);
            }
        }
    }
}

namespace Android.Media
{
    /// <summary>Reads a picture file's EXIF tags.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        readonly SKEncodedOrigin? origin;

        /// <summary>Throws when the file cannot be opened.</summary>
        public ExifInterface(string filename)
        {
            using (var stream = File.OpenRead(filename))
            using (var codec = SKCodec.Create(stream))
            {
                origin = codec?.EncodedOrigin;
            }
        }

        /// <summary>The tag's value as text, or null when the file has none.</summary>
        public string GetAttribute(string tag)
        {
            if (tag == TagOrientation && origin.HasValue)
                return ((int)origin.Value).ToString();
            return null;
        }
    }
}
