using System.Net;

namespace Client.Tests;

/// <summary>
/// Innermost handler of the test client: keeps each request as it arrived and answers the
/// response the test sets.
/// </summary>
public sealed class RecordingHandler : HttpMessageHandler
{
    public sealed record Recorded(HttpMethod Method, string Uri, string[] ApiKeys, string? ContentType, string Body);

    public List<Recorded> Requests { get; } = [];

    public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;

    public string Answer { get; set; } = "";

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var body = request.Content is null ? "" : await request.Content.ReadAsStringAsync(cancellationToken);
        var keys = request.Headers.TryGetValues("X-Api-Key", out var values) ? values.ToArray() : [];
        Requests.Add(new Recorded(request.Method, request.RequestUri!.PathAndQuery, keys,
            request.Content?.Headers.ContentType?.MediaType, body));
        return new HttpResponseMessage(Status) { Content = new StringContent(Answer) };
    }
}
