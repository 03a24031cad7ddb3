/*
 * Logs an error carrying a unique marker, then reads the whole LCC25 log file under local
 * application data and expects both the marker and the level and product tag.
 */
using System;
using System.IO;
using Thorlabs.Device.Shared.Helper;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class LogHelperTests
    {
        [Fact]
        public void WritesTheProductLogFile()
        {
            // A new GUID on each run, so text left in the file by earlier runs cannot satisfy the
            // check.
            var marker = Guid.NewGuid().ToString();

            LogHelper.Error(marker);

            // The same path the support window reads.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Thorlabs\LCC25", "log.txt");
            var text = File.ReadAllText(file);
            Assert.Contains("[ERROR] (LCC25)", text);
            Assert.Contains(marker, text);
        }
    }
}
