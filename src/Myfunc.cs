using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;

namespace PSP_RSS
{
    public class Myfunc
    {
        /// <summary>
        /// Returns the text after the last directory separator ('\' on Windows, '/' under Mono), or
        /// the whole string if it has none. Each pass moves past one more separator, and IndexOf
        /// returning -1 ends the loop. Example: "C:\Music\a.mp3" gives "a.mp3" on Windows.
        /// </summary>
        public static string fileName(string file)
        {
            //Gets the filename from a directory based file
            int current = 0;
            for (int i = 0; i < file.Length; i++)
            {
                if (file.IndexOf(Path.DirectorySeparatorChar, current) < current)
                {
                    break;
                }
                current = file.IndexOf(Path.DirectorySeparatorChar, current) + 1;
            }
            return file.Substring(current);
        }

        /// <summary>
        /// The lowercased path's ending is matched against column 0 of each fileTypes row, and the
        /// first match wins, passing on column 1 as the type code. Returns false and adds nothing
        /// when no row matches.
        /// </summary>
        public static bool addFile(Form1 f1,string fullpath)
        {
            //Adds a file to a list based on the type of file
            for (int j = 0; j < f1.fileTypesL; j++)
            {
                if (fullpath.ToLower().EndsWith(f1.fileTypes[j, 0]))
                {
                    string shortpath = fileName(fullpath);
                    addFile(f1, fullpath, shortpath, f1.fileTypes[j, 1]);
                    return true;
                }
            }
            return false;
           
        }

        [MethodImpl(MethodImplOptions.Synchronized)]//Put on this incase two different files are added at once
        public static void addFile(Form1 f1, string fullpath, string shortpath, string type)
        {
            // The last three characters are taken as the extension and lowercased, so "Song.MP3"
            // is stored as "Song.mp3". A path shorter than three characters throws here.
            string ext = fullpath.Substring(fullpath.Length-3).ToLower();
            fullpath = fullpath.Substring(0, fullpath.Length - 3) + ext;
            shortpath = shortpath.Substring(0, shortpath.Length - 3) + ext;
            //hackish code to make sure we don't have the same files twice
            int like = 1;
            //loops through each file to check for extra files and to make sure we don't have the exact file being added already
            string[] files = f1.fileList.ToArray();
            string addpath = fullpath;
            string filepath = shortpath;
            // A different path with the same file name gets " (n)" on both its shown name and its
            // stored path, with n starting at 2. Restarting the scan checks each new name against
            // every entry again. Example: with "C:\x\a.mp3" and "C:\y\a.mp3 (2)" stored, adding
            // "D:\a.mp3" stores "D:\a.mp3 (3)" and shows "a.mp3 (3)".
            for (int j = 0; j < files.Length; j++)
            {
                string file = files[j];
                if (unnumberedPath(file) == fullpath)
                {
                    //we really don't need to add the same file twice
                    return;
                }
                if (fileName(file) == filepath)
                {
                    //add to like variable, and add a number onto the end of our new file
                    like++;
                    addpath = fullpath + " (" + like + ")";
                    filepath = shortpath + " (" + like + ")";
                    //restart the comparison test (we might have added something that already exists)
                    j = -1;
                }
            }
           

            //addes the new files to the correct list
            if (type == "a")//music
            {
                // fileList always gets the path with the same suffix as the shown name, which lets
                // getFullpath map one back to the other. An unknown type code stores nothing.
                f1.musicList.Items.Add(filepath);
                f1.fileList.Add(addpath);
            }
            else if (type == "p")//photos
            {
                f1.photoList.Items.Add(filepath);
                f1.fileList.Add(addpath);
            }
            else if (type == "v")//video
            {
                f1.videoList.Items.Add(filepath);
                f1.fileList.Add(addpath);
            }
            else if (type == "l")//playlist
            {
                f1.playList.Items.Add(filepath);
                f1.fileList.Add(addpath);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Invalid Type");
            }
            
     }

