namespace BrasaFen.Client;

public static class EnvVars {
    /// <summary>
    /// Gets the base URL from the environment variables.
    /// </summary>
    /// <returns>The base URL as a string.</returns>
    public static string GetBaseUrl() {
        // Only a null variable falls back to the fixed catalogue URL; an empty value is returned
        // as is.
        return Environment.GetEnvironmentVariable("BASE_URL") ?? "https://fonts.bunny.net";
    }
}
