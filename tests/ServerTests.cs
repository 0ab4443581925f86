/*
 * Checks the HTTP server's answers: RSS feeds at /XML/<n>/<kind>, media at /MUSIC, /WMA and /ICON,
 * and playlist feeds at /LIST. xUnit builds a new ServerTests for each test, so the constructor
 * starts the static Server on a fresh port with a fresh Form1, and Dispose stops it. Because the
 * server is static and shared, tests in this class cannot overlap, and the assembly-wide setting
 * prevents that.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Xunit;

namespace PSP_RSS.Tests
{
    // Each test has a server of its own on a free port of this machine, stopped after it
    public class ServerTests : IDisposable
    {
        string dir;
        Form1 f1;
        string host;

        public ServerTests()
        {
            f1 = LibraryTests.newForm(out dir);
            f1.port = freePort();
            host = "http://127.0.0.1:" + f1.port;
            Server.startServer(f1);
        }

        public void Dispose()
        {
            Server.stopServer();
        }

        public static int freePort()
        {
            // Port 0 lets the system pick an unused loopback port. Stopping the probe frees it so
            // the server can bind to it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static byte[] get(string url)
        {
            return new WebClient().DownloadData(url);
        }

        static XElement[] feedItems(string url, string what)
        {
            return XDocument.Parse(new WebClient().DownloadString(url)).Descendants(what).ToArray();
        }

        [Fact]
        public void theMusicFeedListsSongsWithTagsAndServesThem()
        {
            // The '&' in the name checks that the enclosure URL is escaped and that the XML stays
            // well formed.
            string tagged = ConvertTests.makeAudio(Path.Combine(dir, "a&b.mp3"), "-metadata title=Tune -metadata artist=Band -metadata album=Record");
            f1.addAddedFile(tagged);
            f1.addAddedFile(LibraryTests.makeFile(dir, "plain.mp3"));

            XElement[] items = feedItems(host + "/XML/1/MUSIC", "item");
            Assert.Equal("Music", items[0].Parent.Element("title").Value);
            // The tagged song takes its title from the ID3 tag. plain.mp3 holds only text and has
            // no tags, so its file name is used instead.
            Assert.Equal(new[] { "Tune", "plain.mp3" }, items.Select(item => item.Element("title").Value));
            Assert.Equal("Band - Record", items[0].Element("description").Value);
            string url = items[0].Element("enclosure").Attribute("url").Value;
            // The '&' is percent-encoded as %26.
            Assert.Equal(host + "/MUSIC/1/a%26b.mp3", url);
            Assert.Equal("audio/mpeg", items[0].Element("enclosure").Attribute("type").Value);
            Assert.Equal(File.ReadAllBytes(tagged), get(url));
            // a name that ends another listed name is served as itself
            f1.addAddedFile(LibraryTests.makeFile(dir, "lain.mp3"));
            // makeFile writes the file's own name as its content, so the body shows that lain.mp3
            // was served and not plain.mp3.
            Assert.Equal("lain.mp3", new WebClient().DownloadString(host + "/MUSIC/1/lain.mp3"));
        }

        [Fact]
        public void aWmaSongIsServedAsAnMp3AndClearedOnRequest()
        {
            f1.addAddedFile(ConvertTests.makeAudio(Path.Combine(dir, "song.wma")));

            string url = feedItems(host + "/XML/1/ALL", "enclosure")[0].Attribute("url").Value;
            Assert.Equal(host + "/WMA/1/song.mp3", url);
            byte[] mp3 = get(url);
            Assert.Equal(0xFF, mp3[0]);
            // A second request gives identical bytes, served from the converted copy in
            // Server.wmaFolder.
            Assert.Equal(mp3, get(url));

            Myfunc.deleteTempfile(f1);
            Assert.NotEmpty(Directory.GetFiles(Server.wmaFolder));
            f1.clearWMA = true;
            // deleteTempfile keeps converted files unless clearWMA is set.
            Myfunc.deleteTempfile(f1);
            Assert.Empty(Directory.GetFiles(Server.wmaFolder));
        }

        [Fact]
        public void anM3uPlaylistIsAFeedOfItsSongs()
        {
            f1.addAddedFile(LibraryTests.makeFile(Path.Combine(dir, "x"), "party.m3u"));
            f1.addAddedFile(LibraryTests.makeFile(Path.Combine(dir, "x"), "one.mp3"));
            LibraryTests.makeFile(Path.Combine(dir, "y"), "sub/one.mp3");
            string playlist = LibraryTests.makeFile(Path.Combine(dir, "y"), "party.m3u");
            // The relative entry uses a backslash and must resolve against the playlist's own
            // folder. gone.mp3 does not exist and must be left out. The #EXTINF names are not used
            // as titles.
            File.WriteAllText(playlist, "#EXTM3U\n#EXTINF:1,One\nsub\\one.mp3\n#EXTINF:1,Gone\ngone.mp3\n");
            f1.addAddedFile(playlist);

            string page = new WebClient().DownloadString(host + "/");
            Assert.Contains(host + "/LIST/2/m3u/party.XML", page);
            // asked twice: the song it added the first time is not added again
            feedItems(host + "/LIST/2/m3u/party.XML", "item");
            XElement[] items = feedItems(host + "/LIST/2/m3u/party.XML", "item");
            // The song's name clashes with x/one.mp3 already in the library, so it is numbered "
            // (2)". Reading the feed adds it to the music list once, not once per request.
            Assert.Equal(new[] { "one.mp3 (2)" }, items.Select(item => item.Element("title").Value));
            Assert.Equal(new[] { "one.mp3", "one.mp3 (2)" }, f1.musicList.Items.Cast<string>());
        }

        [Fact]
        public void aFeedIconIsServedAndThePortCanMove()
        {
            string icon = LibraryTests.makeFile(dir, "icon.png");
            f1.rssTitleIcons[1] = icon;

            string url = feedItems(host + "/XML/1/PHOTO", "image")[0].Element("url").Value;
            // Index 1 of rssTitleIcons belongs to the PHOTO feed, and its icon is served at
            // /ICON/1/1.
            Assert.Equal(host + "/ICON/1/1", url);
            Assert.Equal(File.ReadAllBytes(icon), get(url));

            int port = freePort();
            // Changing the spinner moves the server: the new port serves the icon and the old URL
            // no longer connects.
            f1.portUpDown.Value = port;
            Assert.Equal(File.ReadAllBytes(icon), get("http://127.0.0.1:" + port + "/ICON/1/1"));
            Assert.Throws<WebException>(() => get(url));
        }

        [Fact]
        public void unknownAddressesAreNotFound()
        {
            // These are an unknown prefix, an unlisted file, an icon index with no icon set, and
            // an unknown feed kind. Each one must give 404, not a dropped connection.
            foreach (string path in new[] { "/NOPE", "/MUSIC/1/missing.mp3", "/ICON/1/0", "/XML/1/OTHER" })
            {
                WebException e = Assert.Throws<WebException>(() => get(host + path));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
            }
        }
    }
}
