/*
 * Checks that system settings survive a save and reload: it changes the last project path on the
 * loaded instance, saves, reloads, then compares the new instance with the changed one.
 */
using System.Linq;
using IXRIFEN.MIO.DataControlLogic;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    [Collection("Shipped data")]
    public class SystemSettingsTests
    {
        [Fact]
        public void SavedSettingsLoadBackEqual()
        {
            SystemSettings.LoadSystemSettings();
            SystemSettings before = SystemSettings.SystemSetting;
            before.LastProjectFilePath = "/projects/Line 1.mio";

            SystemSettings.SaveSystemSettings();
            SystemSettings.LoadSystemSettings();

            SystemSettings after = SystemSettings.SystemSetting;
            // Reloading must replace the static instance, so the checks below compare values read
            // back from the saved settings rather than the same object.
            Assert.NotSame(before, after);
            Assert.Equal("/projects/Line 1.mio", after.LastProjectFilePath);
            Assert.Equal(before.CurrentAppLanguage, after.CurrentAppLanguage);
            // Field buses and languages are compared through chosen members, so the test does not
            // depend on how those objects define equality.
            Assert.Equal(before.FieldBuses.Select(f => (f.Id, f.Name, f.MaximumHeaderLimit)), after.FieldBuses.Select(f => (f.Id, f.Name, f.MaximumHeaderLimit)));
            Assert.Equal(before.SupportedLanguages.Select(l => l.LanguageName), after.SupportedLanguages.Select(l => l.LanguageName));
        }
    }
}
