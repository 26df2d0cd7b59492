using System.Net.Http.Headers;
using AlriRa.Net.Gateways;
using AlriRa.Teacher;
using AlriRa.Teacher.Properties;

namespace AlriRa.Tests.Teacher;

public class AuthenticationTests
{
    [Fact]
    public void A_token_handed_back_by_the_server_is_saved_and_sent_and_a_cleared_one_signs_out()
    {
        IAuthorizationProvider provider = new AuthorizationProvider();
        Settings.Default.IsAutoLogin = true;
        Settings.Default.UserName = "13800000000";

        // The gateway passes on the Authorization header of a response.
        provider.Invalidate("Bearer t0k3n");

        Assert.Equal(("Bearer", "t0k3n"), (Settings.Default.TokenScheme, Settings.Default.Token));
        Assert.Equal(new AuthenticationHeaderValue("Bearer", "t0k3n"), provider.Authentication);
        Assert.True(Settings.Default.IsAutoLogin);
        // A setting not named in the save stays pending for its own save.
        Assert.True(Settings.Default.PropertyValues[nameof(Settings.Default.UserName)].IsDirty);

        // A value that is no header (the page's "invalidate token" with nothing) signs out.
        provider.Invalidate(null);

        Assert.Null(Settings.Default.Token);
        Assert.False(Settings.Default.IsAutoLogin);
        Assert.Null(provider.Authentication);
    }
}
