// Stand-in for the Yeti WMA reader (Windows Media Format SDK) and LAME MP3 writer, which need
// Windows DLLs: WmaStream decodes with Debian's ffmpeg and Mp3Writer encodes with Debian's lame.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Yeti.MMedia;

namespace Yeti.MMedia
{
    // The PCM format of the decoded audio
    public class WaveFormat
    {
        public int SamplesPerSec;
        public int BitsPerSample;
        public int Channels;

        public WaveFormat(int samplesPerSec, int bitsPerSample, int channels)
        {
            SamplesPerSec = samplesPerSec;
            BitsPerSample = bitsPerSample;
            Channels = channels;
        }
    }
}

namespace Yeti.WMFSdk
{
    public class WmaStream
    {
        private Process ffmpeg;
        private Stream pcm;
        public WaveFormat Format = new WaveFormat(44100, 16, 2);

        public WmaStream(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No such WMA file", path);
            }
            ProcessStartInfo start = new ProcessStartInfo("ffmpeg", "-nostdin -v error -i \"" + path + "\" -f s16le -ar 44100 -ac 2 -");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            ffmpeg = Process.Start(start);
            pcm = ffmpeg.StandardOutput.BaseStream;
        }

        // Bytes in a tenth of a second of the PCM
        public int SampleSize
        {
            get { return Format.SamplesPerSec * Format.Channels * Format.BitsPerSample / 80; }
        }

        // 0 at the end; a file ffmpeg could not decode throws there
        public int Read(byte[] buffer, int offset, int count)
        {
            int size = pcm.Read(buffer, offset, count);
            if (size == 0)
            {
                ffmpeg.WaitForExit();
                if (ffmpeg.ExitCode != 0)
                {
                    throw new IOException("ffmpeg could not decode the WMA file");
                }
            }
            return size;
        }

        // Closes the PCM; ffmpeg, if it is still decoding, stops at the closed pipe
        public void Close()
        {
            pcm.Close();
            ffmpeg.WaitForExit();
        }
    }
}

namespace Yeti.MMedia.Mp3
{
    public class Mp3Writer
    {
        private Process lame;
        private Thread copier;
        private Stream output;

        public Mp3Writer(Stream output, WaveFormat format)
        {
            this.output = output;
            string rate = (format.SamplesPerSec / 1000.0).ToString(CultureInfo.InvariantCulture);
            ProcessStartInfo start = new ProcessStartInfo("lame", "--quiet -r -s " + rate + " --bitwidth " + format.BitsPerSample + (format.Channels == 1 ? " -m m" : "") + " - -");
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            lame = Process.Start(start);
            // lame's MP3 goes into the stream while the PCM is still being written
            copier = new Thread(delegate() { lame.StandardOutput.BaseStream.CopyTo(output); });
            copier.Start();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            lame.StandardInput.BaseStream.Write(buffer, offset, count);
        }

        public void Close()
        {
            lame.StandardInput.Close();
            copier.Join();
            lame.WaitForExit();
            output.Close();
        }
    }
}
