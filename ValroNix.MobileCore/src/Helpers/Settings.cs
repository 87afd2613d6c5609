namespace ValroNix.MobileCore.Helpers
{
    // This is the Settings static class that can be used in your Core solution or in any
    // of your client applications. All settings are laid out the same exact way with getters
    // and setters.
    public static class Settings
    {
        #region Setting Constants

        private const string SettingsKey = "settings_key";
        static readonly string SettingsDefault = string.Empty;
        /// <summary>
        /// The stored key string differs from the constant's name, so renaming it would drop values
        /// already saved on devices.
        /// </summary>
        private const string UseSecondaryEnvironmentKey = "use_staging_key";
		private const string EnvironmentSettingsEnabledKey = "environment_settings_enabled_key";

        #endregion

        /// <summary>
        /// Every property reads and writes straight through the platform settings store, so no
        /// value is cached here.
        /// </summary>
        private static Plugin.Settings.Abstractions.ISettings AppSettings => Plugin.Settings.CrossSettings.Current;

        public static string GeneralSettings
        {
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
		}

		public static bool UseSecondaryEnvironment
		{
			// Both environment flags read as false until something has written them.
			get => AppSettings.GetValueOrDefault(UseSecondaryEnvironmentKey, false);
			set => AppSettings.AddOrUpdateValue(UseSecondaryEnvironmentKey, value);
		}

		public static bool EnvironmentSettingsEnabled
		{
			get => AppSettings.GetValueOrDefault(EnvironmentSettingsEnabledKey, false);
			set => AppSettings.AddOrUpdateValue(EnvironmentSettingsEnabledKey, value);
		}

	}
}
