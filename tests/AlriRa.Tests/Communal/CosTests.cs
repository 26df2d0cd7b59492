/*
 * Round-trips a file through the COS upload and download tasks, and checks how a download of a
 * missing object fails. Credential builds each task's KeyedSessionCredential from one fixed JSON
 * body. Because of that, an upload and a later download given the same key name the same object.
 */
using AlriRa.QCloud.COS;
using COSXML.CosException;

namespace AlriRa.Tests.Communal;

public class CosTests
{
    private static KeyedSessionCredential Credential(string key)
    {
        // The environment variable is set before the credential is constructed. It points at one
        // temp folder shared by every test here.
        Environment.SetEnvironmentVariable("COSXML_STORE", Path.Combine(Path.GetTempPath(), "alrira-cos-tests"));
        var credential = new KeyedSessionCredential(key);
        Newtonsoft.Json.JsonConvert.PopulateObject(
            """{"region":"ap-test","bucket":"b-1","tmpSecretId":"id","tmpSecretKey":"key","sessionToken":"tok","startTime":1,"expiredTime":2}""",
            credential);
        return credential;
    }

    [Fact]
    public async Task An_uploaded_file_downloads_back_with_the_same_bytes()
    {
        string key = $"tests/{Guid.NewGuid()}.bin";
        string source = Path.GetTempFileName();
        // The content is 16 random bytes followed by 100,000 zeros, 100,016 bytes in all, so each
        // run uploads distinct content.
        byte[] bytes = Guid.NewGuid().ToByteArray().Concat(new byte[100_000]).ToArray();
        File.WriteAllBytes(source, bytes);
        var upload = new UploadTask(Credential(key), source);

        var uploaded = await upload.StartAsync();
        string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
        var downloaded = await new DownloadTask(Credential(key), target).StartAsync();

        Assert.Equal(200, uploaded.httpCode);
        Assert.Equal(1d, upload.Progress);
        Assert.Equal(200, downloaded.httpCode);
        Assert.Equal(bytes, File.ReadAllBytes(target));
    }

    [Fact]
    public async Task Downloading_a_missing_object_fails_with_the_server_error()
    {
        var download = new DownloadTask(Credential($"tests/{Guid.NewGuid()}.bin"), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin"));

        // The key is a fresh GUID that no test uploads, so the server answers with an error.
        await Assert.ThrowsAsync<CosServerException>(() => download.StartAsync());
        Assert.False(string.IsNullOrEmpty(download.Message));
    }

}
