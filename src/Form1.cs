/*
 * Holds the program's state and its window: the listed media files, the watched folders, the
 * server port and the feed titles and icons, all kept in public fields that Myfunc and Server read
 * and change. Files reach the four lists through Myfunc.addFile, whether they are picked in a
 * dialog, saved as a new playlist or reported by a watcher, and removeFile takes them out again.
 * On load, Myfunc.load runs, the server starts and its address is shown; on closing, Myfunc saves,
 * temp files are deleted and the server stops. fileCreated, fileDeleted and fileRenamed keep the
 * lists in step with FileSystemWatcher events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace PSP_RSS
{
    public partial class Form1 : Form
    {
        //Full paths of the listed files, the removed ones kept out, and the ones added on their own
        public List<string> fileList = new List<string>();
        public List<string> removedfileList = new List<string>();
        public List<string> addedfileList = new List<string>();
        /// <summary>
        /// One watcher per watched folder; removeFolderButton_Click finds a watcher by comparing
        /// its Path with the text selected in folders.
        /// </summary>
        public List<FileSystemWatcher> folderWatchList = new List<FileSystemWatcher>();
        //Each row: a file ending, its type (a music, p photo, v video, l playlist) and the MIME type the server sends
        public string[,] fileTypes = {
            { ".mp3", "a", "audio/mpeg" },
            { ".wma", "a", "audio/x-ms-wma" },
            { ".jpg", "p", "image/jpeg" },
            { ".png", "p", "image/png" },
            { ".gif", "p", "image/gif" },
            { ".mp4", "v", "video/mp4" },
            { ".m3u", "l", "audio/x-mpegurl" },
            { ".wpl", "l", "application/vnd.ms-wpl" },
            { ".mpl", "l", "text/plain" } };
        /// <summary>
        /// Row count of fileTypes, set in the constructor; Server.mimeType loops up to it.
        /// </summary>
        public int fileTypesL;
        public int port = 8080;
        //The titles of the Music, Photos, Videos and All feeds, and their icons ("" for the default)
        public string[] rssTitles = { "Music", "Photos", "Videos", "All" };
        public string[] rssTitleIcons = { "", "", "", "" };
        public bool saveFiles = true;
        public bool clearWMA = false;
        /// <summary>
        /// When true at load time, the address is also shown in a message box, not only in
        /// addressLabel.
        /// </summary>
        public bool firstTimeshow = true;

        /// <summary>
        /// Copies the field defaults into the controls. Setting portUpDown.Value raises
        /// ValueChanged, but port already equals the new value, so no server starts here.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            fileTypesL = fileTypes.GetLength(0);
            portUpDown.Value = port;
            saveBox.Checked = saveFiles;
            clearBox.Checked = clearWMA;
        }

        /// <summary>
        /// Myfunc.load runs before the server starts, so startServer uses the port value current
        /// after loading. Setting feedBox.SelectedIndex raises SelectedIndexChanged, which fills
        /// titleBox and iconLabel from feed 0.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Myfunc.load(this);
            Server.startServer(this);
            string address = showAddress();
            feedBox.SelectedIndex = 0;
            if (firstTimeshow)
            {
                MessageBox.Show("Open " + address + " in the PSP's web browser and add its channels.", "PSP_RSS");
            }
        }

        /// <summary>
        /// stopServer closes the listener, which makes the serving thread's GetContext throw so the
        /// thread returns.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            Myfunc.save(this);
            Myfunc.deleteTempfile(this);
            Server.stopServer();
        }

        private string showAddress()
        {
            //Shows the address to open on the PSP: this PC's IPv4 address (else its name) and the port
            string ip = Dns.GetHostName();
            // Every non-loopback IPv4 address overwrites ip, so the last one enumerated is shown.
            // With none found, the host name stays.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation unicast in ni.GetIPProperties().UnicastAddresses)
                {
                    if (unicast.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(unicast.Address))
                    {
                        ip = unicast.Address.ToString();
                    }
                }
            }
            string address = "http://" + ip + ":" + port + "/";
            addressLabel.Text = "Open on the PSP: " + address;
            return address;
        }

        public void addAddedFile(string file)
        {
            //A file added on its own is kept in addedfileList
            if (Myfunc.addFile(this, file))
            {
                // The path is recorded only when Myfunc.addFile returns true, so a file that
                // addFile turns down is not remembered.
                addedfileList.Add(file);
            }
        }

        public void removeFile(string file)
        {
            //Takes a fileList entry off its list, fileList and addedfileList, and keeps it out after a restart
            if (file == null)
            {
                return;
            }
            // The lists show the short name that Myfunc.fileName returns, so the entry is removed
            // by that name from each of the four lists.
            string shortName = Myfunc.fileName(file);
            musicList.Items.Remove(shortName);
            photoList.Items.Remove(shortName);
            videoList.Items.Remove(shortName);
            playList.Items.Remove(shortName);
            // Each added entry is compared through Myfunc.getStoredpath, the same form that file
            // is given in here.
            addedfileList.RemoveAll(added => Myfunc.getStoredpath(this, added) == file);
            fileList.Remove(file);
            removedfileList.Add(file);
        }

        public void fileCreated(object sender, FileSystemEventArgs e)
        {
            Myfunc.addFile(this, e.FullPath);
        }

        public void fileDeleted(object sender, FileSystemEventArgs e)
        {
            // getStoredpath can give null for a file that was never listed; removeFile then
            // returns without changing anything.
            removeFile(Myfunc.getStoredpath(this, e.FullPath));
        }

        public void fileRenamed(object sender, RenamedEventArgs e)
        {
            // A rename is handled as a removal of the old path followed by an add of the new one.
            removeFile(Myfunc.getStoredpath(this, e.OldFullPath));
            Myfunc.addFile(this, e.FullPath);
        }

        private void addFilesButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                foreach (string file in dialog.FileNames)
                {
                    addAddedFile(file);
                }
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            foreach (ListBox list in new ListBox[] { musicList, photoList, videoList, playList })
            {
                // The selection is copied with ToArray because removeFile deletes items from this
                // list, which would change SelectedItems during the loop.
                foreach (string shortName in list.SelectedItems.Cast<string>().ToArray())
                {
                    // Find returns the first fileList path with that short name, or null when none
                    // matches.
                    removeFile(fileList.Find(file => Myfunc.fileName(file) == shortName));
                }
            }
        }

        private void addFolderButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Myfunc.addFolder(this, dialog.SelectedPath);
            }
        }

        private void removeFolderButton_Click(object sender, EventArgs e)
        {
            //Takes the selected folder off the list and stops watching it
            string folder = (string)folders.SelectedItem;
            FileSystemWatcher fsw = folderWatchList.Find(watcher => watcher.Path == folder);
            // When no watcher has that path, including when nothing is selected, the list is left
            // as it is.
            if (fsw != null)
            {
                folders.Items.Remove(folder);
                // Events are stopped before Dispose so that no handler runs on a watcher being
                // dropped.
                fsw.EnableRaisingEvents = false;
                fsw.Dispose();
                folderWatchList.Remove(fsw);
            }
        }

        private void playlistButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Playlist (*.mpl)|*.mpl";
            dialog.DefaultExt = "mpl";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                makePlayList(dialog.FileName);
            }
        }

        public void makePlayList(string path)
        {
            //Saves the selected songs and videos as an mpl playlist and adds it
            List<string> files = new List<string>();
            // Selected songs come first, then selected videos, each turned back into a full path.
            foreach (string shortName in musicList.SelectedItems.Cast<string>().Concat(videoList.SelectedItems.Cast<string>()))
            {
                files.Add(Myfunc.getFullpath(this, shortName));
            }
            Myfunc.savePlayList(path, files.ToArray());
            addAddedFile(path);
        }

        private void portUpDown_ValueChanged(object sender, EventArgs e)
        {
            //Moves the server to the new port (load sets port first, so it stays put there)
            if (port != (int)portUpDown.Value)
            {
                port = (int)portUpDown.Value;
                // The old listener is closed first, so the static listener never points at it
                // again; if the new start fails, listener stays null.
                Server.stopServer();
                Server.startServer(this);
                showAddress();
            }
        }

        private void saveBox_CheckedChanged(object sender, EventArgs e)
        {
            saveFiles = saveBox.Checked;
        }

        private void clearBox_CheckedChanged(object sender, EventArgs e)
        {
            clearWMA = clearBox.Checked;
        }

        private void feedBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 to 3 selects Music, Photos, Videos or All. Setting titleBox.Text raises
            // TextChanged, which writes the same text back.
            titleBox.Text = rssTitles[feedBox.SelectedIndex];
            iconLabel.Text = rssTitleIcons[feedBox.SelectedIndex];
        }

        private void titleBox_TextChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 before any feed is chosen, and indexing rssTitles with it would
            // throw.
            if (feedBox.SelectedIndex >= 0)
            {
                rssTitles[feedBox.SelectedIndex] = titleBox.Text;
            }
        }

        private void iconButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Images (*.jpg;*.png;*.gif)|*.jpg;*.png;*.gif";
            // With no feed chosen, the dialog is not shown.
            if (feedBox.SelectedIndex >= 0 && dialog.ShowDialog() == DialogResult.OK)
            {
                rssTitleIcons[feedBox.SelectedIndex] = dialog.FileName;
                iconLabel.Text = dialog.FileName;
            }
        }
    }
}
