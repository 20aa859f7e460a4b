/*
 * Reply shape of the upload endpoint, filled by JSON deserialization in
 * FileUploadService.UploadFileAsync.
 */
namespace Trauringservice.Client.Services.FileUpload;

public class FileUploadResult
{
    public string FileName { get; set; }
    public string OriginalFileName { get; set; }
    public long FileSize { get; set; }
    public string ContentType { get; set; }
    public string UploadPath { get; set; }
    public string Url { get; set; }
}
