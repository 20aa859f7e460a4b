/*
 * Fetches image data from the remote service by building a relative URL for each kind of lookup
 * and passing it to one shared helper. The helper maps 404 to null, throws on any other failure
 * status, and otherwise returns the live response body stream.
 */
using Microsoft.Extensions.Logging;
using System.Net;

namespace Trauringservice.Client.Services.Image;

public class ImageService : IImageService
{
    private readonly ILogger<ImageService> _logger;
    private readonly HttpClient _client;

    public ImageService(ILogger<ImageService> logger, HttpClient client)
    {
        _logger = logger;
        _client = client;
        _logger.LogTrace("ImageService created.");
    }

    public Task<Stream?> GetImageByNrAsync(int mand, string size, int bildnr, CancellationToken cancellationToken = default)
        => GetImageStreamAsync($"image/image/bynr/{mand}/{Uri.EscapeDataString(size)}/{bildnr}", cancellationToken);

    public Task<Stream?> GetImageByNameAsync(int mand, string size, string bildname, CancellationToken cancellationToken = default)
        => GetImageStreamAsync($"image/image/byname/{mand}/{Uri.EscapeDataString(size)}/{Uri.EscapeDataString(bildname)}", cancellationToken);

    public Task<Stream?> GetLogoByMandantAsync(int mand, CancellationToken cancellationToken = default)
        => GetImageStreamAsync($"image/image/logo/bymand/{mand}", cancellationToken);

    public Task<Stream?> GetCustomerLogoAsync(int mand, int kdnr, CancellationToken cancellationToken = default)
        => GetImageStreamAsync($"image/image/customerlogo/{mand}/{kdnr}", cancellationToken);

    /// <summary>
    /// The response is not in a using block, because the returned stream depends on it staying
    /// open.
    /// </summary>
    private async Task<Stream?> GetImageStreamAsync(string requestUri, CancellationToken cancellationToken)
    {
        var response = await _client.GetAsync(requestUri, cancellationToken);
        // A 404 counts as "no such image" rather than as an error; the response is disposed
        // because nothing will read it.
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            response.Dispose();
            return null;
        }

        if (!response.IsSuccessStatusCode)
        {
            // EnsureSuccessStatusCode throws HttpRequestException here, and the using block
            // disposes the response as the exception leaves.
            using (response) response.EnsureSuccessStatusCode();
        }

        // The caller owns the returned stream and must dispose it; on success the response is not
        // disposed here, so the content stays readable.
        return await response.Content.ReadAsStreamAsync(cancellationToken);
    }
}
