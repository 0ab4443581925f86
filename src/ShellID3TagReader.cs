using System;
using Shell32;

namespace PSP_RSS
{
    public struct ShellID3TagReader
    {
        /// <summary>
        /// FileFullPath must contain a directory separator ('\' on Windows, '/' under Mono), or the
        /// Directory Substring throws. When NameSpace finds no folder or ParseName no item, the
        /// returned MP3File has only null fields.
        /// </summary>
        public static MP3File ReadID3Tags(string FileFullPath)
        {
            
            MP3File t = new MP3File();
            string FileName = FileFullPath.Substring(FileFullPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
            string Directory = FileFullPath.Substring(0, FileFullPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            Shell32.ShellClass sh = new ShellClass();
            Shell32.Folder f = sh.NameSpace(Directory);
            Shell32.FolderItem fi = f == null ? null : f.ParseName(FileName);
            if (fi != null)
            {
                t.FileName = FileName;
                t.ArtistName = f.GetDetailsOf(fi, 9);
                t.AlbumName = f.GetDetailsOf(fi, 17);
                t.SongTitle = f.GetDetailsOf(fi, 10);
            }
            fi = null;
            f = null;
            sh = null;
            return t;
        }
    }
}
