/*
 * Contract for uploading a stream under a file name with an optional MIME type, returning the
 * server's description.
 */
namespace Trauringservice.Client.Services.FileUpload;

public interface IFileUploadService
{
    Task<FileUploadResult?> UploadFileAsync(Stream fileStream, string fileName, 
                                            string? contentType = null, CancellationToken cancellationToken = default);
}
