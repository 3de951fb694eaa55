/*
 * Runs an external OCR executable on an image and returns the recognized text. The constructor
 * stores the executable path and creates a shared temp folder. OCRFromBitmap saves a bitmap there
 * as a uniquely named TIFF and passes it to analyze, while OCRFromFile passes an existing path
 * straight through. analyze starts the process with Portuguese selected, waits for it to exit,
 * then reads and deletes the text file it wrote.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using static System.Environment;  

namespace eDocumentManagement.Web.Tesseract
{
    public class TesseractOCR
    {
        private string commandpath;
        private string outpath;
        private string tmppath;
        /// <summary>
        /// Configura os caminhos dos arquivos
        /// </summary>
        /// <param name="commandpath">Caminho do tesseract.exe</param>
        public TesseractOCR(String commandpath)
        {
            //Configura o diretorio de dados

            this.commandpath = commandpath;
            this.tmppath = Path.Combine(Path.GetTempPath(), @"eDoc\");
            this.outpath = Path.Combine(Path.GetTempPath(), @"eDoc\");

            // The folder is created once here, so later calls write into it without checking for
            // it again.
            if (!Directory.Exists(this.tmppath))
            {
                Directory.CreateDirectory(this.tmppath);
            }

            // Base paths in the temp folder; each call derives its own file names from their folder.
            this.tmppath = Path.Combine(this.tmppath, @"out.tif");
            this.outpath = Path.Combine(this.outpath, @"out.txt");
        }

        private void ConfigureEnvironmentVariables()
        {
            FileInfo fileInfo = new FileInfo(this.commandpath);
            DirectoryInfo directoryInfo = new DirectoryInfo(fileInfo.Directory.ToString());
            //PATH
            String environmentPath = GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine);
            Boolean found = false;
            foreach (string folder in environmentPath.Split(';'))
            {
                // Both the PATH entry and the executable's folder get the same suffix and go
                // through GetFullPath, so they are compared in one form; Equals is ordinal, so a
                // difference in letter case counts as no match.
                string normalizedFolder = System.IO.Path.GetFullPath(folder + "\\\\");
                string normalizedTessLibrary = System.IO.Path.GetFullPath(directoryInfo.FullName + "\\\\");
                if (normalizedFolder.Equals(normalizedTessLibrary))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // This writes at Machine scope and appends the folder after a semicolon.
                SetEnvironmentVariable("PATH", environmentPath + ";" + directoryInfo.FullName, EnvironmentVariableTarget.Machine);
            }
            //TESSDATA_PREFIX
            environmentPath = GetEnvironmentVariable("TESSDATA_PREFIX", EnvironmentVariableTarget.Machine);
            // An existing TESSDATA_PREFIX value is kept.
            if (String.IsNullOrEmpty(environmentPath))
            {
                SetEnvironmentVariable("TESSDATA_PREFIX", directoryInfo.FullName, EnvironmentVariableTarget.Machine);
            }
        }

        public string analyze(string filename)
        {
            //Variaveis
            String ret = "";

            //ProcessStarter
            String outFile = Path.Combine(Path.GetDirectoryName(outpath), Guid.NewGuid().ToString("N") + ".txt");
            // The tool is given a base name and adds .txt itself, so the extension is stripped:
            // ...\eDoc\ab12.txt is passed as ...\eDoc\ab12. "-l por" selects Portuguese.
            String args = "\"" + filename + "\" \"" + outFile.Replace(@".txt", "") + "\" -l por";

            ProcessStartInfo startInfo = new ProcessStartInfo(commandpath, args);
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;

            using (Process p = Process.Start(startInfo))
            {
                // The text file is read only after the process exits; the exit code is not
                // checked.
                p.WaitForExit();
            }

            //Le o resultado do arquivo
            FileInfo fi = new FileInfo(outFile);

            // If no output file was written, an empty one is created, so the read returns ""
            // instead of throwing.
            if (!fi.Exists) fi.Create().Dispose();

            using (StreamReader file = new StreamReader(outFile))
            {
                ret = file.ReadToEnd();
            }

            fi.Delete();

            return ret;
        }

        public string OCRFromBitmap(Bitmap bmp)
        {
            // Saves to a file of its own; the image file is removed after analysis.
            String tifFile = Path.Combine(Path.GetDirectoryName(this.tmppath), Guid.NewGuid().ToString("N") + ".tif");
            bmp.Save(tifFile, ImageFormat.Tiff);
            try
            {
                return analyze(tifFile);
            }
            finally
            {
                File.Delete(tifFile);
            }
        }

        /// <summary>
        /// The caller's file is left in place, while OCRFromBitmap deletes its own TIFF.
        /// </summary>
        public string OCRFromFile(string filename)
        {
            return analyze(filename);
        }
    }
}
