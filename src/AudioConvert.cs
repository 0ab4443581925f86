/*
 * Reads a WMA file through WmaStream and writes its samples to a new MP3 file through Mp3Writer,
 * using the stream's own format. It returns true once the read loop ends and the writer is closed,
 * and false if any step throws. The WMA reader is closed in finally either way.
 */
using System;
using Yeti.WMFSdk;
using Yeti.MMedia;
using Yeti.MMedia.Mp3;
using System.IO;
namespace PSP_RSS
{
    public class AudioConvert
    {//Converts WMA to MP3 so that it can be played on a psp.
        public static bool convertWMA_MP3(string wma_path, string mp3_path)
        {
            WmaStream wma = null;
            Mp3Writer mp3 = null;
            try
            {
                wma = new WmaStream(wma_path);
                // FileMode.Create makes a new file, or empties an existing one, at mp3_path.
                mp3 = new Mp3Writer(new FileStream(mp3_path, FileMode.Create), wma.Format);
                byte[] buffer = new byte[wma.SampleSize * 2];

                int size;
                // A Read result of 0 ends the loop, and only the first size bytes of each fill are
                // written.
                while ((size = wma.Read(buffer, 0, buffer.Length)) > 0)
                {
                    mp3.Write(buffer, 0, size);
                }
                mp3.Close();
                return true;
            }
            catch (Exception)
            {
                //the writer is closed so that its file is not left open
                if (mp3 != null)
                {
                    try
                    {
                        mp3.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                return false;
            }
            finally
            {
                if (wma != null)
                {
                    wma.Close();
                }
            }
        }
    }
}
