using System;

namespace ValroNix.MobileCore.Constants
{
    /// <summary>
    /// The estimates server and the external parts service. The app talks to the primary
    /// environment, or to the secondary one when Settings.UseSecondaryEnvironment is set. Each
    /// address is read from an environment variable, with the written address as its default.
    /// </summary>
    public static class Api
    {
        public const string PrimaryApiType = "LIVE";
        public const string SecondaryApiType = "BETA";

        static readonly string PrimaryApiBase = Environment.GetEnvironmentVariable("VALRONIX_ESTIMATES_API_URL") ?? "https://api.estimates.example/";
        static readonly string SecondaryApiBase = Environment.GetEnvironmentVariable("VALRONIX_ESTIMATES_SECONDARY_API_URL") ?? "https://api-stage.estimates.example/";

        public static string ApiBase => Helpers.Settings.UseSecondaryEnvironment ? SecondaryApiBase : PrimaryApiBase;

        public static string ApiType => Helpers.Settings.UseSecondaryEnvironment ? SecondaryApiType : PrimaryApiType;

        public static readonly TimeSpan ApiDefaultTimeout = TimeSpan.FromSeconds(30);

        public static readonly string ExternalPartsApiBase = Environment.GetEnvironmentVariable("VALRONIX_EXTERNAL_PARTS_API_URL") ?? "https://parts.api.example/";

        public static readonly string ExternalPartsApiKey = Environment.GetEnvironmentVariable("VALRONIX_EXTERNAL_PARTS_API_KEY") ?? string.Empty;
    }
}
