/*
 * Shared serializer options: names are written as declared and matched case-insensitively when
 * reading.
 */
using System.Text.Json;

namespace Trauringservice.Client.Settings;

public static class JsonSettings
{
    public static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = null,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true
    };
}
