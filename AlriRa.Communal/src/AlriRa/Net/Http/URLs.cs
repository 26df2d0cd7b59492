/*
 * Builds SSO service URLs from the configured API base address, such as the latest-version query
 * endpoint.
 */
namespace AlriRa.Net.Http
{
    internal static class URLs
    {
        public static class SSO
        {
            private static readonly string baseAddress = $"{AppSettings.API}fz-sso-provider";

            public static string QueryLatestVersion => $"{baseAddress}/version/latest";
        }
    }
}
