/*
 * Resolves the IScanner through Xamarin's DependencyService on first access and caches it for
 * later calls. Callback is the delegate type that receives the scanned text.
 */
using DralaTec.Interfaces;
using Xamarin.Forms;

namespace DralaTec.Common
{
    public class ScannerManager
    {
        private static IScanner _instance;
        public static IScanner Instance
        {
            get
            {
                return _instance ?? (_instance = DependencyService.Get<IScanner>());
            }
        }
        public delegate void Callback(string scannedText);
    }
}
