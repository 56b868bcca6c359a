/*
 * Scans a code of a given numeric type and passes the scanned text to the callback.
 */
using DralaTec.Common;

namespace DralaTec.Interfaces
{
    public interface IScanner
    {
        void ScanCode(ScannerManager.Callback callback, int codeType);
    }
}
