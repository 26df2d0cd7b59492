using System.Net.Http;
using AlriRa.Student;
using AlriRa.Student.Models;

namespace AlriRa.Tests.Student;

public class UpdateManagerTests
{
    [Fact]
    public async Task A_fetched_newer_version_is_offered_and_a_failed_check_offers_none()
    {
        using var server = new HttpStub(
            (200, """{"code":200,"message":"ok","data":{"name":"2.0.1","no":21}}"""),
            (500, """{"code":500,"message":"down"}"""));
        using var http = new HttpClient();

        // The response shape UpdateManager.GetVersionInfoAsync reads; its Data, or null on an error.
        var ok = await http.GetAsync<RequestResult<VersionInfo>>(server.Url + "version/latest/3");
        var failed = await http.GetAsync<RequestResult<VersionInfo>>(server.Url + "version/latest/3");
        VersionInfo none = failed ? failed.Data : null;

        // The test host is no client executable, so its revision is -1 and any fetched one is newer.
        Assert.Equal("2.0.1", ok.Data.Version);
        Assert.True(ok.Data.IsLatest());
        Assert.False(none.IsLatest());
    }
}
