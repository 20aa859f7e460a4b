/*
 * Uploads one file to the remote service as multipart form data and turns the JSON reply into a
 * FileUploadResult. The request goes to a relative path resolved against the injected HttpClient's
 * base address, through whatever handlers that client carries.
 */
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using System.Text.Json;
using Trauringservice.Client.Settings;

namespace Trauringservice.Client.Services.FileUpload;

public class FileUploadService : IFileUploadService
{
    private readonly ILogger<FileUploadService> _logger;
    private readonly HttpClient _client;

    public FileUploadService(ILogger<FileUploadService> logger, HttpClient client)
    {
        _logger = logger;
        _client = client;
        _logger.LogTrace("FileUploadService created.");
    }

    public async Task<FileUploadResult?> UploadFileAsync(Stream fileStream, string fileName,
        string? contentType = null, CancellationToken cancellationToken = default)
    {
        using var content = new MultipartFormDataContent();
        // The caller's stream is wrapped, not copied, and disposing this content at the end of the
        // method also disposes fileStream.
        using var streamContent = new StreamContent(fileStream);
        if (!string.IsNullOrWhiteSpace(contentType))
        {
            // MediaTypeHeaderValue.Parse throws FormatException on a malformed value; when no type
            // is given, the part carries no Content-Type.
            streamContent.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
        }

        // The form field is named "file", and fileName becomes the part's filename.
        content.Add(streamContent, "file", fileName);

        using var response = await _client.PostAsync("FileUpload/upload", content, cancellationToken);
        // A non-success status throws HttpRequestException before the body is parsed.
        response.EnsureSuccessStatusCode();

        await using var responseStream = await response.Content.ReadAsStreamAsync(cancellationToken);
        // Returns null when the body is the JSON literal null.
        return await JsonSerializer.DeserializeAsync<FileUploadResult>(responseStream, JsonSettings.Options, cancellationToken);
    }
}
