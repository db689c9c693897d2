/*
 * Exercises IniFile against a real file in a temporary folder; xUnit builds one instance per test
 * and calls Dispose afterwards, which deletes the folder with its file. The first test writes
 * several sections in mixed order and reads them back through a fresh IniFile. The second covers a
 * missing file, section or key.
 */
using System;
using System.IO;
using Ini;
using Xunit;

namespace Wrestling_Scoreboard.Tests
{
    public class IniFileTests : IDisposable
    {
        /// <summary>
        /// The Guid gives every test instance its own folder, so tests running in parallel never
        /// share a file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N"));
        private readonly string path;

        public IniFileTests()
        {
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, "settings.ini");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsRoundTripKeepsEachSectionApart()
        {
            IniFile ini = new IniFile(path);
            ini.IniWriteValue("Settings", "settings", "true");
            ini.IniWriteValue("ResetTime", "min", "2");
            ini.IniWriteValue("InjuryTime", "min", "1");
            ini.IniWriteValue("ResetTime", "sec", "30");
            // The value holds an '=' and still reads back whole, because IniReadValue splits only
            // at the first '='.
            ini.IniWriteValue("Sound", "buzzer", @"C:\Sounds\a=b\horn.wav");
            ini.IniWriteValue("UpperText", "text", "Güreş Şampiyonası");
            // Rewriting an existing key replaces its line in place, so the read below gives "3".
            ini.IniWriteValue("ResetTime", "min", "3");

            IniFile again = new IniFile(path);
            Assert.Equal("3", again.IniReadValue("ResetTime", "min"));
            Assert.Equal("30", again.IniReadValue("ResetTime", "sec"));
            Assert.Equal("1", again.IniReadValue("InjuryTime", "min"));
            Assert.Equal("true", again.IniReadValue("Settings", "settings"));
            Assert.Equal(@"C:\Sounds\a=b\horn.wav", again.IniReadValue("Sound", "buzzer"));
            Assert.Equal("Güreş Şampiyonası", again.IniReadValue("UpperText", "text"));
            // The "sec" key was written after [InjuryTime] existed; it must go into the existing
            // section, not under a second [ResetTime] header.
            Assert.Single(File.ReadAllLines(path), line => line == "[ResetTime]");
        }

        [Fact]
        public void MissingFileSectionOrKeyReadsEmptyAndWriteCreatesTheFile()
        {
            IniFile ini = new IniFile(path);
            Assert.Equal("", ini.IniReadValue("Dynamics", "r"));
            // Reading alone never creates the file.
            Assert.False(File.Exists(path));

            ini.IniWriteValue("Dynamics", "r", "1");
            Assert.True(File.Exists(path));
            Assert.Equal("1", ini.IniReadValue("Dynamics", "r"));
            Assert.Equal("", ini.IniReadValue("Sets", "r"));
            Assert.Equal("", ini.IniReadValue("Dynamics", "web"));
        }
    }
}
