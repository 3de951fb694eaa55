/*
 * Reads the ImagemAttribute declared on each ImageConfigEnum member through reflection, looking
 * the field up by the member's name on every call, with no caching. Single requires exactly one
 * such attribute, so a member with none or two throws. A value that names no member makes GetField
 * return null and fails.
 */
using System.Linq;
using System.Reflection;
using PelnoDex.Business.Attributes;
using PelnoDex.Business.Enums;

namespace PelnoDex.Business.Extensions
{
    /// <summary>
    /// Reads the size, folder, file name pattern and menus that each ImageConfigEnum member's
    /// Imagem attribute declares.
    /// </summary>
    public static class ImageConfigEnumExtensions
    {
        private static ImagemAttribute Imagem(ImageConfigEnum imageConfig)
        {
            return typeof(ImageConfigEnum).GetField(imageConfig.ToString()).GetCustomAttributes(typeof(ImagemAttribute), false).Cast<ImagemAttribute>().Single();
        }

        public static int Width(this ImageConfigEnum imageConfig) => Imagem(imageConfig).Width;

        public static int Height(this ImageConfigEnum imageConfig) => Imagem(imageConfig).Height;

        public static string NameStrFormat(this ImageConfigEnum imageConfig) => Imagem(imageConfig).NameStrFormat;

        public static string Folder(this ImageConfigEnum imageConfig) => Imagem(imageConfig).Folder;

        public static int CadMenuId(this ImageConfigEnum imageConfig) => Imagem(imageConfig).CadMenuId;

        public static int[] CadMenuIds(this ImageConfigEnum imageConfig) => Imagem(imageConfig).CadMenuIds;
    }
}
