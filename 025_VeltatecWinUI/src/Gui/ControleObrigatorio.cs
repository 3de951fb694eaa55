/*
 * Keeps a set of required text boxes, each keyed by its control Name and paired with a caption. It
 * checks whether they are filled by asking ControlUtils.FieldIsNull about each one in turn.
 */
using Veltatec.Win.UI.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui
{
    public sealed class ControleObrigatorio
    {
        private readonly IDictionary<string, ControleObrigatorio> controlesObrigatorios =
            new Dictionary<string, ControleObrigatorio>();

        public TextBoxBase TextBox { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// Dictionary.Add throws when the key already exists, so registering the same control twice
        /// fails. Two controls that share a Name also collide.
        /// </summary>
        public void Add(TextBoxBase control, string controlLabel)
            => controlesObrigatorios.Add(control.Name, new ControleObrigatorio { TextBox = control, Label = controlLabel });

        public void Add(TextBoxBase control, Label label)
            => Add(control, label.Text);

        public bool ValidarControles()
        {
            // Stops at the first field that FieldIsNull flags, so later fields are not checked. An
            // empty set returns true.
            foreach (var c in controlesObrigatorios.Select(c => c.Value))
            {
                if (ControlUtils.FieldIsNull(c.TextBox, c.Label))
                    return false;
            }
            return true;
        }
    }
}
