using System.IO.Pipes;
using System.Text.Json;

namespace Privilix.VpnClient;

/// <summary>One command to the BelviRa VPN service.</summary>
/// <param name="Command">status, activate, connect, disconnect, autoconnect, retire-old-tunnel, restore, remove or api.</param>
/// <param name="Link">For activate: the setup link.</param>
/// <param name="Path">For api: the server path the service calls with this PC's credential.</param>
/// <param name="Body">For api: the JSON body it sends there.</param>
/// <param name="On">For autoconnect: the new setting.</param>
public sealed record VpnRequest(string Command, string? Link = null, string? Path = null, JsonElement? Body = null, bool? On = null);

/// <summary>The service's answer to one request.</summary>
/// <param name="Message">What happened, in words the window shows.</param>
/// <param name="Status">The state after the command, when the service has one.</param>
/// <param name="Json">For api: the server's answer, as text.</param>
/// <param name="Differences">For restore: each difference from the baseline, described.</param>
public sealed record VpnReply(bool Ok, string Message, VpnStatus? Status = null, string? Json = null, string[]? Differences = null);

/// <summary>
/// The named pipe between the window and the service "BelviRa VPN" (named after the service): one
/// JSON line out, one JSON line back, per connection.
/// </summary>
public static class VpnPipe
{
    /// <summary>What both ends serialize with.</summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Sends one request and waits for its reply. Throws TimeoutException when the service does
    /// not answer within <paramref name="timeoutMs"/>, including when it is not running at all.
    /// </summary>
    public static async Task<VpnReply> SendAsync(VpnRequest request, CancellationToken ct, int timeoutMs)
    {
        ArgumentNullException.ThrowIfNull(request);
        using var limit = CancellationTokenSource.CreateLinkedTokenSource(ct);
        limit.CancelAfter(timeoutMs);
        try
        {
            await using var pipe = new NamedPipeClientStream(".", NetworkSnapshot.ServiceName, PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(limit.Token).ConfigureAwait(false);
            using var reader = new StreamReader(pipe);
            await using var writer = new StreamWriter(pipe) { AutoFlush = true };
            await writer.WriteLineAsync(JsonSerializer.Serialize(request, Json).AsMemory(), limit.Token).ConfigureAwait(false);
            var line = await reader.ReadLineAsync(limit.Token).ConfigureAwait(false)
                ?? throw new IOException("The BelviRa VPN service closed the pipe without answering.");
            return JsonSerializer.Deserialize<VpnReply>(line, Json)
                ?? throw new IOException("The BelviRa VPN service sent an empty answer.");
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            throw new TimeoutException($"The BelviRa VPN service did not answer within {timeoutMs} ms.");
        }
    }
}
