/*
 * Locks or unlocks screen orientation and reports a device identifier.
 */
namespace DralaTec.Interfaces
{
    public interface IHardwareManager
    {
        void LockOrientation();

        void UnLockOrientation();

        string GetDeviceID();
    }
}
