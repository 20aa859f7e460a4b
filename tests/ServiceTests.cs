using Api.Core.Models;
using Microsoft.Extensions.Logging.Abstractions;
using System.Net;
using System.Text;
using Trauringservice.Client.Handler;
using Trauringservice.Client.Services.FileUpload;
using Trauringservice.Client.Services.Image;
using Trauringservice.Client.Services.JobOrder;
using Trauringservice.Client.Settings;

namespace Client.Tests;

/// <summary>
/// Composes the services as a caller does: one HttpClient with a base address over the API key
/// handler, whose inner handler records each request.
/// </summary>
public class ServiceTests
{
    /// <summary>
    /// The innermost handler is also the log. Its Status and Answer stay in force for every later
    /// request until a test changes them.
    /// </summary>
    private readonly RecordingHandler _server = new();
    private readonly HttpClient _client;
    private readonly JobOrderService _jobs;
    private readonly ImageService _images;
    private readonly FileUploadService _uploads;

    public ServiceTests()
    {
        var apiKeyHandler = new TrauringserviceApiKeyMessageHandler(
            NullLogger<TrauringserviceApiKeyMessageHandler>.Instance, new AuthSettings { ApiKey = "key" })
        {
            InnerHandler = _server
        };
        // Because of the trailing slash, a relative route such as joborder/openjobs arrives as
        // /api/joborder/openjobs.
        _client = new HttpClient(apiKeyHandler) { BaseAddress = new Uri("http://localhost/api/") };
        _jobs = new JobOrderService(NullLogger<JobOrderService>.Instance, _client);
        _images = new ImageService(NullLogger<ImageService>.Instance, _client);
        _uploads = new FileUploadService(NullLogger<FileUploadService>.Instance, _client);
    }

    /// <summary>
    /// Each entry holds the method and path with query, for example "PUT /api/joborder/5".
    /// </summary>
    private string[] Calls() => _server.Requests.Select(r => $"{r.Method} {r.Uri}").ToArray();

    [Fact]
    public async Task LoadsOpenJobsAndOneJob()
    {
        // The answer mixes Pascal-case and camel-case property names, and both must parse, so the
        // service reads JSON without regard to case.
        _server.Answer = """[{"Id":1,"Mand":2,"Aufnr":3},{"id":4,"mand":5,"aufnr":6}]""";
        var open = await _jobs.LoadOpenJobsAsync();
        // The answer is replaced between the two calls because the recording handler returns the
        // same body to every request.
        _server.Answer = """{"Id":7,"Mand":2,"Aufnr":30}""";
        var job = await _jobs.LoadJobAsync(2, 30);

        Assert.Equal(["GET /api/joborder/openjobs", "GET /api/joborder/2/30"], Calls());
        Assert.Equal([(1, 2, 3), (4, 5, 6)], open.Select(j => (j.Id, j.Mand, j.Aufnr)));
        Assert.Equal((7, 2, 30), (job!.Id, job.Mand, job.Aufnr));
    }

    [Fact]
    public async Task OpenJobsAnsweredNullGiveAnEmptyList()
    {
        // A JSON null from the server must come back as an empty list, not as null.
        _server.Answer = "null";
        Assert.Empty(await _jobs.LoadOpenJobsAsync());
    }

    [Fact]
    public async Task InsertsAndUpdatesAJob()
    {
        // The bare JSON number 42 is what the insert reads as the new id.
        _server.Answer = "42";
        var id = await _jobs.InsertJobAsync(new AuftragsDataShop { Mand = 1, Aufnr = 1234 });
        _server.Answer = "";
        await _jobs.UpdateJobAsync(new AuftragsDataShop { Id = id, Mand = 1, Aufnr = 1234 });

        Assert.Equal(42, id);
        Assert.Equal(["POST /api/joborder", "PUT /api/joborder"], Calls());
        Assert.All(_server.Requests, r => Assert.Equal("application/json", r.ContentType));
        // The exact text, with Pascal-case names and a space after the colon, fixes the format in
        // which the service writes the job body.
        Assert.Contains("\"Aufnr\": 1234", _server.Requests[0].Body);
        Assert.Contains("\"Id\": 42", _server.Requests[1].Body);
    }

    [Fact]
    public async Task MarksAJobDoneAndFailed()
    {
        // No answer is set, so these calls must accept an empty 200 body.
        await _jobs.MarkJobAsDoneAsync(5);
        await _jobs.UpdateErrorAsync(6);

        Assert.Equal(["PUT /api/joborder/5", "PUT /api/joborder/error/6"], Calls());
    }

    [Fact]
    public async Task StepSettersReachTheirRoutes()
    {
        await _jobs.SetBaufDoneAsync(1);
        await _jobs.SetBackupDoneAsync(2);
        await _jobs.SetCreateGravurDoneAsync(3);
        await _jobs.SetCreateCreafxDoneAsync(4);
        await _jobs.SetCreateArchivDoneAsync(5);
        await _jobs.SetCheckKreditlimitDoneAsync(6);
        await _jobs.SetCreateZertiDoneAsync(7);
        await _jobs.SetSendEmailDoneAsync(8);

        // Some method names differ from their route words: Kreditlimit is sent as creditlimit,
        // CreateGravur as gravur and SendEmail as email.
        Assert.Equal(
        [
            "PUT /api/joborder/status/bauf/1", "PUT /api/joborder/status/backup/2",
            "PUT /api/joborder/status/gravur/3", "PUT /api/joborder/status/creafx/4",
            "PUT /api/joborder/status/archiv/5", "PUT /api/joborder/status/creditlimit/6",
            "PUT /api/joborder/status/zerti/7", "PUT /api/joborder/status/email/8"
        ], Calls());
    }

