// Stand-in for the job order REST service, which can't be had here: it keeps jobs in memory and
// serves only the routes the client calls. Start it with
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 --ApiKey KEY --ImageDir DIR --UploadDir DIR
using Api.Core.Models;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var apiKey = app.Configuration["ApiKey"];
var imageDir = app.Configuration["ImageDir"] ?? ".";
var uploadDir = app.Configuration["UploadDir"] ?? ".";

var jobs = new Dictionary<int, JobState>();
var nextId = 1;
string[] statusSteps = ["bauf", "backup", "gravur", "creafx", "archiv", "creditlimit", "zerti", "email"];
string[] recreateSteps = ["zerti", "gravur", "faktura", "archiv", "email"];

app.Use(async (context, next) =>
{
    if (context.Request.Headers["X-Api-Key"] != apiKey)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }

    await next();
});

app.MapPost("joborder", (AuftragsDataShop job) =>
{
    lock (jobs)
    {
        job.Id = nextId++;
        jobs[job.Id] = new JobState(job);
        Console.WriteLine($"job {job.Id} inserted (mand {job.Mand}, aufnr {job.Aufnr})");
        return Results.Json(job.Id);
    }
});

app.MapGet("joborder/openjobs", () =>
{
    lock (jobs)
    {
        return jobs.Values.Where(s => !s.Done).Select(s => s.Job).ToList();
    }
});

app.MapGet("joborder/{mand:int}/{aufnr:int}", (int mand, int aufnr) =>
{
    lock (jobs)
    {
        var state = Find(mand, aufnr);
        return state is null ? Results.NotFound() : Results.Json(state.Job);
    }
});

app.MapPut("joborder", (AuftragsDataShop job) =>
{
    lock (jobs)
    {
        if (!jobs.TryGetValue(job.Id, out var state))
        {
            return Results.NotFound();
        }

        state.Job = job;
        Console.WriteLine($"job {job.Id} updated");
        return Results.Ok();
    }
});

app.MapPut("joborder/{id:int}", (int id) => Record(() => jobs.GetValueOrDefault(id), "done", s => s.Done = true));
app.MapPut("joborder/error/{id:int}", (int id) => Record(() => jobs.GetValueOrDefault(id), "failed", s => s.Failed = true));

app.MapPut("joborder/status/{step}/{id:int}", (string step, int id) =>
    statusSteps.Contains(step) ? Record(() => jobs.GetValueOrDefault(id), $"step {step} done", s => s.StepsDone.Add(step)) : Results.NotFound());

app.MapPut("joborder/reprint/bauf/{mand:int}/{aufnr:int}", (int mand, int aufnr) =>
    Redo(mand, aufnr, "reprint bauf"));

app.MapPut("joborder/recreate/{step}/{mand:int}/{aufnr:int}", (string step, int mand, int aufnr) =>
    recreateSteps.Contains(step) ? Redo(mand, aufnr, $"recreate {step}") : Results.NotFound());

app.MapGet("image/image/{**path}", (string path) =>
{
    var file = Path.Combine(imageDir, path);
    return File.Exists(file) ? Results.File(Path.GetFullPath(file)) : Results.NotFound();
});

app.MapPost("FileUpload/upload", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var file = form.Files["file"];
    if (file is null)
    {
        return Results.BadRequest();
    }

    Directory.CreateDirectory(uploadDir);
    var savedName = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
    var savedPath = Path.GetFullPath(Path.Combine(uploadDir, savedName));
    await using (var target = File.Create(savedPath))
    {
        await file.CopyToAsync(target);
    }

    Console.WriteLine($"upload {file.FileName} saved as {savedPath}");
    return Results.Json(new
    {
        FileName = savedName,
        OriginalFileName = file.FileName,
        FileSize = file.Length,
        file.ContentType,
        UploadPath = savedPath,
        Url = $"{request.Scheme}://{request.Host}{request.PathBase}/{savedName}"
    });
});

app.Run();

JobState? Find(int mand, int aufnr) => jobs.Values.FirstOrDefault(s => s.Job.Mand == mand && s.Job.Aufnr == aufnr);

/// <summary>
/// Applies a change to the job the lookup finds and writes one console line, or answers 404.
/// </summary>
IResult Record(Func<JobState?> find, string what, Action<JobState> change)
{
    lock (jobs)
    {
        var state = find();
        if (state is null)
        {
            return Results.NotFound();
        }

        change(state);
        Console.WriteLine($"job {state.Job.Id}: {what}");
        return Results.Ok();
    }
}

IResult Redo(int mand, int aufnr, string what) =>
    Record(() => Find(mand, aufnr), $"{what} requested (mand {mand}, aufnr {aufnr})", s => s.Redone.Add(what));

/// <summary>
/// A stored job with what has been recorded for it.
/// </summary>
class JobState(AuftragsDataShop job)
{
    public AuftragsDataShop Job { get; set; } = job;
    public bool Done { get; set; }
    public bool Failed { get; set; }
    public HashSet<string> StepsDone { get; } = [];
    public List<string> Redone { get; } = [];
}
