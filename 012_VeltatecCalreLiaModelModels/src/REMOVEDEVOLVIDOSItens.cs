/*
 * A cnpj string and an array of the shared Produto type.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class REMOVEDEVOLVIDOSItens
    {
        public string cnpj { get; set; }
        public Produto[] produtos { get; set; }
    }
}