        /// <summary>
        /// The entry whose file name is shortName is matched, so "ba.mp3" is no match for "a.mp3".
        /// A trailing " (n)" is cut at the last "(" together with the space before it. Example:
        /// "a.mp3 (2)" finds "C:\x\a.mp3 (2)" and returns "C:\x\a.mp3". Returns "ERROR" when
        /// nothing matches.
        /// </summary>
        public static string getFullpath(Form1 f1, string shortName)
        {
            //Returns the fullpath/directory based location of a file, using the name (and ext) sent to it
            string[] files = f1.fileList.ToArray();
            string checkfile;
            foreach (string file in files)
            {
                checkfile = file;
                if (fileName(checkfile) == shortName)
                {
                    if (checkfile.EndsWith(")"))
                    {
                        int chckLast = 0;
                        while (true)
                        {
                            if (checkfile.IndexOf("(", chckLast + 1) > chckLast)
                            {
                                chckLast = checkfile.IndexOf("(", chckLast + 1);
                            }
                            else
                            {
                                break;
                            }
                        }
                        checkfile = checkfile.Substring(0, chckLast - 1);
                    }
                    return checkfile;
                }
            }
            return "ERROR";
        }

        /// <summary>
        /// Returns the fileList entry of a file, with its " (n)" if it has one, or null when the
        /// file is not listed. The ending is matched in any case, as addFile lowercases it.
        /// </summary>
        public static string getStoredpath(Form1 f1, string fullpath)
        {
            foreach (string file in f1.fileList)
            {
                if (unnumberedPath(file).ToLower() == fullpath.ToLower())
                {
                    return file;
                }
            }
            return null;
        }

        // A fileList entry without its " (n)"
        private static string unnumberedPath(string file)
        {
            return file.EndsWith(")") ? file.Substring(0, file.LastIndexOf(" (")) : file;
        }

        public static string getUrlPath(string name, string ip, int type,Form1 f1)
        {
            //Type is music, photo, video, etc
            int like = 1;
            int chkLast = 0;
            // chkLast ends on the last "(" and the digits up to the closing ")" are parsed.
            // Example: "a.mp3 (2)" gives chkLast 6 and like 2.
            if (name.EndsWith(")"))
            {
                for (int j = 0; j < name.Length; j++)
                {
                    if (name.IndexOf("(", chkLast + 1) > chkLast)
                    {
                        chkLast = name.IndexOf("(", chkLast + 1);
                    }
                }
                like = int.Parse(name.Substring(chkLast + 1, name.Length - 2 - chkLast));
            }


            string urlpath;
            string typeName = "";
            if (type == 0)
            {
                typeName = "MUSIC";
            }
            else if (type == 1)
            {
                typeName = "PHOTO";
            }
            else if (type == 2)
            {
                typeName = "VIDEO";
            }
            else if (type == 3)
            {
                typeName = "ALL";
            }
            else if (type == 4)
            {
                typeName = "ICON";
            }
            else if (type == 5)
            {
                typeName = "XML";
            }
            else if (type == 6)
            {
                typeName = "LIST";
            }
            else if (type == 7)
            {
                typeName = "WMA";
            }
            if (typeName != "ICON" && typeName != "XML" && typeName != "LIST" && typeName != "WMA")
            {
                urlpath = "http://" + ip + "/" + typeName + "/" + like + "/" + fileName(getFullpath(f1, name));
            }
            else if (typeName == "XML")
            {
               if (chkLast == 0)
               {
                   chkLast = name.Length + 1;
               }
                urlpath = "http://" + ip + "/" + typeName + "/" + like + "/" + fileName(name.Substring(0, chkLast - 1));

            }
            else if (typeName == "LIST")
            {
                if (chkLast == 0)
                {
                    chkLast = name.Length + 1;
                }
                urlpath = "http://" + ip + "/" + typeName + "/" + like + "/" + name.Substring(chkLast - 4, 3) + "/" + fileName(name.Substring(0, chkLast - 1)).Replace(name.Substring(chkLast - 4, 3), "XML");
            }
            else if (typeName == "WMA")
            {
                // Points at the converted file. Example: "song.wma" is sent as song.mp3 under WMA.
                String newpath = fileName(getFullpath(f1,name));
                urlpath = "http://" + ip + "/" + typeName + "/" + like + "/" + newpath.Substring(0,newpath.Length-3)+"mp3";
            }
            else
            {
                urlpath = "http://" + ip + "/" + typeName + "/" + like + "/" + name;
            }
            // Only spaces and ampersands are rewritten, and every other character goes into the
            // address unchanged.
            return urlpath.Replace(" ", "%20").Replace("&","%26");
        }
        /// <summary>
        /// A name not in fileList yields "ROR", the end of "ERROR".
        /// </summary>
        public static string getFileType(Form1 f1, string shortName)
        {
            string path = getFullpath(f1, shortName);
            return path.Substring(path.Length - 3);
        }

