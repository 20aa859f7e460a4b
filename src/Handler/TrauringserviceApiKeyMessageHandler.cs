/*
 * Delegating HTTP handler that puts an API key header on each outgoing request before passing the
 * request on down the handler pipeline. The key is read from the injected AuthSettings on every
 * send, so the header carries whatever ApiKey holds at that moment.
 */
using Microsoft.Extensions.Logging;
using Trauringservice.Client.Settings;

namespace Trauringservice.Client.Handler;

public sealed class TrauringserviceApiKeyMessageHandler : DelegatingHandler
{
    private const string HeaderName = "X-Api-Key";

    private readonly ILogger<TrauringserviceApiKeyMessageHandler> _logger;
    private readonly AuthSettings _authSettings;

    public TrauringserviceApiKeyMessageHandler(ILogger<TrauringserviceApiKeyMessageHandler> logger,
        AuthSettings authSettings)
    {
        _logger = logger;
        _authSettings = authSettings;
        _logger.LogTrace("TrauringserviceApiKeyMessageHandler created.");
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        _logger.LogTrace("add api key header");

        // Removing the header first keeps a single key value when a request already carries one,
        // because Add would otherwise append a second value.
        request.Headers.Remove(HeaderName);
        request.Headers.Add(HeaderName, _authSettings.ApiKey);

        return base.SendAsync(request, cancellationToken);
    }
}
