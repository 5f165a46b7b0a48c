// Stand-in for Xamarin.Essentials (its netstandard build throws here): network access, read from this machine's
// network interfaces; any interface that is up, loopback included, counts as Internet, unless flight mode is on.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    /// <summary>
    /// This enum has only three of Xamarin.Essentials' values, with Local and ConstrainedInternet
    /// missing, so reachable networks report Internet; the event args below also lack
    /// ConnectionProfiles.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown,
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static readonly object Sync = new object();
        static EventHandler<ConnectivityChangedEventArgs> _changed;
        static NetworkAccess _last;
        static bool _flightMode;

        /// <summary>The phone's flight mode (the host's `network off|on`): no network access while on; a switch raises ConnectivityChanged.</summary>
        public static bool FlightMode
        {
            get => _flightMode;
            set
            {
                _flightMode = value;
                OnNetworkChanged(null, EventArgs.Empty);
            }
        }

        public static NetworkAccess NetworkAccess
        {
            get
            {
                if (_flightMode)
                {
                    return NetworkAccess.None;
                }

                var up = NetworkInterface.GetAllNetworkInterfaces().Any(i =>
                    i.OperationalStatus == OperationalStatus.Up ||
                    (i.NetworkInterfaceType == NetworkInterfaceType.Loopback && i.OperationalStatus != OperationalStatus.Down));
                return up ? NetworkAccess.Internet : NetworkAccess.None;
            }
        }

        /// <summary>Raised when the machine's network access changes.</summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (Sync)
                {
                    if (_changed == null)
                    {
                        _last = NetworkAccess;
                        NetworkChange.NetworkAddressChanged += OnNetworkChanged;
                    }

                    _changed += value;
                }
            }
            remove
            {
                lock (Sync)
                {
                    _changed -= value;
                    if (_changed == null)
                    {
                        NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
                    }
                }
            }
        }

        static void OnNetworkChanged(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> handlers;
            var access = NetworkAccess;
            lock (Sync)
            {
                // The event is raised only when the access value changes, unlike
                // Xamarin.Essentials, which also raises it when only the connection profiles
                // change.
                if (access == _last)
                {
                    return;
                }

                _last = access;
                handlers = _changed;
            }

            handlers?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
