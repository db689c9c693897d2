/*
 * Checks the files found in the Resources folder of the test output: the shipped SQLite database,
 * the web remote page and the buzzer sound. Each database case works on a temporary copy, so the
 * shipped file stays unchanged. The page test only looks for fixed substrings, and the sound test
 * reads fields of the WAV header and counts loud bytes.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Wrestling_Scoreboard.Tests
{
    /// <summary>
    /// The files that Properties.Resources embeds, as MainWindow uses them.
    /// </summary>
    public class ResourceTests
    {
        private static string Resource(string name)
        {
            // Resources are looked up beside the test binaries, so they must be copied to the
            // output folder.
            return Path.Combine(AppContext.BaseDirectory, "Resources", name);
        }

        [Theory]
        [InlineData("match_detail")]
        [InlineData("match_no")]
        [InlineData("match_type")]
        [InlineData("team")]
        [InlineData("player")]
        public void ListsAddShowAndDeleteItemsInTheShippedDatabase(string table)
        {
            string copy = Path.Combine(Path.GetTempPath(), "db-" + Guid.NewGuid().ToString("N") + ".db");
            File.Copy(Resource("db.db"), copy);
            try
            {
                // With pooling off, disposing the connection closes the file, so File.Delete in
                // the finally block can remove the copy.
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + copy + ";Pooling=False"))
                {
                    conn.Open();
                    SqliteCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "INSERT INTO [" + table + "] (FIELD) VALUES (@val)";
                    cmd.Parameters.AddWithValue("@val", "Zeta");
                    cmd.ExecuteNonQuery();
                    // The same command runs again with only the parameter value changed, inserting
                    // a second row.
                    cmd.Parameters["@val"].Value = "Alpha";
                    cmd.ExecuteNonQuery();

                    // The rows went in as Zeta then Alpha, so Alpha coming first proves the sort;
                    // exactly two rows being read also requires each shipped table to start empty.
                    cmd.CommandText = "SELECT * FROM [" + table + "] ORDER BY Field ASC";
                    long id;
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        Assert.True(reader.Read());
                        Assert.Equal("Alpha", reader["Field"]);
                        // SQLite integers come back as Int64, hence the cast to long.
                        id = (long)reader["ID"];
                        Assert.True(reader.Read());
                        Assert.Equal("Zeta", reader["Field"]);
                        Assert.False(reader.Read());
                    }

                    cmd.CommandText = "DELETE FROM [" + table + "] WHERE ID=@id";
                    cmd.Parameters.AddWithValue("@id", id.ToString());
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "SELECT Field FROM [" + table + "]";
                    // ExecuteScalar returns the first column of the first row; after the delete
                    // only Zeta is left.
                    Assert.Equal("Zeta", cmd.ExecuteScalar());
                }
            }
            finally
            {
                File.Delete(copy);
            }
        }

        [Fact]
        public void WebRemotePageHoldsTheNamesAndSendsEveryCommandAfterThePin()
        {
            string page = File.ReadAllText(Resource("remotewithcode.html"), Encoding.UTF8);
            foreach (string name in new[] { "leftSideTeam", "rightSideTeam", "leftSidePlayer", "rightSidePlayer" })
            {
                Assert.Contains(name, page);
            }
            foreach (string command in new[] { "mcs", "mcp", "sh1", "shc", "sa1", "sac", "ph1", "phc", "pa1", "pac" })
            {
                Assert.Contains("send('" + command + "')", page);
            }
            // The fetch URL is built from the pin field's value followed by the command, so every
            // command is sent after the pin.
            Assert.Contains("fetch('/' + document.getElementById('pin').value + command", page);
        }

        [Fact]
        public void BuzzerIsAboutOneSecondOfAudiblePcm()
        {
            byte[] wav = File.ReadAllBytes(Resource("buzz.wav"));
            Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
            Assert.Equal("WAVE", Encoding.ASCII.GetString(wav, 8, 4));
            // Offset 20 of a WAV header holds the audio format, and 1 means uncompressed PCM.
            Assert.Equal(1, BitConverter.ToInt16(wav, 20));
            int bytesPerSecond = BitConverter.ToInt32(wav, 28);
            // Byte rate sits at offset 28; reading the data length at 40 assumes the canonical
            // 44-byte header, where the data chunk directly follows a 16-byte fmt chunk.
            int dataLength = BitConverter.ToInt32(wav, 40);
            // The data must last between half a second and two seconds: a byte rate of 22050
            // allows 11025 to 44100 bytes.
            Assert.InRange(dataLength, bytesPerSecond / 2, bytesPerSecond * 2);
            int loud = 0;
            for (int i = 44; i < wav.Length; i++)
            {
                // Each byte is taken as an unsigned 8-bit sample with silence at 128; one more
                // than 16 away from it counts as loud.
                if (Math.Abs(wav[i] - 128) > 16) loud++;
            }
            Assert.True(loud > dataLength / 2);
        }
    }
}
