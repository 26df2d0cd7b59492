/*
 * Logs a fresh GUID through Log<Default>.Info, then checks that a log file is named and that its
 * UTF-8 text contains that GUID.
 */
using AlriRa.Logger;

namespace AlriRa.Tests.Communal;

public class LoggerTests
{
    [Fact]
    public void Info_writes_the_message_to_the_log_file()
    {
        string marker = Guid.NewGuid().ToString();

        Log<Default>.Info(marker);

        Assert.NotNull(Log<Default>.FileName);
        Assert.Contains(marker, System.Text.Encoding.UTF8.GetString(Log<Default>.ReadAllBytes()));
    }
}
