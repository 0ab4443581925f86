// Stand-in for the Windows Shell's Shell32 COM library, which is not on Linux: only what
// ShellID3TagReader calls, with the song tags read by TagLibSharp.
using System;
using System.IO;

namespace Shell32
{
    public class ShellClass
    {
        public Folder NameSpace(object dir)
        {
            return new Folder((string)dir);
        }
    }

    public class Folder
    {
        private string dir;

        public Folder(string dir)
        {
            this.dir = dir;
        }

        // null when the folder holds no file of that name
        public FolderItem ParseName(string name)
        {
            string path = Path.Combine(dir, name);
            return File.Exists(path) ? new FolderItem(path) : null;
        }

        // Column 9 is the artist, 10 the title and 17 the album; any other column, or a file
        // whose tags can't be read, gives "" as the shell does.
        public string GetDetailsOf(object item, int column)
        {
            try
            {
                using (TagLib.File file = TagLib.File.Create(((FolderItem)item).Path))
                {
                    if (column == 9)
                    {
                        return file.Tag.FirstPerformer ?? "";
                    }
                    if (column == 10)
                    {
                        return file.Tag.Title ?? "";
                    }
                    if (column == 17)
                    {
                        return file.Tag.Album ?? "";
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }

    public class FolderItem
    {
        public string Path;

        public FolderItem(string path)
        {
            Path = path;
        }
    }
}
