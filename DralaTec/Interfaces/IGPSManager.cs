/*
 * Registers a GPSManager.Callback for GPS updates and unregisters it.
 */
using DralaTec.Common;

namespace DralaTec.Interfaces
{
    public interface IGPSManager
    {
        void RegisterGPSUpdate(GPSManager.Callback callback);

        void UnregisterGPSUpdate();
    }
}
