// The library's example: composes the client as a caller does and runs a few jobs.
// Usage: dotnet run --project example -- SERVICE_URL API_KEY FILE
using Api.Core.Models;
using Microsoft.Extensions.Logging.Abstractions;
using Trauringservice.Client.Handler;
using Trauringservice.Client.Services.FileUpload;
using Trauringservice.Client.Services.Image;
using Trauringservice.Client.Services.JobOrder;
using Trauringservice.Client.Settings;

// The example takes its three inputs from the command line in this order: the service URL, the API
// key and a file to upload.
var serviceSettings = new ServiceSettings { ServiceUrl = args[0] };
var authSettings = new AuthSettings { ApiKey = args[1] };

// The API key handler sits in front of a plain HttpClientHandler; the tests put a recording
// handler in this InnerHandler slot instead, so the same services run there without a network.
var handler = new TrauringserviceApiKeyMessageHandler(
    NullLogger<TrauringserviceApiKeyMessageHandler>.Instance, authSettings)
{
    InnerHandler = new HttpClientHandler()
};
// Every service gets this one client and resolves its routes against this base address. Under
// standard URI resolution, a base that ends in a path segment without a trailing slash loses that
// segment.
using var client = new HttpClient(handler) { BaseAddress = new Uri(serviceSettings.ServiceUrl) };

var jobOrders = new JobOrderService(NullLogger<JobOrderService>.Instance, client);
var images = new ImageService(NullLogger<ImageService>.Instance, client);
var uploads = new FileUploadService(NullLogger<FileUploadService>.Instance, client);

// The new job carries only mand and aufnr, and the id printed next is whatever the service
// returns.
var id = await jobOrders.InsertJobAsync(new AuftragsDataShop { Mand = 1, Aufnr = 1001 });
Console.WriteLine($"inserted job {id}");

foreach (var job in await jobOrders.LoadOpenJobsAsync())
{
    Console.WriteLine($"open job {job.Id}: mand {job.Mand}, aufnr {job.Aufnr}");
}

await jobOrders.SetBaufDoneAsync(id);
Console.WriteLine($"bauf of job {id} done");

// The result may be null, so each of its fields is read with ?. below.
await using (var file = File.OpenRead(args[2]))
{
    var result = await uploads.UploadFileAsync(file, Path.GetFileName(args[2]));
    Console.WriteLine($"uploaded {result?.OriginalFileName} as {result?.FileName} ({result?.FileSize} bytes): {result?.Url}");
}

// A 404 gives null here, not an exception, and await using skips disposal when the value is null.
await using var logo = await images.GetLogoByMandantAsync(1);
if (logo is null)
{
    Console.WriteLine("no logo");
}
else
{
    // Copying the logo into a MemoryStream gives a length that the response stream itself may not
    // report.
    var bytes = new MemoryStream();
    await logo.CopyToAsync(bytes);
    Console.WriteLine($"logo of mand 1: {bytes.Length} bytes");
}
