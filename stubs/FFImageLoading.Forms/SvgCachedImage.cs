// Stand-in for FFImageLoading.Svg.Forms.SvgCachedImage (NuGet package Xamarin.FFImageLoading.Svg.Forms):
// a CachedImage whose Source is an SVG file. Only the members the app uses.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
