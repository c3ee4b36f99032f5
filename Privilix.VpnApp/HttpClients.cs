using System.Net;

namespace Privilix.VpnApp;

/// <summary>HTTP for the admin panel, the way the PC's own browser reaches a company's servers.</summary>
public static class HttpClients
{
    /// <summary>
    /// No certificate callback of its own, so Windows' store decides what is trusted, a root the
    /// enterprise deployed included; and the system proxy, with the signed-in user's credentials
    /// for a proxy that asks.
    /// </summary>
    public static HttpClientHandler EnterpriseTrustHandler() => new()
    {
        UseProxy = true,
        Proxy = HttpClient.DefaultProxy,
        DefaultProxyCredentials = CredentialCache.DefaultCredentials,
    };

    /// <summary>A client over <paramref name="handler"/>, which the caller keeps and disposes.</summary>
    public static HttpClient NewHttpClient(HttpMessageHandler handler) =>
        new(handler, disposeHandler: false) { Timeout = TimeSpan.FromSeconds(30) };
}
