/*
 * Stores the buyer details for a sale, mapped to TbOpr_VendaIdentificaConsumidor, with the sale
 * code as its only key. The client is referred to only by an optional ClienteId number; name,
 * documents, address, contact and invoice note are free text. The municipality is kept both as
 * MunicipioId and as its name, and nothing here keeps the two in step. IsCadastrarAtualizarCliente
 * is a plain flag stored with these details.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaIdentificaConsumidor", Description = "Identificação do Consumidor da Venda")]
    public class VendaIdentificaConsumidorVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Código")]
        public double? VendaId { get; set; }

        [Column(Name = "cCliente", Header = "Cliente Id", IsNullable = true)]
        public double? ClienteId { get; set; }

        [Column(Name = "NomeRazao", Header = "Nome Razao", Length = 100, IsNullable = true)]
        public string NomeRazao { get; set; }

        /// <summary>
        /// Fourteen characters hold a CNPJ's 14 digits or a CPF's 11, but not their punctuated
        /// forms; a formatted CNPJ takes 18 characters.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "Cpf Cnpj", Length = 14, IsNullable = true)]
        public string CpfCnpj { get; set; }

        [Column(Name = "RgIe", Header = "Rg Ie", Length = 20, IsNullable = true)]
        public string RgIe { get; set; }

        [Column(Name = "IeProdutor", Header = "Ie Produtor", Length = 20, IsNullable = true)]
        public string IeProdutor { get; set; }

        [Column(Name = "Endereco", Header = "Endereco", Length = 100, IsNullable = true)]
        public string Endereco { get; set; }

        [Column(Name = "Numero", Header = "Numero", Length = 20, IsNullable = true)]
        public string Numero { get; set; }

        [Column(Name = "Bairro", Header = "Bairro", Length = 60, IsNullable = true)]
        public string Bairro { get; set; }

        /// <summary>
        /// Eight characters hold a CEP's digits without its hyphen.
        /// </summary>
        [Column(Name = "Cep", Header = "Cep", Length = 8, IsNullable = true)]
        public string Cep { get; set; }

        [Column(Name = "cMunicipio", Header = "Municipio Id", IsNullable = true)]
        public double? MunicipioId { get; set; }

        [Column(Name = "Municipio", Header = "Municipio", Length = 60, IsNullable = true)]
        public string Municipio { get; set; }

        [Column(Name = "UF", Header = "Uf", Length = 2, IsNullable = true)]
        public string Uf { get; set; }

        [Column(Name = "Fone", Header = "Fone", Length = 20, IsNullable = true)]
        public string Fone { get; set; }

        [Column(Name = "Email", Header = "Email", Length = 100, IsNullable = true)]
        public string Email { get; set; }

        [Column(Name = "ObservacaoNF", Header = "Observacao N F", Length = 600, IsNullable = true)]
        public string ObservacaoNF { get; set; }

        [Column(Name = "IsCadastrarAtualizarCliente", Header = "Cadastrar/Atualizar Cliente")]
        public bool IsCadastrarAtualizarCliente { get; set; }

        /// <summary>
        /// Shows the buyer's name when it is not null, otherwise the base text.
        /// </summary>
        public override string DefaultText
            => NomeRazao ?? base.DefaultText;
    }
}
