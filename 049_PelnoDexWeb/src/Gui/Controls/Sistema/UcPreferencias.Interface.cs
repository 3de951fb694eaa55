
/*
 * Contract for types that expose a settable UcPreferencias instance.
 */
namespace PelnoDex.Web.Gui.Controls.Sistema
{
    public interface IUcPreferencias
    {
        UcPreferencias UcPreferencias { get; set; }
    }
}
