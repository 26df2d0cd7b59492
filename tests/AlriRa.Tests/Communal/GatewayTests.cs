/*
 * Tests GatewayFactory against a local HttpStub. The static constructor registers Provider once
 * for the whole class. Provider supplies the bearer token for every request and collects the
 * messages of refused tokens. The tests cover the retry after a server error, gzip answers, how a
 * 401 is handled, and a server that cannot be reached.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using AlriRa.Net.Gateways;

namespace AlriRa.Tests.Communal;

public class GatewayTests
{
    /// <summary>
    /// GatewayFactory is configured with the type rather than an instance, so the messages it
    /// receives go into a static list. A lock guards that list against calls arriving at the same
    /// time.
    /// </summary>
    private sealed class Provider : IAuthorizationProvider
    {
        public static readonly List<string> Unauthorizeds = new();

        public AuthenticationHeaderValue Authentication { get; } = new AuthenticationHeaderValue("Bearer", "t0k3n");

        public void Invalidate(string value)
        {
        }

        public void Unauthorized(string message)
        {
            lock (Unauthorizeds)
            {
                Unauthorizeds.Add(message);
            }
        }
    }

    public sealed class Named
    {
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }

    static GatewayTests()
    {
        GatewayFactory.Configure<Provider>();
    }

    [Fact]
    public async Task A_get_carries_the_bearer_token_retries_a_server_error_and_returns_the_data()
    {
        // The stub answers 503 and then 200, so exactly two requests show that the error was
        // retried once, with the token sent both times.
        using var server = new HttpStub((503, ""), (200, """{"code":200,"message":"ok","data":{"name":"x"}}"""));

        RequestResult<Named> result = await GatewayFactory.GetAsync<Named>(server.Url + "user");

        Assert.True(result.IsSuccess);
        Assert.Equal("x", result.Data.Name);
        Assert.Equal(2, server.Requests.Count);
        Assert.All(server.Requests, r => Assert.Equal("Bearer t0k3n", r.Authorization));
    }

    [Fact]
    public async Task A_compressed_answer_is_read_as_json()
    {
        using var server = new HttpStub((200, """{"code":200,"message":"ok","data":{"name":"x"}}""")) { Gzip = true };

        RequestResult<Named> result = await GatewayFactory.GetAsync<Named>(server.Url + "user");

        Assert.Equal("x", result.Data?.Name);
    }

    [Fact]
    public async Task A_refused_token_reaches_the_provider_and_the_error_answer_is_returned()
    {
        using var server = new HttpStub((401, """{"code":401,"message":"expired"}"""));

        RequestResult result = await GatewayFactory.PostAsync(server.Url + "user", new { id = 1 });

        Assert.False(result.IsSuccess);
        Assert.Equal(401, result.Code);
        Assert.Contains("expired", Provider.Unauthorizeds);
        Assert.Equal("""{"id":1}""", server.Requests.Single().Body);
    }

    [Fact]
    public async Task An_unreachable_server_gives_a_failed_result_instead_of_an_exception()
    {
        // Starting and then disposing the stub yields a URL nobody listens on.
        var server = new HttpStub();
        string url = server.Url;
        server.Dispose();

        RequestResult<Named> result = await GatewayFactory.GetAsync<Named>(url + "user");

        Assert.False(result.IsSuccess);
        Assert.Null(result.Data);
    }
}
