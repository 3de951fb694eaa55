/*
 * Empty base class from which every block class in these files derives.
 */
namespace PelnoDex.Fiscal
{
    public class Bloco
    {
    }
}