    [Fact]
    public async Task AStepRejectedByTheServerThrows()
    {
        // A 409 must surface as HttpRequestException, not pass silently.
        _server.Status = HttpStatusCode.Conflict;
        await Assert.ThrowsAsync<HttpRequestException>(() => _jobs.SetBaufDoneAsync(1));
    }

    [Fact]
    public async Task ReprintAndRecreateReachTheirRoutes()
    {
        // Reprint and recreate address a job by mand and aufnr, not by id. ReSendEmailAsync goes
        // to recreate/email.
        await _jobs.ReprintBaufAsync(1, 10);
        await _jobs.ReCreateZertiAsync(1, 11);
        await _jobs.ReCreateGravurAsync(1, 12);
        await _jobs.ReCreateFakturaAsync(1, 13);
        await _jobs.ReCreateArchivAsync(1, 14);
        await _jobs.ReSendEmailAsync(1, 15);

        Assert.Equal(
        [
            "PUT /api/joborder/reprint/bauf/1/10", "PUT /api/joborder/recreate/zerti/1/11",
            "PUT /api/joborder/recreate/gravur/1/12", "PUT /api/joborder/recreate/faktura/1/13",
            "PUT /api/joborder/recreate/archiv/1/14", "PUT /api/joborder/recreate/email/1/15"
        ], Calls());
    }

    [Fact]
    public async Task ImagesAndLogosComeBackAsTheBody()
    {
        _server.Answer = "png-bytes";
        Stream?[] streams =
        [
            await _images.GetImageByNrAsync(1, "small", 7),
            await _images.GetImageByNameAsync(1, "small", "ring.jpg"),
            await _images.GetLogoByMandantAsync(1),
            await _images.GetCustomerLogoAsync(1, 1234)
        ];

        Assert.Equal(
        [
            "GET /api/image/image/bynr/1/small/7", "GET /api/image/image/byname/1/small/ring.jpg",
            "GET /api/image/image/logo/bymand/1", "GET /api/image/image/customerlogo/1/1234"
        ], Calls());
        // Each call gets its own response content, so each stream reads the full "png-bytes". None
        // of them is null on a 200.
        Assert.All(streams, s => Assert.Equal("png-bytes", new StreamReader(s!).ReadToEnd()));
    }

    [Fact]
    public async Task AMissingImageIsNullWhileAServerErrorThrows()
    {
        // A 404 alone means "no image" and gives null. Any other failure, such as the 500 below,
        // throws.
        _server.Status = HttpStatusCode.NotFound;
        Assert.Null(await _images.GetLogoByMandantAsync(1));

        _server.Status = HttpStatusCode.InternalServerError;
        await Assert.ThrowsAsync<HttpRequestException>(() => _images.GetLogoByMandantAsync(1));
    }

    [Fact]
    public async Task UploadsAFileAsMultipartAndReadsTheResult()
    {
        // This answer uses camel-case names, unlike the Pascal-case job bodies above.
        _server.Answer = """{"fileName":"abc.txt","originalFileName":"a.txt","fileSize":5,"url":"http://localhost/abc.txt"}""";
        var result = await _uploads.UploadFileAsync(new MemoryStream(Encoding.UTF8.GetBytes("hello")), "a.txt", "text/plain");

        var request = Assert.Single(_server.Requests);
        Assert.Equal("POST /api/FileUpload/upload", Calls()[0]);
        Assert.Equal("multipart/form-data", request.ContentType);
        // The file goes in a form part named file, with the caller's file name.
        Assert.Contains("name=file; filename=a.txt", request.Body);
        // The content type the caller gives becomes the Content-Type header of the file part.
        Assert.Contains("Content-Type: text/plain", request.Body);
        Assert.Contains("hello", request.Body);
        Assert.Equal(("abc.txt", "a.txt", 5L), (result!.FileName, result.OriginalFileName, result.FileSize));
    }

    [Fact]
    public async Task AnUploadWithABlankContentTypeSendsNoPartContentType()
    {
        _server.Answer = "{}";
        // A content type of only whitespace counts as none, so the part gets no Content-Type
        // header at all.
        await _uploads.UploadFileAsync(new MemoryStream([1, 2]), "a.bin", " ");

        Assert.DoesNotContain("Content-Type", _server.Requests[0].Body);
    }

    [Fact]
    public async Task EveryRequestCarriesTheApiKeyOnce()
    {
        // A stale key is added as a default header first. The assertion below holds only if the
        // handler replaces that header rather than adding a second value.
        _client.DefaultRequestHeaders.Add("X-Api-Key", "stale");
        _server.Answer = "[]";
        await _jobs.LoadOpenJobsAsync();
        await _jobs.MarkJobAsDoneAsync(1);
        await _images.GetLogoByMandantAsync(1);

        // Three requests are recorded, one for each call, and each must carry exactly the single
        // value "key".
        Assert.Equal(3, _server.Requests.Count);
        Assert.All(_server.Requests, r => Assert.Equal(["key"], r.ApiKeys));
    }
}
