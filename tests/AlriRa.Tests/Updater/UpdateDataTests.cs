/*
 * Checks the updater's data models. UpdateFileCollection.Load parses the same XML from a local
 * file and from an HttpStub URL, and gives null for a missing path. RequestResult<VersionInfo>
 * read through HttpClient.GetAsync maps the version JSON and tells success from error.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using AlriRa.Updater.Models;
using Xunit;

namespace AlriRa.Tests.Updater
{
    public class UpdateDataTests
    {
        private const string UpdateFiles = """
            <UpdateFiles>
              <UpdateFile Size="12" Url="http://h/a.dll" Path="bin/a.dll" SHA256="AB01" Version="1.0.0.1" />
              <UpdateFile Size="3" Url="http://h/b.txt" Path="b.txt" SHA256="CD02" Version="1.0.0.2" />
            </UpdateFiles>
            """;

        [Fact]
        public void UpdateFileCollection_LoadsFromFileAndHttp_NullForBadPath()
        {
            var fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllText(fileName, UpdateFiles);
                using var server = new HttpStub((200, UpdateFiles));

                // The same assertions run on both sources, so a path and a URL must yield
                // identical collections.
                foreach (var source in new[] { fileName, $"{server.Url}update.xml" })
                {
                    var files = UpdateFileCollection.Load(source);

                    Assert.NotNull(files);
                    Assert.Equal(2, files.Count);
                    Assert.Equal(
                        (12L, "http://h/a.dll", "bin/a.dll", "AB01", "1.0.0.1"),
                        (files[0].Size, files[0].Url, files[0].Path, files[0].SHA256, files[0].Version));
                    Assert.Equal("b.txt", files[1].Path);
                }

                // The directory does not exist, and Load gives null rather than throwing.
                Assert.Null(UpdateFileCollection.Load(Path.Combine(Path.GetTempPath(), "missing", "update.xml")));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public async Task VersionInfo_ReadsSuccessAndErrorBodies()
        {
            // Two bodies for the two requests below, success first.
            using var server = new HttpStub(
                (200, """{"code":200,"message":"ok","data":{"name":"2.0.1","no":21,"minNo":10,"configPath":"http://host/update.xml","location":null,"remark":"r"}}"""),
                (200, """{"code":200,"errcode":500,"errmsg":"bad"}"""));
            using var httpClient = new HttpClient();

            var ok = await httpClient.GetAsync<RequestResult<VersionInfo>>($"{server.Url}version/latest/5");
            var bad = await httpClient.GetAsync<RequestResult<VersionInfo>>($"{server.Url}version/latest/5");

            // RequestResult is used as a condition, so it converts to bool.
            Assert.True(ok ? true : false);
            // JSON name, no, minNo and configPath arrive as Version, Revision, Minimum and Config.
            Assert.Equal(
                ("2.0.1", 21, 10, "http://host/update.xml", (string)null, "r"),
                (ok.Data.Version, ok.Data.Revision, ok.Data.Minimum, ok.Data.Config, ok.Data.Location, ok.Data.Remark));
            Assert.False(bad ? true : false);
            // The error body has code 200 but errcode 500, and Code, a decimal, holds 500.
            Assert.Equal(500m, bad.Code);
            Assert.Null(bad.Data);
        }
    }
}
