/*
 * Tests the launcher download helpers against a one-shot HTTP server on the loopback address. Each
 * test works in its own temporary folder, deleted with its contents on Dispose. Serve starts the
 * listener, runs the call with its URL, then awaits the answering task. A Recorder collects every
 * progress report for the assertions.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Xunit;

namespace LorneRia.Tests;

public sealed class SetupDownloadTests : IDisposable
{
    // Larger than FetchAsync's 1 MiB buffer, so the body arrives in several reads.
    static readonly byte[] Body = RandomNumberGenerator.GetBytes(3 * 1024 * 1024 + 17);
    static readonly string BodySha = Convert.ToHexString(SHA256.HashData(Body));

    /// <summary>
    /// xUnit builds one class instance per test, so each test gets a fresh folder and no files are
    /// shared.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory("setup-tests-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public async Task FetchAsync_WritesMatchingDownloadWholeAndReportsProgressToItsTotal()
    {
        var target = Path.Combine(folder, "launcher.exe");
        var progress = new Recorder();

        await Serve(Body, url => SetupDownload.FetchAsync(url, target, Body.Length, BodySha,
            progress, CancellationToken.None));

        Assert.Equal(Body, await File.ReadAllBytesAsync(target));
        // More than one report shows progress arrived per read, and the last report must reach the
        // full total.
        Assert.True(progress.Seen.Count > 1);
        Assert.Equal(new SetupTransfer(Body.Length, Body.Length), progress.Seen[^1]);
    }

    [Theory]
    // A short body is given no hash, so that only the size check can catch it.
    [InlineData(true)]
    [InlineData(false)]
    public async Task FetchAsync_ThrowsOnShortOrAlteredBody(bool shortBody)
    {
        // Body[..^1] drops the last byte; the altered case flips every bit of byte 1000 in a copy,
        // so its length still matches and only the hash differs.
        var sent = shortBody ? Body[..^1] : (byte[])Body.Clone();
        if (!shortBody) sent[1000] ^= 0xFF;

        await Assert.ThrowsAsync<InvalidDataException>(() => Serve(sent, url =>
            SetupDownload.FetchAsync(url, Path.Combine(folder, "launcher.exe"), Body.Length,
                shortBody ? null : BodySha, new Recorder(), CancellationToken.None)));
    }

    [Fact]
    public async Task MatchesAsync_NeedsBothLengthAndHash()
    {
        var path = Path.Combine(folder, "launcher.exe");
        await File.WriteAllBytesAsync(path, Body);

        Assert.True(await SetupDownload.MatchesAsync(path, Body.Length, BodySha, CancellationToken.None));
        // Each false case changes just one of the two: the length by one byte, then the hash to
        // that of the body minus its last byte.
        Assert.False(await SetupDownload.MatchesAsync(path, Body.Length + 1, BodySha, CancellationToken.None));
        Assert.False(await SetupDownload.MatchesAsync(path, Body.Length,
            Convert.ToHexString(SHA256.HashData(Body[..^1])), CancellationToken.None));
    }

    /// <summary>
    /// Answers one GET on 127.0.0.1 with the body while the call runs.
    /// </summary>
    static async Task Serve(byte[] body, Func<Uri, Task> call)
    {
        // Binding port 0 lets the system pick a free port; the probe is stopped so HttpListener
        // can take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var answer = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.ContentLength64 = body.Length;
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        });
        try
        {
            await call(new Uri($"http://127.0.0.1:{port}/launcher.exe"));
        }
        finally
        {
            // Awaited in finally so the listener is not disposed while the response is still being
            // written.
            await answer;
        }
    }

    sealed class Recorder : IProgress<SetupTransfer>
    {
        public List<SetupTransfer> Seen { get; } = [];

        public void Report(SetupTransfer value) => Seen.Add(value);
    }
}
