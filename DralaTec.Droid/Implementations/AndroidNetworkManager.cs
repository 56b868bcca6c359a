/*
 * Reports whether the Android device has a usable network connection by asking ConnectivityManager
 * for the active network each time the state is read. HasNetworkConnection reads State, whose
 * getter refreshes the _state field before returning it, so a stale value is never returned.
 */
using System;
using DralaTec.Global;
using DralaTec.Interfaces;
using Android.App;
using Android.Net;
using Android.Telephony;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidNetworkManager))]

namespace DralaTec.Droid.Implementations
{
    public class AndroidNetworkManager : INetworkManager
    {
        NetworkConstants.NetworkStates _state;
        /// <summary>
        /// Every read triggers a fresh system query; no result is reused between reads.
        /// </summary>
        NetworkConstants.NetworkStates State
        {
            get
            {
                UpdateNetworkStatus();
                return _state;
            }
        }

        private void UpdateNetworkStatus()
        {
            // Reset first so every branch below starts from Unknown.
            _state = NetworkConstants.NetworkStates.Unknown;
            var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.App.Application.ConnectivityService);
            var networkInfo = connectivityManager.ActiveNetworkInfo;
            // No active network leaves the state Unknown, which counts as not connected.
            if (networkInfo == null)
            {
                _state = NetworkConstants.NetworkStates.Unknown;
            }
            else if (networkInfo.IsConnected)
            {
                // Any connected type other than Wi-Fi, such as mobile or Ethernet, is reported as
                // ConnectedData.
                _state = networkInfo.Type == Android.Net.ConnectivityType.Wifi
                    ? NetworkConstants.NetworkStates.ConnectedWifi
                        : NetworkConstants.NetworkStates.ConnectedData;
            }
            else
            {
                _state = NetworkConstants.NetworkStates.Disconnected;
            }
        }

        public bool HasNetworkConnection()
        {
            var state = State;
            // Only a connected Wi-Fi or cellular state counts; Disconnected and Unknown both return
            // false.
            return state == NetworkConstants.NetworkStates.ConnectedWifi || state == NetworkConstants.NetworkStates.ConnectedData;
        }
    }
}
