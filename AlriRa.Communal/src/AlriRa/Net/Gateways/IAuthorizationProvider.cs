using System.Net.Http.Headers;

namespace AlriRa.Net.Gateways
{
    /// <summary>
    /// Supplies the gateway's credential and hears about its renewal and loss.
    /// </summary>
    public interface IAuthorizationProvider
    {
        /// <summary>
        /// The Authorization header sent with each request, or null when signed out.
        /// </summary>
        AuthenticationHeaderValue? Authentication { get; }

        /// <summary>
        /// A new credential the server handed back (the value of its Authorization header).
        /// </summary>
        void Invalidate(string? value);

        /// <summary>
        /// The server refused the credential (HTTP 401), with its message.
        /// </summary>
        void Unauthorized(string? message);
    }
}
