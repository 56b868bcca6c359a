/*
 * Reports whether the device currently has a network connection.
 */
namespace DralaTec.Interfaces
{
    public interface INetworkManager
    {
        bool HasNetworkConnection();
    }
}
