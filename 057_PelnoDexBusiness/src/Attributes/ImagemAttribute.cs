/*
 * Attribute for fields only, at most one per field, that stores image size, menu ids, a name
 * format and a folder. It has no behaviour of its own.
 */
using Veltatec.Base.Utils;
using System;

namespace PelnoDex.Business.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ImagemAttribute : Attribute
    {
        public int Height { get; set; }

        public int Width { get; set; }

        public int CadMenuId { get; set; }

        public int[] CadMenuIds { get; set; }

        public string NameStrFormat { get; set; }

        public string Folder { get; set; }
    }
}
