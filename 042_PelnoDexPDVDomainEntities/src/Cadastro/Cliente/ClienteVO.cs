/*
 * Maps table TbCad_Cliente to one wide entity with a nullable key, text columns of set lengths,
 * nullable id columns, decimal and int values, optional DateTime columns and boolean flags;
 * DefaultText shows NomeRazao. Related rows are referenced only through double? id columns such as
 * cEndereco, cMunicipio, cFormaPagamento and cComanda, not through BelongsTo references like those
 * on OperadorVO, so each id must be looked up separately to reach its row.
 */
using Veltatec.Data.Framework.Attributes;
using System;
using System.Data;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "TbCad_Cliente", Description = "Clientes")]
    public class ClienteVO : PdvEntity
    {
        /// <summary>
        /// Id is double?, so a new entity's key is null until assigned.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cCliente", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "NomeRazao", Header = "Nome Razao", Length = 100, IsNullable = true)]
        public string NomeRazao { get; set; }

        [Column(Name = "ApelidoFantasia", Header = "Apelido Fantasia", Length = 100, IsNullable = true)]
        public string ApelidoFantasia { get; set; }

        /// <summary>
        /// CpfCnpj allows at most 14 characters by its Length.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "Cpf Cnpj", Length = 14, IsNullable = true)]
        public string CpfCnpj { get; set; }

        [Column(Name = "RgIe", Header = "Rg Ie", Length = 20, IsNullable = true)]
        public string RgIe { get; set; }

        [Column(Name = "IeProdutor", Header = "Ie Produtor", Length = 20, IsNullable = true)]
        public string IeProdutor { get; set; }

        /// <summary>
        /// EnderecoId sits next to the text columns Endereco, Cep, Numero, Bairro and Complemento,
        /// which are stored on this row themselves.
        /// </summary>
        [Column(Name = "cEndereco", Header = "Endereco Id", IsNullable = true)]
        public double? EnderecoId { get; set; }

        [Column(Name = "Endereco", Header = "Endereco", Length = 100, IsNullable = true)]
        public string Endereco { get; set; }

        /// <summary>
        /// Cep allows at most 8 characters.
        /// </summary>
        [Column(Name = "Cep", Header = "Cep", Length = 8, IsNullable = true)]
        public string Cep { get; set; }

        [Column(Name = "Numero", Header = "Numero", Length = 20, IsNullable = true)]
        public string Numero { get; set; }

        [Column(Name = "Bairro", Header = "Bairro", Length = 60, IsNullable = true)]
        public string Bairro { get; set; }

        [Column(Name = "Complemento", Header = "Complemento", Length = 60, IsNullable = true)]
        public string Complemento { get; set; }

        [Column(Name = "EnderecoTipoDescricao", Header = "Endereco Tipo Descricao", Length = 40, IsNullable = true)]
        public string EnderecoTipoDescricao { get; set; }

        /// <summary>
        /// IsEnderecoPadrao is bool?, unlike the other flags, so it can be null as well as true or
        /// false.
        /// </summary>
        [Column(Name = "IsEnderecoPadrao", Header = "Is Endereco Padrao", IsNullable = true)]
        public bool? IsEnderecoPadrao { get; set; }

        [Column(Name = "cMunicipio", Header = "Municipio Id", IsNullable = true)]
        public double? MunicipioId { get; set; }

        [Column(Name = "Municipio", Header = "Municipio", Length = 60, IsNullable = true)]
        public string Municipio { get; set; }

        /// <summary>
        /// Property Uf maps to column UF; the attribute Name holds the spelling used in the table,
        /// limited to 2 characters.
        /// </summary>
        [Column(Name = "UF", Header = "Uf", Length = 2, IsNullable = true)]
        public string Uf { get; set; }

        [Column(Name = "Fone", Header = "Fone", Length = 20, IsNullable = true)]
        public string Fone { get; set; }

        [Column(Name = "Email", Header = "Email", Length = 100, IsNullable = true)]
        public string Email { get; set; }

        /// <summary>
        /// Limite, ValorTitulosEmAberto, Credito and DescontoVendaPercentual are non-nullable
        /// decimals without IsNullable, so unset values read 0m.
        /// </summary>
        [Column(Name = "Limite", Header = "Limite")]
        public decimal Limite { get; set; }

        [Column(Name = "ValorTitulosEmAberto", Header = "Valor Titulos Em Aberto")]
        public decimal ValorTitulosEmAberto { get; set; }

        /// <summary>
        /// The DateTime columns set DbType.DateTime with IsOnlyDatePart = false and are DateTime?,
        /// so an unset value is null rather than default(DateTime).
        /// </summary>
        [Column(Name = "PrimeiroVencimento", Header = "Primeiro Vencimento", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? PrimeiroVencimento { get; set; }

        [Column(Name = "UltimoVencimento", Header = "Ultimo Vencimento", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? UltimoVencimento { get; set; }

        /// <summary>
        /// CarenciaAtraso and Estado are plain ints that read 0 when unset, while DiaVencimento is
        /// int? and stays null.
        /// </summary>
        [Column(Name = "CarenciaAtraso", Header = "Carencia Atraso")]
        public int CarenciaAtraso { get; set; }

        [Column(Name = "DiaVencimento", Header = "Dia Vencimento", IsNullable = true)]
        public int? DiaVencimento { get; set; }

        [Column(Name = "cFormaPagamento", Header = "Forma Pagamento Id", IsNullable = true)]
        public double? FormaPagamentoId { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public int Estado { get; set; }

        [Column(Name = "Credito", Header = "Credito")]
        public decimal Credito { get; set; }

        /// <summary>
        /// ImagemChecksum is text of at most 40 characters; no image bytes are kept on this entity,
        /// while ClienteImagemVO holds a byte[] Imagem next to a cCliente column.
        /// </summary>
        [Column(Name = "ImagemChecksum", Header = "Imagem Checksum", Length = 40, IsNullable = true)]
        public string ImagemChecksum { get; set; }

        [Column(Name = "DataHoraUltimaAlteracao", Header = "Data Hora Ultima Alteracao", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraUltimaAlteracao { get; set; }

        [Column(Name = "cComanda", Header = "Comanda Id", IsNullable = true)]
        public double? ComandaId { get; set; }

        [Column(Name = "DescontoVendaPercentual", Header = "Desconto Venda Percentual")]
        public decimal DescontoVendaPercentual { get; set; }

        [Column(Name = "IsDescontoVendaAutomatico", Header = "Is Desconto Venda Automatico")]
        public bool IsDescontoVendaAutomatico { get; set; }

        /// <summary>
        /// Senha allows up to 100 characters, the same length as on OperadorVO, SupervisorVO and
        /// VendedorVO.
        /// </summary>
        [Column(Name = "Senha", Header = "Senha", Length = 100, IsNullable = true)]
        public string Senha { get; set; }

        /// <summary>
        /// The flags from here on are plain bools, false when unset, and their column names match
        /// their property names.
        /// </summary>
        [Column(Name = "NaoEmitirNFe", Header = "Nao Emitir N Fe")]
        public bool NaoEmitirNFe { get; set; }

        [Column(Name = "NaoEmitirNFCe", Header = "Nao Emitir N F Ce")]
        public bool NaoEmitirNFCe { get; set; }

        [Column(Name = "IsSomenteCheque", Header = "Is Somente Cheque")]
        public bool IsSomenteCheque { get; set; }

        [Column(Name = "IsSomentePrazo", Header = "Is Somente Prazo")]
        public bool IsSomentePrazo { get; set; }

        [Column(Name = "IsSomenteNF", Header = "Is Somente N F")]
        public bool IsSomenteNF { get; set; }

        /// <summary>
        /// ObservacaoNF is the longest text column on the entity, at up to 600 characters.
        /// </summary>
        [Column(Name = "ObservacaoNF", Header = "Observacao N F", Length = 600, IsNullable = true)]
        public string ObservacaoNF { get; set; }

        /// <summary>
        /// Only a null NomeRazao falls back to the base text; ApelidoFantasia is not used here.
        /// </summary>
        public override string DefaultText
            => NomeRazao ?? base.DefaultText;
    }
}
