/*
 * Checks the WMA-to-MP3 converter and the ID3 tag reader against real audio files made by the
 * ffmpeg command-line tool. The assembly attribute runs all tests in the assembly one at a time,
 * since other test classes change the process-wide current directory and start the static Server.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSP_RSS.Tests
{
    public class ConvertTests
    {
        // Makes a few seconds of tone with ffmpeg, with any extra arguments before the output
        public static string makeAudio(string path, string extra = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The lavfi sine source makes the tone, and ffmpeg picks the output format from the
            // path's extension. The extra options sit between input and output, so options such as
            // -metadata apply to the output file. The exit code is never checked.
            Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -v error -y -f lavfi -i sine=duration=2 " + extra + " \"" + path + "\"") { UseShellExecute = false });
            ffmpeg.WaitForExit();
            return path;
        }

        public static string tempFolder()
        {
            // The "N" format gives 32 hex digits without dashes, so each call gets a new folder.
            string dir = Path.Combine(Path.GetTempPath(), "psp_rss_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Whether a process holds the file open
        static bool isOpen(string path)
        {
            // Lists every /proc/<pid>/fd link whose target is this path, with permission errors
            // thrown away. Any output line at all means some process has the file open. This only
            // works on Linux.
            Process find = Process.Start(new ProcessStartInfo("sh", "-c \"find /proc/[0-9]*/fd -lname '" + path + "' 2>/dev/null\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string open = find.StandardOutput.ReadToEnd();
            find.WaitForExit();
            return open != "";
        }

        [Fact]
        public void convertWMA_MP3MakesAnMp3AndFailsLeavingNoFileOpen()
        {
            string dir = tempFolder();
            string wma = makeAudio(Path.Combine(dir, "song.wma"));
            string mp3 = Path.Combine(dir, "song.mp3");

            Assert.True(AudioConvert.convertWMA_MP3(wma, mp3));
            byte[] bytes = File.ReadAllBytes(mp3);
            Assert.True(bytes.Length > 1000);
            // An ffmpeg file starting with an ID3 header would fail here: the output must begin
            // directly with the MPEG audio frame sync bits.
            Assert.Equal(0xFF, bytes[0]);
            Assert.Equal(0xE0, bytes[1] & 0xE0);

            // A missing source file and an output folder that does not exist must both return
            // false rather than throw.
            Assert.False(AudioConvert.convertWMA_MP3(Path.Combine(dir, "missing.wma"), Path.Combine(dir, "x.mp3")));
            Assert.False(AudioConvert.convertWMA_MP3(wma, Path.Combine(dir, "missing", "x.mp3")));
            System.Threading.Thread.Sleep(1000);//time for a decoder left running to open the song
            Assert.False(isOpen(wma));
        }

        [Fact]
        public void readID3TagsGivesTheTagsOrNullFields()
        {
            string dir = tempFolder();
            string mp3 = makeAudio(Path.Combine(dir, "song.mp3"), "-metadata title=Tune -metadata artist=Band -metadata album=Record");

            MP3File tags = ShellID3TagReader.ReadID3Tags(mp3);
            Assert.Equal("Tune", tags.SongTitle);
            Assert.Equal("Band", tags.ArtistName);
            Assert.Equal("Record", tags.AlbumName);

            // A missing file still returns an MP3File, with every tag field null.
            MP3File missing = ShellID3TagReader.ReadID3Tags(Path.Combine(dir, "missing.mp3"));
            Assert.Null(missing.SongTitle);
            Assert.Null(missing.ArtistName);
            Assert.Null(missing.AlbumName);
        }
    }
}
