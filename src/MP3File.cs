/*
 * Holds one song's file name, artist, album, track number and title as plain get/set properties
 * with no checks. ReadID3Tags fills the name, artist, album and title from shell details, and
 * leaves them null when the file is not found.
 */
namespace PSP_RSS
{
    public class MP3File
    {
        private string fileName;
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        private string artistName;

        public string ArtistName
        {
            get { return this.artistName; }
            set { this.artistName = value; }
        }

        private string albumName;

        public string AlbumName
        {
            get { return this.albumName; }
            set { this.albumName = value; }
        }

        /// <summary>
        /// ReadID3Tags never sets this, so it stays 0.
        /// </summary>
        private int trackNumber;

        public int TrackNumber
        {
            get { return this.trackNumber; }
            set { this.trackNumber = value; }
        }

        private string songTitle;

        public string SongTitle
        {
            get { return this.songTitle; }
            set { this.songTitle = value; }
        }
    }
}
