/*
 * Logs a fiscal correction. Each row ties a company and the acting user to a timestamp and to two
 * text snapshots, OrigemLog and DestinoLog, each declared with length 2000.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
    [Table(Name = "TbOpr_CorrecaoFiscalLog",
           Description = "Tabela de Log de Correção Fiscal")]
    public class CorrecaoFiscalLogVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is public, so any caller can assign Id even though it is marked
        /// IncrementalKey.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCorrecaoFiscal", Header = "cCorrecaoFiscal")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEmpresa",
                   ForeignKey = "cEmpresa",
                   Description = "Código da Empresa")]
        public Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cUsuario",
                  ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// The property is DataHora but the column is DataAjuste, so queries written against the
        /// table must use DataAjuste.
        /// </summary>
        [Column(Name = "DataAjuste", Header = "Data Ajuste")]
        public DateTime DataHora { get; set; }

        [Column(Name = "OrigemLog", Length = 2000)]
        public string OrigemLog { get; set; }

        [Column(Name = "DestinoLog",   Length = 2000)]
        public string DestinoLog { get; set; }
    }
}
