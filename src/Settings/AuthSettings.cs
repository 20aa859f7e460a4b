/*
 * Holds the API key that the message handler writes into X-Api-Key.
 */
namespace Trauringservice.Client.Settings;

public class AuthSettings
{
    public string ApiKey { get; set; }
}
