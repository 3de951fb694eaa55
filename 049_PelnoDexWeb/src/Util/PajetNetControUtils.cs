/*
 * Extension helpers that link a PHidden, which keeps data as text in StatelessValue, with a
 * PFileUploadField. They read the hidden value as text or as Base64 bytes, read a posted file's
 * bytes, label whether buffered data exists, and clear both controls together.
 */
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using System;

namespace PelnoDex.Web.Util
{
    internal static class PajetNetControUtils
    {
        public static string GetValueAsString(this PHidden hidden)
        {
            // A null control and a null value both give null.
            if (hidden?.StatelessValue == null)
            {
                return null;
            }
            return hidden.StatelessValue.ToString();
        }

        public static byte[] GetBytesFromBase64String(this PHidden hidden)
        {
            string dados = GetValueAsString(hidden);
            if (string.IsNullOrEmpty(dados))
            {
                // Empty or missing hidden data gives an empty array rather than null; text that is
                // not Base64 makes FromBase64String throw.
                return new byte[] { };
            }
            return Convert.FromBase64String(dados);
        }
        public static byte[] GetPostedPostedFileAsBytes(this PFileUploadField fileUploadField, bool success)
        {

            // An unsuccessful upload or a missing posted stream yields an empty array.
            if (!success || fileUploadField.PostedFile?.InputStream == null)
            {
                return new byte[] { };
            }
            return StreamUtils.GetBytes(fileUploadField.PostedFile.InputStream);
        }
        public static void FormatHasDataFromHiddenAssociated(this PFileUploadField fileUploadField, PHidden hidden)
        {
            // A newly posted non-empty file leaves the field's text as it is; otherwise the text
            // shows whether the hidden field still holds data.
            if (fileUploadField.PostedFile?.InputStream?.Length > 0)
            {
                return;
            }
            else if (hidden?.StatelessValue is string valor && valor.Length > 0)
            {
                fileUploadField.Text = $"[Dados armazenados em buffer]";
            }
            else
            {
                fileUploadField.Text = $"[Vazio]";
            }
        }
        public static void ClearDataFromFileUploadFieldAssociated(this PHidden hidden, PFileUploadField fileUploadField)
        {
            // The hidden value is emptied first, so the final FormatHasDataFromHiddenAssociated
            // call no longer finds buffered data in it.
            hidden.StatelessValue = string.Empty;
            fileUploadField.Clear();
            fileUploadField.FileContent?.Close();
            fileUploadField.FileContent?.Dispose();
            FormatHasDataFromHiddenAssociated(fileUploadField, hidden);
        }
    }
}
