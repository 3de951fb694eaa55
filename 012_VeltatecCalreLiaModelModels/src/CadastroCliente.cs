/*
 * Holds one registration record as settable properties: address and contact strings, an Int32
 * count, two decimal amounts, status and notes, plus a nested Revenda.
 */
using System;

namespace Veltatec.CalreLia.Model.Models
{
    public class CadastroCliente
    {
        public string cnpjcpf { get; set; }
        public string razaosocial { get; set; }
        public string endereco { get; set; }
        public string nro { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
        public string cep { get; set; }
        public string fone { get; set; }
        public string responsavel { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Int32, while cnpjcpf above is a string.
        /// </summary>
        public Int32 nro_cnpj { get; set; }
        public decimal valorimplantacao { get; set; }
        public decimal valormensalidade { get; set; }
        public string status { get; set; }
        public string observacao { get; set; }
        public string regimeTrib { get; set; }
        public string tipoAtiv { get; set; }
        /// <summary>
        /// No constructor sets this, so it is null unless assigned.
        /// </summary>
        public Revenda revenda { get; set; }
    }

    
}
