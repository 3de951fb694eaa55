/*
 * Lays out fixed-width text on an in-memory character grid. CreatePage allocates a height-by-width
 * buffer, and the WriteToLogicalPage overloads place text at 1-based column and row positions,
 * with optional padding and alignment. ToString and ToList read back every row from the top down
 * to the lowest row written, showing unwritten cells as spaces. NextLine hands out row numbers
 * from a counter that CreatePage and NewPage reset. A page must be created before any write or
 * read.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Veltatec.Base.Printer
{
    public class PrintEngine : IDisposable
    {
        /// <summary>
        /// Zero-based index of the lowest row written so far. Read-back stops here, so a blank page
        /// still yields one row.
        /// </summary>
        private int bottomLine = 0;
        private char[,] pageBuffer;
        private int nextLine = 0;

        public int PageWidth { get; private set; }
        public int PageHeight { get; private set; }
        /// <summary>
        /// Each read advances the counter and returns the new value: the first read after
        /// CreatePage gives 1, the next 2. Reading it twice in one expression uses up two rows.
        /// </summary>
        public int NextLine
        {
            get
            {
                return ++nextLine;
            }
        }

        public IList<String> ToList()
        {
            var lines = new List<string>();
            // Covers rows 0 through bottomLine inclusive. On a page written only on 1-based row 2,
            // two lines come back.
            for (var i = 0; i != bottomLine + 1; ++i)
            {
                lines.Add(ReadLogicalPageByRow(i));
            }
            return lines;
        }
        public override string ToString()
        {
            var builder = new StringBuilder();
            for (var i = 0; i != bottomLine + 1; ++i)
            {
                builder.AppendLine(ReadLogicalPageByRow(i));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Discards earlier content and resets both row trackers. The array is [height, width], so
        /// rows index first. A negative size makes the allocation fail, and it is rethrown as a
        /// plain Exception carrying the original message.
        /// </summary>
        public bool CreatePage(int width, int height)
        {
            try
            {
                pageBuffer = new char[height, width];
                PageWidth = width;
                PageHeight = height;
                bottomLine = 0;
                nextLine = 0;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("CreatePage() failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns qtde spaces; PadLeft throws ArgumentOutOfRangeException for a negative count.
        /// </summary>
        public string Espace(int qtde)
        {
            return "".PadLeft(qtde, ' ');
        }

        public string Replicate(string value, int length)
        {
            string replicated = string.Empty;
            for (int counter = 0; counter < length; counter++)
            {
                replicated += value;
            }
            return replicated;
        }

        /// <summary>
        /// Writes text totalCount times at column 1, padded to maxLength. After each copy it writes
        /// betweenLine blank rows at rows taken from NextLine, then takes the row for the next copy
        /// from NextLine too. Example: totalCount 2, betweenLine 1, y 3, counter at 3: text on 3,
        /// blank on 4, text on 5, blank on 6. Blank rows follow y only when the counter matches y.
        /// </summary>
        public void ReplicateLine(string text, int y, int totalCount, int maxLength, int betweenLine = 0)
        {
            var countTmp = 0;
            for (int i = 0; i < totalCount; i ++)
            {
                countTmp ++;
                WriteToLogicalPage(text, 1, y, maxLength);
                if (betweenLine > 0)
                {
                    for (int j = 0; j < betweenLine; j++)
                    {
                        WriteToLogicalPage(Replicate(" ", maxLength), 1, this.NextLine);
                    }
                }

                if (countTmp < totalCount)
                {
                    y = this.NextLine;
                }
            }
        }

        public string DoubleLine(int length)
        {
            return Replicate("=", length);
        }

        public string SimpleLine(int length)
        {
            return Replicate("-", length);
        }

        public string[] Split(string value, int maxLength)
        {
            return StringUtils.Split(value, maxLength).ToArray();
        }

        /// <summary>
        /// Takes 1-based x and y and turns them into zero-based indexes. The whole string must fit
        /// on the row: on a 40-wide page a 5-character string may start at x 36 at most (35 + 5 =
        /// 40). Out-of-range positions throw before anything is written.
        /// </summary>
        public void WriteToLogicalPage(string value, int x, int y)
        {
            x--;
            y--;

            // Checks for margins
            if (x + value.Length > PageWidth || x < 0)
            {
                if (x < 0)
                {
                    throw new Exception("Largura do conteúdo não pode ser menor que zero");
                }
                else
                {
                    throw new Exception(string.Format("Conteúdo '{0}' execede a largura da página: {1}", value, PageWidth));
                }         
            }

            if (y >= PageHeight || y < 0)
            {
                if (y < 0)
                {
                    throw new Exception("Altura do conteúdo não pode ser menor que zero");
                }
                else
                {
                    throw new Exception(string.Format("Conteúdo '{0}' execede a altura da página: {1}", value, PageHeight));
                }                
            }
                


            // Writes in the logical page line by line from supplied x,y position
            for (int i = 0; i != value.Length; i++)
            {
                // Later writes overwrite earlier ones cell by cell.
                pageBuffer[y, x + i] = System.Convert.ToChar(value.Substring(i, 1));
            }

            // Saves the utimost line of logical page
            if (bottomLine < y)
            {
                bottomLine = y;
            }
        }

        /// <summary>
        /// Null becomes empty; the value is cut to length and then padded to length by alignment.
        /// Center splits the padding by integer division and drops an odd remainder: 'ab' centred
        /// in 7 gives 2 spaces, 'ab', 2 spaces, 6 characters in all. Any other alignment writes an
        /// empty string.
        /// </summary>
        public void WriteToLogicalPage(string value, int x, int y, int length, TextAlignment alignment)
        {
            value = value ?? string.Empty;
            value = value.Length > length ? value.Substring(0, length) : value;
            string truncateString = string.Empty;

            switch (alignment)
            {
                case TextAlignment.Left:
                    truncateString = value + Espace(length - value.Length);
                    break;
                case TextAlignment.Right:
                    truncateString = Espace(length - value.Length) + value;
                    break;
                case TextAlignment.Center:
                    truncateString = Espace((length - value.Length) / 2) + value + Espace((length - value.Length) / 2);
                    break;
            }
            WriteToLogicalPage(truncateString, x, y);
        }
        /// <summary>
        /// Uses left alignment.
        /// </summary>
        public void WriteToLogicalPage(string value, int x, int y, int length)
        {
            WriteToLogicalPage(value, x, y, length, TextAlignment.Left);
        }

        /// <summary>
        /// Turns the default '\0' of unwritten cells into spaces, so every row is exactly PageWidth
        /// characters long.
        /// </summary>
        private string ReadLogicalPageByRow(int rowNumber)
        {
            string logicalPageLine = string.Empty;
            for (int i = 0; i != PageWidth; i++)
            {
                logicalPageLine += pageBuffer[rowNumber, i] == '\0' ? " " : System.Convert.ToString(pageBuffer[rowNumber, i]);
            }
            return logicalPageLine;
        }

        /// <summary>
        /// Starts a blank page of the same size with both row trackers reset.
        /// </summary>
        public void NewPage()
        {
            pageBuffer = null;
            CreatePage(PageWidth, PageHeight);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only releases the buffer. After Dispose, writing or reading fails until CreatePage is
        /// called again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
                GC.SuppressFinalize(this);

            pageBuffer = null;
        }

        #endregion
    }
}
