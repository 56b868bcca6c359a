/*
 * Lists the network states, from unknown through Wi-Fi or data to disconnected.
 */
namespace DralaTec.Global
{
    public class NetworkConstants
    {
        public enum NetworkStates
        {
            Unknown,
            ConnectedWifi,
            ConnectedData,
            Disconnected
        }
    }
}
