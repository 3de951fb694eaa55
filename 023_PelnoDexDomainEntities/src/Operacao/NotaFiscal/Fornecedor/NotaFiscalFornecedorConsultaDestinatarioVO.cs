/*
 * Maps a row of invoices listed for a recipient query. Each row holds the access key, the owning
 * company, issuer data, dates, the total, an imported flag and the raw XML.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.Data;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorConsultaDestinatario",
        Description = "Tabela de Notas Fiscais de Fornecedores para Consulta de Destinatario")]
    public class NotaFiscalFornecedorConsultaDestinatarioVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Chave is the only key part declared in this class, and Length 44 caps it at 44
        /// characters.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Chave", Header = "Chave", Description = "Chave da Nota", Length = 44)]
        public String Chave { get; set; }

        /// <summary>
        /// Company reference, required because IsNullable is not set.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// UF, Cnpj, Serie and Numero are all nullable. UF holds 2 characters and Cnpj holds 14,
        /// the CNPJ digits without punctuation.
        /// </summary>
        [Column(Name = "UF", Header = "UF", Length = 2, IsNullable=true)]
        public String UF { get; set; }

        [Column(Name = "Cnpj", Header = "Cnpj", Length = 14, IsNullable=true)]
        public String Cnpj { get; set; }

        [Column(Name = "Serie", Header = "Serie", IsNullable=true)]
        public String Serie { get; set; }

        [Column(Name = "Numero", Header = "Numero", IsNullable=true)]
        public String Numero { get; set; }

        /// <summary>
        /// NSU, the issuer name, both dates and the total are not marked nullable, so a row needs
        /// them filled.
        /// </summary>
        [Column(Name = "NSU", Header = "NSU", Description = "NSU")]
        public String NSU { get; set; }

        [Column(Name = "EmitenteNomeRazao", Header = "EmitenteNomeRazao", Length = 200)]
        public String EmitenteNomeRazao { get; set; }

        [Column(Name = "DataEmissao", Header = "DataEmissao")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "DataRecebimento", Header = "DataRecebimento")]
        public DateTime DataRecebimento { get; set; }

        [Column(Name = "TotalNotaValor", Header = "TotalNotaValor")]
        public Decimal TotalNotaValor { get; set; }

        /// <summary>
        /// IsImportada defaults to false.
        /// </summary>
        [Column(Name = "IsImportada", Header = "Importada?", Default = false)]
        public Boolean IsImportada { get; set; }

        /// <summary>
        /// AnsiString maps the XML to a non-Unicode string type, and the column may be null.
        /// </summary>
        [Column(Name = "Xml", Header = "XML", IsNullable = true, DbType = DbType.AnsiString)]
        public String Xml { get; set; }


        #endregion Propriedades

    }
}
