/*
 * Runs the HTTP server the PSP talks to. startServer opens an HttpListener on Form1's port and
 * passes it to a background thread that answers one request at a time. answer splits each path
 * into a route, a number and a name, then sends the HTML start page, an RSS feed built from the
 * form's lists, a playlist as a feed, an MP3 converted from a WMA file, a feed icon or a listed
 * file, or a 404 when nothing fits. Names are turned back into files with Myfunc.getFullpath, and
 * links are written with Myfunc.getUrlPath. The static listener is the only shared state, and
 * stopServer closes it to end its thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace PSP_RSS
{
    public class Server
    {
        //Converted WMA files are kept in this folder, beside fileData.txt
        public const string wmaFolder = "WMA";
        /// <summary>
        /// The running listener, or null when none is running. Only one is kept, so stopServer has
        /// to come before each new startServer.
        /// </summary>
        private static HttpListener listener;

        public static void startServer(Form1 f1)
        {
            //Serves the feeds and files on f1.port, one request at a time on a background thread
            HttpListener current = new HttpListener();
            current.Prefixes.Add("http://*:" + f1.port + "/");
            try
            {
                current.Start();
            }
            catch (HttpListenerException hle)
            {
                MessageBox.Show("Error starting the server on port " + f1.port + ": " + hle.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            listener = current;
            // The thread is given its own listener rather than the static field, so closing one
            // listener ends only the thread serving it.
            Thread thread = new Thread(delegate() { serve(f1, current); });
            // A background thread does not keep the process alive after the window closes.
            thread.IsBackground = true;
            thread.Start();
        }

        public static void stopServer()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        private static void serve(Form1 f1, HttpListener current)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Blocks until a request arrives; closing the listener makes it throw.
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;//the server was stopped
                }
                try
                {
                    answer(f1, context.Request, context.Response);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // An error while answering or sending drops only this connection, and the loop
                    // goes on to the next request.
                    context.Response.Abort();//the client went away
                }
            }
        }

        private static void answer(Form1 f1, HttpListenerRequest request, HttpListenerResponse response)
        {
            //The addresses are those of Myfunc.getUrlPath: /TYPE/like/name, so ip is the host:port the PSP asked
            string ip = request.UserHostName;
            // Appending three slashes makes sure parts[1] to parts[3] exist. "/" becomes "////",
            // which splits into five empty strings and leads to the start page, while
            // "/MUSIC/1/song.mp3" gives "", "MUSIC", "1", "song.mp3" and then empty strings.
            string[] parts = (Uri.UnescapeDataString(request.Url.AbsolutePath) + "///").Split('/');
            // A number other than 1 picks a same-named entry: for "/MUSIC/2/song.mp3" the name
            // looked up is "song.mp3 (2)".
            string like = parts[2] == "1" ? "" : " (" + parts[2] + ")";
            string[] feeds = { "MUSIC", "PHOTO", "VIDEO", "ALL" };
            byte[] body = null;
            string file = null;
            string type = "application/rss+xml";
            try
            {
                if (parts[1] == "")
                {
                    body = page(f1, ip, feeds);
                    type = "text/html; charset=utf-8";
                }
                else if (parts[1] == "XML")
                {
                    // An unknown feed name gives -1, so lists[-1] throws, and the catch below
                    // turns that into a 404.
                    int i = Array.IndexOf(feeds, parts[3]);
                    ListBox[] lists = { f1.musicList, f1.photoList, f1.videoList };
                    // The items are copied when the request arrives. The All feed starts with the
                    // music entries and then adds photos and videos.
                    ArrayList entries = new ArrayList(i < 3 ? lists[i].Items : f1.musicList.Items);
                    if (i == 3)
                    {
                        entries.AddRange(f1.photoList.Items);
                        entries.AddRange(f1.videoList.Items);
                    }
                    string icon = f1.rssTitleIcons[i] == "" ? null : Myfunc.getUrlPath(i.ToString(), ip, 4, f1);
                    body = feed(f1, ip, f1.rssTitles[i], icon, entries, i);
                }
                else if (parts[1] == "LIST")
                {
                    //The playlist's songs, added to the lists as needed; its paths may hold Windows' backslashes
                    string name = parts[4].Substring(0, parts[4].Length - 3) + parts[3] + like;
                    string playlist = Myfunc.getFullpath(f1, name);
                    ArrayList entries = new ArrayList();
                    foreach (string item in Myfunc.getPlayListItems(playlist))
                    {
                        // Relative entries are resolved against the playlist's own folder, while
                        // rooted ones stay as they are because Path.Combine keeps a rooted second
                        // argument. A null entry becomes "", which fails File.Exists and is
                        // skipped.
                        string path = item == null ? "" : Path.GetFullPath(Path.Combine(Path.GetDirectoryName(playlist), item.Replace('\\', Path.DirectorySeparatorChar)));
                        if (File.Exists(path) && Myfunc.addFile(f1, path))
                        {
                            // An entry is listed only when Myfunc.addFile returns true, and it is
                            // named by its stored path so that feed can look it up.
                            entries.Add(Myfunc.fileName(Myfunc.getStoredpath(f1, path)));
                        }
                    }
                    body = feed(f1, ip, name, null, entries, 3);
                }
                else if (parts[1] == "WMA")
                {
                    //Converted once, then the same MP3 is sent again
                    string wma = Myfunc.getFullpath(f1, parts[3].Substring(0, parts[3].Length - 3) + "wma" + like);
                    // The cache name carries the number, so "/WMA/2/song.mp3" converts "song.wma
                    // (2)" into WMA/2 song.mp3.
                    file = Path.Combine(wmaFolder, parts[2] + " " + parts[3]);
                    type = "audio/mpeg";
                    Directory.CreateDirectory(wmaFolder);
                    // An MP3 already in the cache is sent without converting again.
                    if (!File.Exists(file) && !AudioConvert.convertWMA_MP3(wma, file))
                    {
                        // A failed conversion's partial file is deleted so that it is neither
                        // cached nor sent; the request then gets a 404.
                        File.Delete(file);
                    }
                }
                else if (parts[1] == "ICON")
                {
                    // A non-numeric index throws and ends in a 404. A feed with no icon holds "",
                    // which fails File.Exists.
                    file = f1.rssTitleIcons[int.Parse(parts[3])];
                    type = mimeType(f1, file);
                }
                else if (Array.IndexOf(feeds, parts[1]) >= 0)
                {
                    file = Myfunc.getFullpath(f1, parts[3] + like);
                    type = mimeType(f1, file);
                }
            }
            catch (Exception)
            {
                //an address that doesn't fit is not found
            }
            // A 404 is sent only when nothing was built and there is no existing file. A file that
            // exists but cannot be opened throws below, and serve then aborts the response.
            if (body == null && (file == null || !File.Exists(file)))
            {
                response.StatusCode = 404;
                return;
            }
            response.ContentType = type;
            Stream data = body == null ? File.OpenRead(file) : (Stream)new MemoryStream(body);
            // The length is set before anything is copied to the output stream.
            response.ContentLength64 = data.Length;
            data.CopyTo(response.OutputStream);
            data.Close();
        }

        private static string mimeType(Form1 f1, string file)
        {
            //The MIME type of the fileTypes row whose ending the file has
            for (int j = 0; j < f1.fileTypesL; j++)
            {
                // The name is lowercased, so ".MP3" matches as well. The first matching row wins,
                // and an unlisted ending falls through to octet-stream.
                if (file.ToLower().EndsWith(f1.fileTypes[j, 0]))
                {
                    return f1.fileTypes[j, 2];
                }
            }
            return "application/octet-stream";
        }

        private static byte[] page(Form1 f1, string ip, string[] feeds)
        {
            //The page the PSP's browser opens to add the feeds as channels
            StringBuilder html = new StringBuilder("<html><head><title>PSP_RSS</title></head><body>");
            for (int i = 0; i < feeds.Length; i++)
            {
                // The links follow the order MUSIC, PHOTO, VIDEO, ALL, which matches the rssTitles
                // indexes; only the link text is HTML-encoded.
                html.Append("<a href=\"" + Myfunc.getUrlPath(feeds[i], ip, 5, f1) + "\">" + WebUtility.HtmlEncode(f1.rssTitles[i]) + "</a><br>");
            }
            foreach (string list in f1.playList.Items)
            {
                html.Append("<a href=\"" + Myfunc.getUrlPath(list, ip, 6, f1) + "\">" + WebUtility.HtmlEncode(list) + "</a><br>");
            }
            return Encoding.UTF8.GetBytes(html + "</body></html>");
        }

        private static byte[] feed(Form1 f1, string ip, string title, string icon, ArrayList entries, int type)
        {
            //An RSS 2.0 feed with an item for each entry, its enclosure at getUrlPath
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF-8 is written without a byte order mark.
            settings.Encoding = new UTF8Encoding(false);
            XmlWriter w = XmlWriter.Create(ms, settings);
            w.WriteStartElement("rss");
            w.WriteAttributeString("version", "2.0");
            w.WriteStartElement("channel");
            w.WriteElementString("title", title);
            w.WriteElementString("link", "http://" + ip + "/");
            w.WriteElementString("description", title);
            if (icon != null)
            {
                w.WriteStartElement("image");
                w.WriteElementString("url", icon);
                w.WriteElementString("title", title);
                w.WriteElementString("link", "http://" + ip + "/");
                w.WriteEndElement();
            }
            foreach (string entry in entries)
            {
                string file = Myfunc.getFullpath(f1, entry);
                string itemTitle = entry;
                string description = "";
                // ID3 tags are read only for entries in the music list, and they replace the title
                // only when the tag title is not empty.
                if (f1.musicList.Items.Contains(entry))
                {
                    MP3File tags = ShellID3TagReader.ReadID3Tags(file);
                    if (!string.IsNullOrEmpty(tags.SongTitle))
                    {
                        itemTitle = tags.SongTitle;
                        description = tags.ArtistName + " - " + tags.AlbumName;
                    }
                }
                bool wma = Myfunc.getFileType(f1, entry) == "wma";
                w.WriteStartElement("item");
                w.WriteElementString("title", itemTitle);
                w.WriteElementString("description", description);
                w.WriteStartElement("enclosure");
                w.WriteAttributeString("url", Myfunc.getUrlPath(entry, ip, wma ? 7 : type, f1));
                w.WriteAttributeString("length", new FileInfo(file).Length.ToString());
                // WMA entries are announced as MPEG audio, since their enclosure leads to the
                // converted MP3.
                w.WriteAttributeString("type", wma ? "audio/mpeg" : mimeType(f1, file));
                w.WriteEndElement();
                w.WriteEndElement();
            }
            // Closes the still-open channel and rss elements.
            w.WriteEndDocument();
            w.Flush();
            return ms.ToArray();
        }
    }
}
