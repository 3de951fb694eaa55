/*
 * Maps client rows from the VwClienteInvalido source to a code, a name or company name, a CPF or
 * CNPJ and a person type. The name also serves as the entity's display text.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "VwClienteInvalido", Description = "Tabela de Cadastro de Clientes", IsNotDefinition =true)]
    public class ClienteInvalidoVO : SafeEntity
    {
        
        /// <summary>
        /// Id is a double? with a public setter, so any caller can assign the key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Nome ou Razão", IsNullable = false, Length = 60)]
        public string NomeRazao { get; set; }

        [Column(Name = "Cpf ou Cgc", Header = "CPF ou CNPJ", IsNullable = false, Length = 14)]
        public string CpfCnpj { get; set; }

        [Column(Name = "Tipo Pessoa", Header = "Tipo da Pessoa", IsNullable = false, Length = 14)]
        public string TipoPessoa { get; set; }

        /// <summary>
        /// DefaultText returns NomeRazao exactly as loaded, so it is null when there is no name.
        /// Compare ClienteSafeVO, which falls back to the base text in that case.
        /// </summary>
        public override string DefaultText
        {
            get { return this.NomeRazao; }
        }
    }
}
