namespace App.Platform.Api.Network
{
    /// <summary>
    /// State of the connection to the club's server, as the client reports it.
    /// </summary>
    public enum ConnectivityStatus
    {
        Ok,
        NoInternet,
        ServerInvalid,
        InternetOkServerInvalid
    }
}
