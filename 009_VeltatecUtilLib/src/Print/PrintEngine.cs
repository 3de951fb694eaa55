/*
 * Builds a text page as a fixed-size character grid, writes strings into it at 1-based column and
 * row positions, and reads it back as lines padded to the page width. CreatePage must run before
 * any write, since it allocates the grid and resets both counters; NewPage rebuilds the grid at
 * the same size. Each write raises bottomLine to the lowest row it touched, and ToList and
 * ToString emit rows 0 through bottomLine. NextLine is a shared row cursor that ReplicateLine uses
 * to step down the page.
 */
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Enuns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Veltatec.Util.Lib.Print
{
    public class PrintEngine : IDisposable
    {
        /// <summary>
        /// Zero-based index of the lowest row written so far; it starts at 0, so row 0 is emitted
        /// even on an empty page.
        /// </summary>
        private int bottomLine;
        /// <summary>
        /// Indexed [row, column]; a '\0' cell has never been written.
        /// </summary>
        private char[,] pageBuffer;
        private int nextLine;

        public int PageWidth { get; private set; }
        public int PageHeight { get; private set; }

        /// <summary>
        /// Every read increments and then returns the counter, so reading it has a side effect:
        /// after CreatePage the first read gives 1, the first 1-based row.
        /// </summary>
        public int NextLine { get { return this.nextLine += 1; } }

        public IList<String> ToList()
        {
            List<string> val = new List<string>();

            // The bound includes bottomLine, so after a single write to 1-based row 3, bottomLine
            // is 2 and three lines come back.
            for (int row = 0; row != this.bottomLine + 1; row++)
            {
                val.Add(ReadLogicalPageByRow(row));
            }

            return val;
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();

            for (int row = 0; row != this.bottomLine + 1; row++)
            {
                buffer.AppendLine(ReadLogicalPageByRow(row));
            }

            return buffer.ToString();
        }

        public bool CreatePage(int width, int height)
        {
            try
            {
                // Height comes first, matching the [y, x] indexing used by the writes.
                this.pageBuffer = new char[height, width];
                this.PageWidth = width;
                this.PageHeight = height;
                this.bottomLine = 0;
                this.nextLine = 0;

                return true;
            }
            catch (Exception e)
            {
                throw new Exception("CreatePage() failed: " + e.Message);
            }
        }

        public String Espace(int qtde)
        {
            return "".PadLeft(qtde, ' ');
        }

        public String Replicate(String value, int length)
        {
            String replicate = String.Empty;

            for (int i = 0; i < length; i++)
            {
                replicate += value;
            }

            return replicate;
        }

        /// <summary>
        /// Text is written left-aligned at column 1, padded or cut to maxLength. If y came from
        /// NextLine = 1 and betweenLine is 1 with two copies, the rows go text 1, blank 2, text 3,
        /// blank 4. A blank row still follows the last copy.
        /// </summary>
        public void ReplicateLine(String text, int y, int totalCount, int maxLength, int betweenLine = 0)
        {
            int it = 0;
            for (int i = 0; i < totalCount; i++)
            {
                it++;
                WriteToLogicalPage(text, 1, y, maxLength);

                if (betweenLine > 0)
                {
                    for (int v = 0; v < betweenLine; v++)
                    {
                        WriteToLogicalPage(Replicate(" ", maxLength), 1, this.NextLine);
                    }
                }

                // Moving the cursor only between copies leaves no extra step after the last one.
                if (it < totalCount)
                {
                    y = this.NextLine;
                }
            }
        }

        public String DoubleLine(int length)
        {
            return Replicate("=", length);
        }

        public String SimpleLine(int length)
        {
            return Replicate("-", length);
        }

        public string[] Split(string value, int maxLength)
        {
            return StringUtils.Split(value, maxLength).ToArray();
        }

        public void WriteToLogicalPage(String value, int x, int y)
        {
            // Converts the 1-based position to array indexes.
            x--;
            y--;

            // With PageWidth 10 and x = 1, a 10-character value fits, but an 11-character value
            // throws.
            if (((x + value.Length) > PageWidth || x < 0))
            {
                if (x < 0)
                {
                    throw new Exception("Largura do conteúdo não pode ser menor que zero");
                }
                else
                {
                    throw new Exception(String.Format("Conteúdo '{0}' execede a largura da página: {1}", value, PageWidth));
                }
            }

            if ((y > PageHeight || y < 0))
            {
                if (y < 0)
                {
                    throw new Exception("Altura do conteúdo não pode ser menor que zero");
                }
                else
                {
                    throw new Exception(String.Format("Conteúdo '{0}' execede a altura da página: {1}", value, PageHeight));
                }
            }

            // Only this span is overwritten; other cells keep their earlier content.
            for (int i = 0; i != value.Length; i++)
            {
                pageBuffer[y, x + i] = Convert.ToChar(value.Substring(i, 1));
            }

            // Only ever grows, until CreatePage resets it.
            if (this.bottomLine < y)
            {
                this.bottomLine = y;
            }
        }

        /// <summary>
        /// A null value becomes empty, and text longer than length is cut. For Center with length
        /// 7, "abc" becomes "  abc  ". With length 6 the halves round down to 1 + 3 + 1, one
        /// character short. Default matches no case, so an empty string is written: no cells
        /// change, but the row can still raise bottomLine.
        /// </summary>
        public void WriteToLogicalPage(String value, int x, int y, int length, TextAlignment alignment)
        {
            value = value ?? String.Empty;
            value = value.Length > length ? value.Substring(0, length) : value;

            String line = string.Empty;
            switch (alignment)
            {
                case TextAlignment.Left:
                    line = value + this.Espace((length - value.Length));
                    break;
                case TextAlignment.Right:
                    line = this.Espace((length - value.Length)) + value;
                    break;
                case TextAlignment.Center:
                    line = this.Espace((length - value.Length) / 2) + value + this.Espace((length - value.Length) / 2);
                    break;
            }

            WriteToLogicalPage(line, x, y);
        }

        public void WriteToLogicalPage(String value, int x, int y, int length)
        {
            WriteToLogicalPage(value, x, y, length, TextAlignment.Left);
        }

        private String ReadLogicalPageByRow(int rowNumber)
        {
            String val = string.Empty;

            for (int i = 0; i != PageWidth; i++)
            {
                // Empty cells read as spaces, so each row has PageWidth characters.
                val += pageBuffer[rowNumber, i] == '\0' ? " " : Convert.ToString(pageBuffer[rowNumber, i]);
            }

            return val;
        }

        public void NewPage()
        {
            this.pageBuffer = null;
            // Keeps the current size and resets bottomLine and nextLine.
            CreatePage(this.PageWidth, this.PageHeight);
        }

        public void Dispose()
        {
            // After this, writes and reads hit a null grid and throw NullReferenceException until
            // CreatePage runs again.
            this.pageBuffer = null;
        }
    }
}
