// Stand-in for Xamarin.Essentials (its netstandard build throws here): network access, read from this machine's
// network interfaces; any interface that is up, loopback included, counts as Internet.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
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

        public static NetworkAccess NetworkAccess
        {
            get
            {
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
