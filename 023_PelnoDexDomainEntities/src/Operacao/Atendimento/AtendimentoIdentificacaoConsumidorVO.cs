/*
 * Stores, for a required attendance, the consumer data as it was identified: name, CPF/CNPJ,
 * RG/IE, a full address copied as text, phone, e-mail and a default-address flag. The address
 * fields are plain columns, so later changes to the person's records leave this copy as it was.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// The consumer a point of sale identified on an attendance, as identified: name, documents and
    /// the delivery address (the person's address it came from, when any), with the municipality's
    /// name and UF kept as they were.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoIdentificacaoConsumidor", Description = "Tabela de Identificação do Consumidor do Atendimento")]
    public class AtendimentoIdentificacaoConsumidorVO : PelnoDexEntity
    {
        /// <summary>
        /// Its setter is public, unlike the protected ones on most entities here, so calling code
        /// can assign it.
        /// </summary>
        [IncrementalKey, Column(Name = "cAtendimentoIdentificacaoConsumidor", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Atendimento", IsNullable = false)]
        public AtendimentoVO Atendimento { get; set; }

        [Column(Name = "NomeRazao", Header = "Nome/Razão", Length = 100, IsNullable = true)]
        public string NomeRazao { get; set; }

        /// <summary>
        /// Up to 20 characters, enough for a formatted CNPJ.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "CPF/CNPJ", Length = 20, IsNullable = true)]
        public string CpfCnpj { get; set; }

        [Column(Name = "RgIe", Header = "RG/IE", Length = 20, IsNullable = true)]
        public string RgIe { get; set; }

        /// <summary>
        /// A bare id column, not a BelongsTo link: it records which person address was used, if
        /// any, without loading it.
        /// </summary>
        [Column(Name = "cEndereco", Header = "Endereço da Pessoa", IsNullable = true)]
        public double? EnderecoId { get; set; }

        [Column(Name = "EnderecoTipoDescricao", Header = "Tipo de Endereço", Length = 40, IsNullable = true)]
        public string EnderecoTipoDescricao { get; set; }

        [Column(Name = "Endereco", Header = "Endereço", Length = 100, IsNullable = true)]
        public string Endereco { get; set; }

        [Column(Name = "Numero", Header = "Número", Length = 20, IsNullable = true)]
        public string Numero { get; set; }

        [Column(Name = "Complemento", Header = "Complemento", Length = 60, IsNullable = true)]
        public string Complemento { get; set; }

        [Column(Name = "Bairro", Header = "Bairro", Length = 60, IsNullable = true)]
        public string Bairro { get; set; }

        [Column(Name = "Cep", Header = "CEP", Length = 10, IsNullable = true)]
        public string Cep { get; set; }

        /// <summary>
        /// A real link to the municipality, kept next to MunicipioNome and MunicipioUf. Those two
        /// hold the name and two-letter UF as text, so the record reads the same even if the link
        /// is null.
        /// </summary>
        [BelongsTo(Name = "cMunicipio", ForeignKey = "cMunicipio", Description = "Município", IsNullable = true)]
        public MunicipioVO Municipio { get; set; }

        [Column(Name = "MunicipioNome", Header = "Município", Length = 60, IsNullable = true)]
        public string MunicipioNome { get; set; }

        [Column(Name = "MunicipioUf", Header = "UF", Length = 2, IsNullable = true)]
        public string MunicipioUf { get; set; }

        [Column(Name = "Fone", Header = "Fone", Length = 20, IsNullable = true)]
        public string Fone { get; set; }

        [Column(Name = "Email", Header = "E-mail", Length = 100, IsNullable = true)]
        public string Email { get; set; }

        /// <summary>
        /// Defaults to false, and is not nullable, unlike every other field here.
        /// </summary>
        [Column(Name = "Padrao", Header = "Endereço padrão?", Default = false)]
        public bool Padrao { get; set; }
    }
}
