using System;
using Veltatec.Domain.Contracts.Contracts;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Lets the form find the entity of the typed code itself; a null Entity means not found.
    /// </summary>
    public class CustomSearchEventArgs : EventArgs
    {
        public CustomSearchEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public IEntity Entity { get; set; }
    }
}
