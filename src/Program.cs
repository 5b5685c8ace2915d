/*
 * Walks a folder tree named by the first command-line argument and appends one line per file to a
 * text report. Each line holds the file path, space padding, and the image's width X height, or
 * "Error" when the file cannot be loaded as an image. Main clears the old report, waits for a
 * keypress, then starts the recursive walk. FolderFilesAnalyze writes a folder's own files before
 * descending into its subfolders. Exceptions for single files or subfolders go to an error log in
 * the same data folder and the walk goes on; one from the top folder ends it.
 */
using System;
using System.Drawing;
using System.IO;

namespace image_size
{
    class Program
    {
        static void Main(string[] args)
        {
            // Creating the data folder first lets both the report and the error log open in append
            // mode.
            Directory.CreateDirectory("C:\\image size data");
            // The report is reopened in append mode for every file, so deleting it here keeps one
            // run's lines from piling onto the last.
            if (File.Exists("C:\\image size data\\FolderAnalyze.txt"))
            {
                File.Delete("C:\\image size data\\FolderAnalyze.txt");
            }

            
            Console.Title = "";
            // Only args[0] is used; any extra arguments are ignored.
            if (args.Length == 0)
            {
                Console.WriteLine("\n\nПустой путь. Введите полный путь до папки как аргумент в кавычках");
                Console.ReadKey();
                return;
            }
            Console.WriteLine("\n\nВыбранный путь: " + args[0]);
            Console.WriteLine("Если путь правильный - нажмиле любую клавишу.\nА если нет - нажмите CTRL+C");
            Console.ReadKey(true);
            Console.WriteLine("\n\n");
            try
            {
                FolderFilesAnalyze(args[0]);
            }
            catch (Exception error)
            {
                StreamWriter error_writer = new StreamWriter("C:\\image size data\\Errors.log", true);
                error_writer.WriteLine(error);
                error_writer.Close();
                error_writer.Dispose();
            }
            Console.WriteLine("\n\nПроцедура окончена. Нажмите любую клавишу для выхода из приложения");
            Console.ReadKey(true);
            return;
        }

        /// <summary>
        /// Returns text such as "1920X1080". Any load failure, including non-image files, yields
        /// "Error" rather than throwing, so the caller still writes a line for that file.
        /// </summary>
        static string GetImageSize(string imagePath)
        {
            try
            {
                using (Image image = Image.FromFile(imagePath))
                {
                    return image.Width + "X" + image.Height;
                }

            }
            catch
            {
                return "Error";
            }
        }

        static string FolderFilesAnalyze(string folderPath)
        {
            string[] files = Directory.GetFiles(folderPath);
            string[] folders = Directory.GetDirectories(folderPath);
            foreach (string file in files)
            {
                try
                {
                    using StreamWriter sw = new StreamWriter("C:\\image size data\\FolderAnalyze.txt", true);
                    string size = GetImageSize(file);
                    // With a window width of 80, a 30-character path and "640X480", spaces_width
                    // is 43 and the loop writes 42 spaces. A zero or negative value writes none.
                    int spaces_width = Console.WindowWidth - file.Length - size.Length;
                    sw.Write(file);
                    for (int i = 1; i < spaces_width; i++)
                    {
                        sw.Write(" ");
                    }
                    sw.Write(size + "\n");
                }
                catch (Exception error)
                {
                    StreamWriter error_writer = new StreamWriter("C:\\image size data\\Errors.log", true);
                    error_writer.WriteLine(error);
                    error_writer.Close();
                    error_writer.Dispose();
                }
            }
            // Each subfolder has its own try, so a failing one is logged and its siblings are
            // still walked.
            foreach (string folder in folders)
            {
                try
                {
                    FolderFilesAnalyze(folder);
                }
                catch(Exception error)
                {
                    StreamWriter error_writer = new StreamWriter("C:\\image size data\\Errors.log", true);
                    error_writer.WriteLine(error);
                    error_writer.Close();
                    error_writer.Dispose();
                }
            }
            return "";
        }
    }
}
