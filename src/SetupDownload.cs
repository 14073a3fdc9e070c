/*
 * Checks files on disk against a pinned size and SHA-256 and streams HTTP downloads to new files
 * while reporting progress. FetchAsync hashes while writing and checks size and hash only when the
 * caller supplies them.
 */
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;

namespace LorneRia;

public sealed record SetupTransfer(long Bytes, long? Total);

public static class SetupDownload
{
    /// <summary>
    /// Infinite timeout; limits come from the tokens passed to each call.
    /// </summary>
    static readonly HttpClient Http = new() { Timeout = Timeout.InfiniteTimeSpan };

    public static async Task<bool> MatchesAsync(string path, long size, string sha, CancellationToken ct)
    {
        // The cheap length check comes first, so a wrong size is never hashed.
        if (!File.Exists(path) || new FileInfo(path).Length != size) return false;
        await using var file = new FileStream(path, FileMode.Open, FileAccess.Read,
            FileShare.Read, 1024 * 1024, true);
        var hash = await SHA256.HashDataAsync(file, ct);
        return Convert.ToHexString(hash).Equals(sha, StringComparison.OrdinalIgnoreCase);
    }

    public static async Task FetchAsync(Uri url, string target, long? size, string? sha,
        IProgress<SetupTransfer> progress, CancellationToken ct)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // This linked timeout covers only the response headers; reading the body watches ct alone.
        timeout.CancelAfter(TimeSpan.FromMinutes(10));
        using var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead,
            timeout.Token);
        response.EnsureSuccessStatusCode();
        // Progress reports Content-Length, or the expected size when the server omits it.
        var total = response.Content.Headers.ContentLength ?? size;
        await using var source = await response.Content.ReadAsStreamAsync(ct);
        // CreateNew throws if target already exists and never overwrites.
        await using var output = new FileStream(target, FileMode.CreateNew, FileAccess.Write,
            FileShare.None, 1024 * 1024, true);
        using var hash = sha == null ? null : IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        var buffer = new byte[1024 * 1024];
        long done = 0;
        while (true)
        {
            int read = await source.ReadAsync(buffer, ct);
            if (read <= 0) break;
            hash?.AppendData(buffer, 0, read);
            await output.WriteAsync(buffer.AsMemory(0, read), ct);
            done += read;
            progress.Report(new SetupTransfer(done, total));
        }

        // Reads as (size > 0 and wrong count) or (hash given and different); a null or zero size
        // skips the count check.
        if (size is > 0 && done != size || hash?.GetHashAndReset() is { } value
            && Convert.ToHexString(value) != sha)
        {
            throw new InvalidDataException("Получен повреждённый установочный файл.");
        }
    }
}