        /// <summary>
        /// Writes fileData.txt in the current directory, replacing any existing file. Each section
        /// is a header, one entry per line, then a blank line that load reads as the end of that
        /// section. Settings is always written, and the other sections only when saveFiles is set.
        /// </summary>
        public static void save(Form1 f1)
        {
            try
            {
            //overwrites the current save file
         FileStream fs = System.IO.File.Create("fileData.txt");
         StreamWriter sw = new StreamWriter(fs);
         if (f1.saveFiles)
         {
             sw.WriteLine("Folders");
                //The folders save the watchfolder list, at load all files in these folders are put into the program
             foreach (string folder in f1.folders.Items)
             {
                 sw.WriteLine(folder);
             }
             sw.WriteLine("");
                //The ignore list holds removed files that are not in the file list anymore
                sw.WriteLine("Ignorefiles");
             // Paths back in fileList are dropped from removedfileList first, so none of them is
             // written as ignored.
             foreach (string file in f1.fileList)
             {
                 f1.removedfileList.Remove(file);
             }
             foreach (string file in f1.removedfileList)
             {
                 sw.WriteLine(file);
             }
             sw.WriteLine("");
             sw.WriteLine("Addfiles");
                //The stored files allows users to add any file without adding a watchfolder of the same directory
             foreach (string file in f1.addedfileList)
             {
                 sw.WriteLine(file);
             }
             sw.WriteLine("");
         }
             // This order must match load: port, titles, icons, saveFiles, clearWMA, then
             // firstTimeshow. Booleans are written as "True" or "False", and load compares them
             // against "True".
             sw.WriteLine("Settings");
             sw.WriteLine(f1.port);
             foreach (string title in f1.rssTitles)
             {
                 sw.WriteLine(title);
             }
             foreach (string iconPath in f1.rssTitleIcons)
             {
                 if (iconPath == "")//empty icon paths are stored as "Default"
                 {
                     sw.WriteLine("Default");
                 }
                 else
                 {
                     sw.WriteLine(iconPath);
                 }
             }
             sw.WriteLine(f1.saveFiles);
             sw.WriteLine(f1.clearWMA);
             // This fills the firstTimeshow slot, so after any save load sets it to false.
             sw.WriteLine("false");
             sw.WriteLine("");
         sw.Flush();
         sw.Close();
            }
            catch (IOException ioe)
            {
            MessageBox.Show("Error on saving file: "+ioe.Message,"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Error);
            return;
            }
        }

        public static void addFolder(Form1 f1, string folder)
        {
            //Lists the folder, watches it and adds its files
            // Only the top level of the folder is read. addFile then skips
            // unknown extensions and paths that are already listed.
            string[] files = Directory.GetFiles(folder);
            f1.folders.Items.Add(folder);
            FileSystemWatcher fsw = new FileSystemWatcher();
            fsw.Path = folder;
            fsw.Filter = "*.*";
            fsw.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            fsw.Created += new FileSystemEventHandler(f1.fileCreated);
            fsw.Deleted += new FileSystemEventHandler(f1.fileDeleted);
            fsw.Renamed += new RenamedEventHandler(f1.fileRenamed);
            fsw.EnableRaisingEvents = true;
            f1.folderWatchList.Add(fsw);

            foreach (string file in files)
            {
                Myfunc.addFile(f1, file);
            }
        }

        /// <summary>
        /// Sections are found by header in any order. Since save writes Folders before Ignorefiles,
        /// removed files are loaded from their folders first and then taken out again.
        /// </summary>
        public static void load(Form1 f1)
        {
            FileStream fs = null;
            try
            {
                fs = File.OpenRead("fileData.txt");
                StreamReader sr = new StreamReader(fs);
                while (!sr.EndOfStream)
                {
                    string current = sr.ReadLine();
                    if (current == "Folders")
                    {//The folder loader is the most complex because it also loads all the files within the directory

                        while ((current = sr.ReadLine()) != "")
                        {
                            if (Directory.Exists(current))
                            {
                                addFolder(f1, current);
                            }
                        }

                    }
                    else if (current == "Addfiles")
                    {
                        //Adds any stored files unless they are already listed, and keeps them as added files.
                        while ((current = sr.ReadLine()) != "")
                        {
                            if (File.Exists(current))
                            {
                                Myfunc.addFile(f1, current);
                                f1.addedfileList.Add(current);
                            }
                        }
                    }
                    else if (current == "Ignorefiles")
                    {
                        while ((current = sr.ReadLine()) != "")
                        {

                            // List boxes are cleared by plain file name and the path lists by full
                            // path. Adding the path back to removedfileList keeps it in the next
                            // save's ignore list.
                            string shortName = Myfunc.fileName(current);
                            f1.musicList.Items.Remove(shortName);
                            f1.videoList.Items.Remove(shortName);
                            f1.photoList.Items.Remove(shortName);
                            f1.playList.Items.Remove(shortName);
                            f1.fileList.Remove(current);
                            f1.addedfileList.Remove(current);
                            f1.removedfileList.Add(current);
                        }
                    }
                    else if (current == "Settings")
                    {//Loads the settings
                        int portSave = int.Parse(sr.ReadLine());
                        f1.port = portSave;
                        f1.portUpDown.Value = portSave;
                        for (int i = 0; i < f1.rssTitles.Length; i++)
                        {
                            f1.rssTitles[i] = sr.ReadLine();
                        }
                        for (int i = 0; i < f1.rssTitleIcons.Length; i++)
                        {
                            string icon = sr.ReadLine();
                            if (icon != "Default")
                            {
                                f1.rssTitleIcons[i] = icon;
                            }
                        }
                        current = sr.ReadLine();

                        // Anything but "True", including a missing line, reads as false.
                        if (current == "True")
                        {
                            f1.saveFiles = true;
                        }
                        else
                        {
                            f1.saveFiles = false;
                        }
                        f1.saveBox.Checked = f1.saveFiles;
                        current = sr.ReadLine();
                        if (current == "True")
                        {
                            f1.clearWMA = true;
                        }
                        else
                        {
                            f1.clearWMA = false;
                        }
                        f1.clearBox.Checked = f1.clearWMA;
                        current = sr.ReadLine();
                        if (current == "True")
                        {
                            f1.firstTimeshow = true;
                        }
                        else
                        {
                            f1.firstTimeshow = false;
                        }



                    }
                }


            }
            catch (EndOfStreamException)
            {
                fs.Close();
            }
            catch (IOException ioe)
            {
                // A missing fileData.txt also lands here, because FileNotFoundException is an
                // IOException. fs is then null and the failing Close is swallowed.
                MessageBox.Show("Error in loading file: " + ioe.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                try
                {
                    fs.Close();
                }
                catch
                {
                }
                return;
            }
            fs.Close();
        }

        /// <summary>
        /// Returns the paths in an M3U, WPL or MPL file, chosen by the path's ending. An unknown
        /// ending or an unopenable file returns {"ERROR"}.
        /// </summary>
        public static string[] getPlayListItems(string filepath)
        {//Gets all the items in a playlist file
            string[] ret = { "ERROR" };
            FileStream fs = null;
            try
            {//Also assumes formatting
                fs = File.OpenRead(filepath);
                StreamReader sr = new StreamReader(fs);

                if (filepath.ToUpper().EndsWith("M3U"))
                {
                    //readline to move topast headers
                    sr.ReadLine();
                    // A counting pass sizes the array, and then the line after each #EXTINF is
                    // taken as a path. Example: "#EXTM3U", "#EXTINF:123,Title", "C:\Music\a.mp3"
                    // gives {"C:\Music\a.mp3"}.
                    int nextIndex = 0;
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (line.StartsWith("#EXTINF"))
                        {
                            nextIndex++;
                        }
                    }
                    ret = new string[nextIndex];
                    fs.Seek(0, SeekOrigin.Begin);
                    nextIndex = 0;
                    sr.ReadLine();
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (line.StartsWith("#EXTINF"))
                        {
                            ret[nextIndex] = sr.ReadLine();
                            nextIndex++;
                        }
                    }



                }
                else if (filepath.ToUpper().EndsWith("WPL"))
                {
                //Assumes that the formatting starts media-src on its own line
                int nextIndex = 0;
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    if (line.Contains("<media src="))
                    {
                        nextIndex++;
                    }
                }
                ret = new string[nextIndex];
                fs.Seek(0, SeekOrigin.Begin);
                nextIndex = 0;
                sr.ReadLine();
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    if (line.IndexOf("<media src=") > -1)
                    {
                        // The +1 skips the opening quote, and the path runs to the next double
                        // quote. Example: <media src="..\a.wma"/> gives ..\a.wma.
                        int start = line.IndexOf("<media src=") + "<media src=".Length+1;
                        ret[nextIndex] = line;
                        ret[nextIndex] = ret[nextIndex].Substring(start);
                        ret[nextIndex] = ret[nextIndex].Substring(0,ret[nextIndex].IndexOf("\""));
                        nextIndex++;
                    }
                }



                }

