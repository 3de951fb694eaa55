/*
 * Holds contact strings and a cnpjcpf stored as Int64, unlike CadastroCliente's string field.
 */
using System;

namespace Veltatec.CalreLia.Model.Models
{
    public class Revenda
    {
        public Int64 cnpjcpf { get; set; }
        public string nome { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
    }


}
