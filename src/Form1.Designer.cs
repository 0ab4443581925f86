using System.Drawing;
using System.Windows.Forms;

namespace PSP_RSS
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.musicLabel = new Label();
            this.photoLabel = new Label();
            this.videoLabel = new Label();
            this.playLabel = new Label();
            this.folderLabel = new Label();
            this.musicList = new ListBox();
            this.photoList = new ListBox();
            this.videoList = new ListBox();
            this.playList = new ListBox();
            this.folders = new ListBox();
            this.addFilesButton = new Button();
            this.removeButton = new Button();
            this.playlistButton = new Button();
            this.addFolderButton = new Button();
            this.removeFolderButton = new Button();
            this.portLabel = new Label();
            this.portUpDown = new NumericUpDown();
            this.saveBox = new CheckBox();
            this.clearBox = new CheckBox();
            this.feedBox = new ComboBox();
            this.titleBox = new TextBox();
            this.iconButton = new Button();
            this.iconLabel = new Label();
            this.addressLabel = new Label();
            this.SuspendLayout();
            // musicLabel
            this.musicLabel.Location = new Point(12, 9);
            this.musicLabel.Size = new Size(144, 16);
            this.musicLabel.Text = "Music";
            // photoLabel
            this.photoLabel.Location = new Point(162, 9);
            this.photoLabel.Size = new Size(144, 16);
            this.photoLabel.Text = "Photos";
            // videoLabel
            this.videoLabel.Location = new Point(312, 9);
            this.videoLabel.Size = new Size(144, 16);
            this.videoLabel.Text = "Videos";
            // playLabel
            this.playLabel.Location = new Point(462, 9);
            this.playLabel.Size = new Size(144, 16);
            this.playLabel.Text = "Playlists";
            // folderLabel
            this.folderLabel.Location = new Point(612, 9);
            this.folderLabel.Size = new Size(144, 16);
            this.folderLabel.Text = "Watched folders";
            // musicList
            this.musicList.Location = new Point(12, 28);
            this.musicList.Size = new Size(144, 251);
            this.musicList.SelectionMode = SelectionMode.MultiExtended;
            // photoList
            this.photoList.Location = new Point(162, 28);
            this.photoList.Size = new Size(144, 251);
            this.photoList.SelectionMode = SelectionMode.MultiExtended;
            // videoList
            this.videoList.Location = new Point(312, 28);
            this.videoList.Size = new Size(144, 251);
            this.videoList.SelectionMode = SelectionMode.MultiExtended;
            // playList
            this.playList.Location = new Point(462, 28);
            this.playList.Size = new Size(144, 251);
            this.playList.SelectionMode = SelectionMode.MultiExtended;
            // folders
            this.folders.Location = new Point(612, 28);
            this.folders.Size = new Size(144, 251);
            // addFilesButton
            this.addFilesButton.Location = new Point(12, 290);
            this.addFilesButton.Size = new Size(144, 23);
            this.addFilesButton.Text = "Add Files";
            this.addFilesButton.Click += new System.EventHandler(this.addFilesButton_Click);
            // removeButton
            this.removeButton.Location = new Point(162, 290);
            this.removeButton.Size = new Size(144, 23);
            this.removeButton.Text = "Remove";
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // playlistButton
            this.playlistButton.Location = new Point(312, 290);
            this.playlistButton.Size = new Size(144, 23);
            this.playlistButton.Text = "Make Playlist";
            this.playlistButton.Click += new System.EventHandler(this.playlistButton_Click);
            // addFolderButton
            this.addFolderButton.Location = new Point(612, 290);
            this.addFolderButton.Size = new Size(144, 23);
            this.addFolderButton.Text = "Add Folder";
            this.addFolderButton.Click += new System.EventHandler(this.addFolderButton_Click);
            // removeFolderButton
            this.removeFolderButton.Location = new Point(612, 319);
            this.removeFolderButton.Size = new Size(144, 23);
            this.removeFolderButton.Text = "Remove Folder";
            this.removeFolderButton.Click += new System.EventHandler(this.removeFolderButton_Click);
            // portLabel
            this.portLabel.Location = new Point(12, 355);
            this.portLabel.Size = new Size(40, 16);
            this.portLabel.Text = "Port";
            // portUpDown
            this.portUpDown.Location = new Point(56, 353);
            this.portUpDown.Size = new Size(100, 20);
            this.portUpDown.Minimum = 1;
            this.portUpDown.Maximum = 65535;
            this.portUpDown.ValueChanged += new System.EventHandler(this.portUpDown_ValueChanged);
            // saveBox
            this.saveBox.Location = new Point(162, 353);
            this.saveBox.Size = new Size(144, 20);
            this.saveBox.Text = "Save files";
            this.saveBox.CheckedChanged += new System.EventHandler(this.saveBox_CheckedChanged);
            // clearBox
            this.clearBox.Location = new Point(312, 353);
            this.clearBox.Size = new Size(200, 20);
            this.clearBox.Text = "Clear converted WMA";
            this.clearBox.CheckedChanged += new System.EventHandler(this.clearBox_CheckedChanged);
            // feedBox
            this.feedBox.Location = new Point(12, 385);
            this.feedBox.Size = new Size(144, 21);
            this.feedBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.feedBox.Items.AddRange(new object[] { "Music", "Photos", "Videos", "All" });
            this.feedBox.SelectedIndexChanged += new System.EventHandler(this.feedBox_SelectedIndexChanged);
            // titleBox
            this.titleBox.Location = new Point(162, 385);
            this.titleBox.Size = new Size(144, 20);
            this.titleBox.TextChanged += new System.EventHandler(this.titleBox_TextChanged);
            // iconButton
            this.iconButton.Location = new Point(312, 384);
            this.iconButton.Size = new Size(144, 23);
            this.iconButton.Text = "Icon...";
            this.iconButton.Click += new System.EventHandler(this.iconButton_Click);
            // iconLabel
            this.iconLabel.Location = new Point(462, 388);
            this.iconLabel.Size = new Size(294, 16);
            // addressLabel
            this.addressLabel.Location = new Point(12, 425);
            this.addressLabel.Size = new Size(744, 16);
            // Form1
            this.ClientSize = new Size(768, 450);
            this.Controls.Add(this.musicLabel);
            this.Controls.Add(this.photoLabel);
            this.Controls.Add(this.videoLabel);
            this.Controls.Add(this.playLabel);
            this.Controls.Add(this.folderLabel);
            this.Controls.Add(this.musicList);
            this.Controls.Add(this.photoList);
            this.Controls.Add(this.videoList);
            this.Controls.Add(this.playList);
            this.Controls.Add(this.folders);
            this.Controls.Add(this.addFilesButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.playlistButton);
            this.Controls.Add(this.addFolderButton);
            this.Controls.Add(this.removeFolderButton);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portUpDown);
            this.Controls.Add(this.saveBox);
            this.Controls.Add(this.clearBox);
            this.Controls.Add(this.feedBox);
            this.Controls.Add(this.titleBox);
            this.Controls.Add(this.iconButton);
            this.Controls.Add(this.iconLabel);
            this.Controls.Add(this.addressLabel);
            this.Text = "PSP_RSS";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion

        private Label musicLabel;
        private Label photoLabel;
        private Label videoLabel;
        private Label playLabel;
        private Label folderLabel;
        public ListBox musicList;
        public ListBox photoList;
        public ListBox videoList;
        public ListBox playList;
        public ListBox folders;
        private Button addFilesButton;
        private Button removeButton;
        private Button playlistButton;
        private Button addFolderButton;
        private Button removeFolderButton;
        private Label portLabel;
        public NumericUpDown portUpDown;
        public CheckBox saveBox;
        public CheckBox clearBox;
        private ComboBox feedBox;
        private TextBox titleBox;
        private Button iconButton;
        private Label iconLabel;
        private Label addressLabel;
    }
}
