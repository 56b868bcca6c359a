/*
 * Image file operations: making thumbnails, saving canvas or data URL content as images, and
 * reading dimensions. It also combines two images, as JPEG or not, and resizes to given sizes or
 * to a thumbnail.
 */
namespace DralaTec.Interfaces
{
    public interface IImageManager
    {
        string CreateThumbnailImage(string fileName);

        string SaveCanvasImage(string dataURL, string fileName, int width, int height);

        void GetImageDimensions(string imageurl, out int width, out int height);

        string CombineImage(string image1FileName, string image2FileName, bool isJpeg);

        bool CreateResizedImage(string imagePath, string destImagePath, int newWidth, int newHeight);

        bool CreateResizedImage(string imagePath, string destImagePath, bool isThumbNail);

        bool SaveDataURLToImage(string dataURL, string filePath);
    }
}