                else if (filepath.ToUpper().EndsWith("MPL"))
                {

                    // This reads what savePlayList writes: the count line sizes the array, each
                    // "#" line is a path, and $TRACK lines are passed over. Without this header
                    // the result stays {"ERROR"}.
                    if (sr.ReadLine() == "$MEDIA_LIST")
                    {
                        int trackIndex = int.Parse(sr.ReadLine());
                        ret = new string[trackIndex];
                        trackIndex = 0;
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            if (line.StartsWith("#"))
                            {
                                ret[trackIndex] = line.Substring(1);
                                trackIndex++;

                            }
                        }

                    }

                }
                fs.Close();
            }
            catch
            {
                //what was read is returned, and the file is closed
                if (fs != null)
                {
                    fs.Close();
                }
            }

            return ret;
        }
        /// <summary>
        /// Example for two files: $MEDIA_LIST, 2, $TRACK:0, #a.mp3, $TRACK:1, #b.mp3. Track numbers
        /// start at 0.
        /// </summary>
        public static void savePlayList(string path, string[] files)
        {
            //Saves the playlist in the mpl format: a $MEDIA_LIST header, the number of tracks, then a $TRACK line and a # line with the file for each track.
            try
            {
                FileStream fs = File.Create(path);
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine("$MEDIA_LIST");
                sw.WriteLine(files.Length);
                int i = 0;
                foreach (string file in files)
                {
                    sw.WriteLine("$TRACK:" + i++);
                    sw.WriteLine("#" + file);

                }
                sw.Flush();
                fs.Close();
            }
            catch (IOException ioe)
            {

                MessageBox.Show("ERROR, " + ioe.Message, "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void deleteTempfile(Form1 f1)
        {
            //Deletes the converted WMA files when clearWMA is set
            if (f1.clearWMA && Directory.Exists(Server.wmaFolder))
            {
                foreach (string file in Directory.GetFiles(Server.wmaFolder))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
