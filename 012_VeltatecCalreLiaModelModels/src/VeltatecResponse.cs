/*
 * An int Status, a Descricao text, and a Json string that is not parsed here.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class VeltatecResponse
    {
        public int Status { get; set; }
        public string Descricao { get; set; }
        public string Json { get; set; }
    }

}
