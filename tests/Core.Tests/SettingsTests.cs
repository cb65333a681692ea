/*
 * Checks that Settings falls back to 4 download threads and no region lifting when settings.json
 * is missing, and returns the values once set.
 */
using System;
using System.IO;
using Xunit;

namespace Core.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreDefaultsWhenMissingAndKeptOnceSet()
        {
            string settingsFile = Path.Combine(AppContext.BaseDirectory, "config", "settings.json");
            // Deleting the file first makes the defaults observable even after other tests have
            // set values.
            if (File.Exists(settingsFile))
            {
                File.Delete(settingsFile);
            }
            Assert.Equal(4, Settings.GetDownloadThread());
            Assert.False(Settings.IsLiftingOfRegion());

            Settings.SetDownloadThread(7);
            Settings.SetLiftingOfRegion(true);

            Assert.Equal(7, Settings.GetDownloadThread());
            Assert.True(Settings.IsLiftingOfRegion());
        }
    }
}
