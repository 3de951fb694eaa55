/*
 * Maps the Contabilista table to an accountant with a required name of up to 100 characters and an
 * optional CPF, CNPJ and email.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Contabilista
{
    [Table(Name = "Contabilista", Description = "Tabela de Contabilistas")]
    public class ContabilistaVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id
        {
            get;
            protected set;
        }
   
        [Column(Name = "Nome", Header = "Nome", IsNullable = false, Length = 100)]
        public string Nome { get; set; }

        /// <summary>
        /// Cpf and Cnpj are separate optional columns of up to 20 characters each. The class
        /// requires neither to be filled.
        /// </summary>
        [Column(Name = "CPF", Header = "CPF",   IsNullable = true, Length = 20)]
        public string Cpf { get; set; }

        [Column(Name = "CNPJ", Header = "CNPJ", IsNullable = true, Length = 20)]
        public string Cnpj { get; set; }
        
        [Column(Name = "EMAIL", Header = "EMAIL", IsNullable = true, Length = 300)]
        public string Email { get; set; }
    }
}
