/*
 * Client for the joborder endpoints, where each call is a relative request on the injected
 * HttpClient and JSON is read and written with the shared JsonSettings.Options. Reads go through
 * GetFromJsonAsync, and insert and update send the order as a JSON body. All status, error,
 * reprint and recreate operations are bodiless PUTs routed through one helper that only checks the
 * status code. A non-success status on any call surfaces as HttpRequestException.
 */
using Api.Core.Models;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;
using Trauringservice.Client.Settings;

namespace Trauringservice.Client.Services.JobOrder;

public class JobOrderService : IJobOrderService
{
    private readonly ILogger<JobOrderService> _logger;
    private readonly HttpClient _client;

    public JobOrderService(ILogger<JobOrderService> logger, HttpClient client)
    {
        _logger = logger;
        _client = client;
        _logger.LogTrace("JobOrderService created.");
    }

    public async Task<List<AuftragsDataShop>> LoadOpenJobsAsync(CancellationToken cancellationToken = default)
    {
        // A JSON null body becomes an empty list, so callers never receive null from this method.
        return await _client.GetFromJsonAsync<List<AuftragsDataShop>>("joborder/openjobs", JsonSettings.Options, cancellationToken)
            ?? [];
    }

    public async Task<AuftragsDataShop?> LoadJobAsync(int mand, int aufnr, CancellationToken cancellationToken = default)
    {
        // Unlike ImageService, a 404 here throws HttpRequestException instead of returning null;
        // null comes only from a JSON null body.
        return await _client.GetFromJsonAsync<AuftragsDataShop?>($"joborder/{mand}/{aufnr}", JsonSettings.Options, cancellationToken);
    }

    public async Task<int> InsertJobAsync(AuftragsDataShop auftrag, CancellationToken cancellationToken = default)
    {
        using var response = await _client.PostAsJsonAsync("joborder", auftrag, JsonSettings.Options, cancellationToken);
        response.EnsureSuccessStatusCode();
        // The body is read as a bare JSON number, so a reply of 42 yields 42; a non-numeric body
        // throws JsonException.
        return await response.Content.ReadFromJsonAsync<int>(JsonSettings.Options, cancellationToken);
    }

    public async Task UpdateJobAsync(AuftragsDataShop auftrag, CancellationToken cancellationToken = default)
    {
        using var response = await _client.PutAsJsonAsync("joborder", auftrag, JsonSettings.Options, cancellationToken);
        // The response body is ignored, and only the status is checked.
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// A PUT on joborder/{id} itself is the done marker, while errors use the separate error path.
    /// </summary>
    public Task MarkJobAsDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/{id}", cancellationToken);

    public Task UpdateErrorAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/error/{id}", cancellationToken);

    public Task SetBaufDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/bauf/{id}", cancellationToken);

    public Task SetBackupDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/backup/{id}", cancellationToken);

    public Task SetCreateGravurDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/gravur/{id}", cancellationToken);

    public Task SetCreateCreafxDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/creafx/{id}", cancellationToken);

    public Task SetCreateArchivDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/archiv/{id}", cancellationToken);

    /// <summary>
    /// The route segment is creditlimit, which differs from the Kreditlimit spelling in the method
    /// name.
    /// </summary>
    public Task SetCheckKreditlimitDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/creditlimit/{id}", cancellationToken);

    public Task SetCreateZertiDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/zerti/{id}", cancellationToken);

    public Task SetSendEmailDoneAsync(int id, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/status/email/{id}", cancellationToken);

    public Task ReprintBaufAsync(int mand, int aufnr, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/reprint/bauf/{mand}/{aufnr}", cancellationToken);

    public Task ReCreateZertiAsync(int mand, int aufnr, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/recreate/zerti/{mand}/{aufnr}", cancellationToken);

    public Task ReCreateGravurAsync(int mand, int aufnr, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/recreate/gravur/{mand}/{aufnr}", cancellationToken);

    public Task ReCreateFakturaAsync(int mand, int aufnr, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/recreate/faktura/{mand}/{aufnr}", cancellationToken);

    public Task ReCreateArchivAsync(int mand, int aufnr, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/recreate/archiv/{mand}/{aufnr}", cancellationToken);

    /// <summary>
    /// Resending uses the recreate route with email as its step.
    /// </summary>
    public Task ReSendEmailAsync(int mand, int aufnr, CancellationToken cancellationToken = default)
        => PutAsync($"joborder/recreate/email/{mand}/{aufnr}", cancellationToken);

    private async Task PutAsync(string requestUri, CancellationToken cancellationToken)
    {
        // Null content sends the PUT with no body, and the using block disposes the response once
        // the status is checked.
        using var response = await _client.PutAsync(requestUri, null, cancellationToken);
        response.EnsureSuccessStatusCode();
    }
}
