/*
 * Plain settings holder carrying a service URL and an application name as strings.
 */
namespace Trauringservice.Client.Settings;

public class ServiceSettings
{
    public string ServiceUrl { get; set; }

    public string AppName { get; set; }
}
