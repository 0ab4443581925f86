/*
 * Drives Form1 and the static Myfunc helpers through the library's adding, sorting, removing,
 * folder-watching, playlist and saving paths. Each test gets a fresh temp folder made current by
 * newForm, so the data saved by Myfunc.save stays apart from other tests. A restart is simulated
 * by building a second Form1 in the same folder and calling Myfunc.load, or by showing it. Lists
 * are compared by the text of their ListBox items.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PSP_RSS.Tests
{
    public class LibraryTests
    {
        // A Form1 whose fileData.txt lives in a new folder, made the current one
        public static Form1 newForm(out string dir)
        {
            dir = ConvertTests.tempFolder();
            Directory.SetCurrentDirectory(dir);
            return new Form1();
        }

        public static string makeFile(string dir, string name)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, name);
            return path;
        }

        static string[] items(ListBox list)
        {
            return list.Items.Cast<string>().ToArray();
        }

        // PerformClick needs a shown window, so the click is raised as the button raises it
        static void click(Form1 f1, string text)
        {
            // First throws if no button has this text. Reflection reaches the protected
            // Control.OnClick, which runs the button's Click handlers.
            Button button = f1.Controls.OfType<Button>().First(b => b.Text == text);
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void startLoadsServesAndClosingSavesAndStops()
        {
            string dir;
            Form1 saved = newForm(out dir);
            // The free port is saved to disk, so the next form must read it back to listen there.
            saved.port = ServerTests.freePort();
            Myfunc.save(saved);

            Form1 f1 = new Form1();
            // Showing the form is what loads the saved data and starts the server. The page fetch
            // proves that the server is listening on the saved port.
            f1.Show();
            Assert.False(f1.firstTimeshow);
            string page = new System.Net.WebClient().DownloadString("http://127.0.0.1:" + saved.port + "/");
            Assert.Contains("/XML/1/MUSIC", page);
            f1.Close();
            // After Close, a request to the same port must fail to connect.
            Assert.Throws<System.Net.WebException>(() => new System.Net.WebClient().DownloadString("http://127.0.0.1:" + saved.port + "/"));
        }

        [Fact]
        public void filesAreSortedByEndingAndSameNamesNumbered()
        {
            string dir;
            Form1 f1 = newForm(out dir);
            foreach (string name in new[] { "x/a.mp3", "y/a.mp3", "p.jpg", "v.mp4", "l.m3u", "n.txt" })
            {
                f1.addAddedFile(makeFile(dir, name));
            }
            // The two a.mp3 files live in different folders. The second one shown gets " (2)" so
            // the two entries stay apart.
            Assert.Equal(new[] { "a.mp3", "a.mp3 (2)" }, items(f1.musicList));
            Assert.Equal(new[] { "p.jpg" }, items(f1.photoList));
            Assert.Equal(new[] { "v.mp4" }, items(f1.videoList));
            Assert.Equal(new[] { "l.m3u" }, items(f1.playList));
            // Five of the six files are kept; only the .txt is turned away, and its path never
            // reaches fileList.
            Assert.Equal(5, f1.addedfileList.Count);
            Assert.DoesNotContain(Path.Combine(dir, "n.txt"), f1.fileList);
        }

        [Fact]
        public void removedFilesStayOutAfterARestart()
        {
            string dir;
            Form1 f1 = newForm(out dir);
            makeFile(Path.Combine(dir, "m"), "a.mp3");
            makeFile(Path.Combine(dir, "m"), "b.mp3");
            Myfunc.addFolder(f1, Path.Combine(dir, "m"));
            f1.addAddedFile(makeFile(dir, "c.mp3"));
            // The music list holds a.mp3 and b.mp3 from the folder, then the directly added c.mp3.
            // Indexes 0 and 2 remove one folder file and one added file.
            f1.musicList.SetSelected(0, true);
            f1.musicList.SetSelected(2, true);
            click(f1, "Remove");
            Assert.Equal(new[] { "b.mp3" }, items(f1.musicList));
            Myfunc.save(f1);

            Form1 f2 = new Form1();
            Myfunc.load(f2);
            // a.mp3 is still in the watched folder, so its removal must itself be saved, or load
            // would list it again.
            Assert.Equal(new[] { "b.mp3" }, items(f2.musicList));
        }

        [Fact]
        public void aWatchedFolderListsItsFilesAndNewOnes()
        {
            string dir;
            Form1 f1 = newForm(out dir);
            string music = Path.GetDirectoryName(makeFile(Path.Combine(dir, "m"), "a.mp3"));
            Myfunc.addFolder(f1, music);
            Assert.Equal(new[] { music }, f1.folders.Items.Cast<string>());
            Assert.Equal(new[] { "a.mp3" }, items(f1.musicList));

            makeFile(music, "new.mp3");
            // The watcher adds new files on its own schedule. The loop waits up to 100 × 100 ms,
            // ten seconds, for a second item.
            for (int i = 0; i < 100 && f1.musicList.Items.Count < 2; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(new[] { "a.mp3", "new.mp3" }, items(f1.musicList));
        }

        [Fact]
        public void settingsAndListsComeBackAfterARestart()
        {
            string dir;
            Form1 f1 = newForm(out dir);
            string music = Path.GetDirectoryName(makeFile(Path.Combine(dir, "m"), "a.mp3"));
            Myfunc.addFolder(f1, music);
            f1.addAddedFile(makeFile(dir, "p.jpg"));
            f1.port = 9123;
            f1.rssTitles[1] = "Pictures";
            f1.rssTitleIcons[2] = Path.Combine(dir, "icon.png");
            f1.clearBox.Checked = true;
            Myfunc.save(f1);

            Form1 f2 = new Form1();
            Myfunc.load(f2);
            Assert.Equal(9123, f2.port);
            Assert.Equal(9123, f2.portUpDown.Value);
            // Only index 1 was changed; the other titles come back with their default values.
            Assert.Equal(new[] { "Music", "Pictures", "Videos", "All" }, f2.rssTitles);
            Assert.Equal(new[] { "", "", Path.Combine(dir, "icon.png"), "" }, f2.rssTitleIcons);
            // saveBox is never set by this test but must be checked after a load.
            Assert.True(f2.saveBox.Checked);
            Assert.True(f2.clearWMA && f2.clearBox.Checked);
            Assert.False(f2.firstTimeshow);
            Assert.Equal(new[] { music }, f2.folders.Items.Cast<string>());
            Assert.Equal(new[] { "a.mp3" }, items(f2.musicList));
            Assert.Equal(new[] { "p.jpg" }, items(f2.photoList));
            // Only the directly added file is kept in addedfileList. a.mp3 comes from the watched
            // folder instead.
            Assert.Equal(new[] { Path.Combine(dir, "p.jpg") }, f2.addedfileList);
        }

        [Fact]
        public void aMadePlaylistHoldsTheSelectedSongsAndVideos()
        {
            string dir;
            Form1 f1 = newForm(out dir);
            string song = makeFile(dir, "a.mp3");
            makeFile(dir, "b.mp3");
            string video = makeFile(dir, "v.mp4");
            foreach (string name in new[] { "a.mp3", "b.mp3", "v.mp4" })
            {
                f1.addAddedFile(Path.Combine(dir, name));
            }
            f1.musicList.SetSelected(0, true);
            f1.videoList.SetSelected(0, true);

            f1.makePlayList(Path.Combine(dir, "mix.mpl"));
            // getPlayListItems returns full paths in list order, songs before videos. The new
            // playlist file also shows up under its own name.
            Assert.Equal(new[] { song, video }, Myfunc.getPlayListItems(Path.Combine(dir, "mix.mpl")));
            Assert.Equal(new[] { "mix.mpl" }, items(f1.playList));
        }
    }
}
