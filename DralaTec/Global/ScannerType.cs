/*
 * Integer codes for the kinds of scanner, where 0 means any kind.
 */
namespace DralaTec.Global
{
    public class ScannerType
    {
        public const int Any = 0;
        public const int Barcode = 1;
        public const int QRCode = 2;
        public const int RFID = 3;
    }
}
