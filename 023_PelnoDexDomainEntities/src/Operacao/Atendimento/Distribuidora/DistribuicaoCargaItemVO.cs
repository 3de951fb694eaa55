/*
 * Maps a load-distribution item to TbOpr_DistribuicaoCargaItem, tying a sale to a load within a
 * company and recording when and by whom it was distributed. DistribuicaoCargaItemLogVO repeats
 * these same columns, so a column added here has no counterpart in the log unless it is added
 * there as well.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora
{
    [Table(Name = "TbOpr_DistribuicaoCargaItem", Description = "Tabela de Distribuição de Carga Item")]
    public class DistribuicaoCargaItemVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cDistribuicaoCargaItem", Header = "Código Item", Description = "Código do Item da Distribuição de Carga Item")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cDistribuicaoCarga", ForeignKey = "cDistribuicaoCarga", Description = "Código da Distribuição de Carga")]
        public DistribuicaoCargaVO DistribuicaoCarga { get; set; }

        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", Description = "Código da Venda")]
        public VendaVO Venda { get; set; }

        [Index]
        [Column(Name = "DataDistribuicao", Header = "Data Distribuição", Description = "Data Distribuição", IsNullable = true)]
        public DateTime DataDistribuicao { get; set; }

        /// <summary>
        /// The time of day is kept apart from DataDistribuicao as a TimeSpan, so a full timestamp
        /// needs both values: for example, the stored date plus 14:30:00 gives that day at 14:30.
        /// </summary>
        [Index]
        [Column(Name = "HoraDistribuicao", Header = "Hora Distribuição", Description = "Hora Distribuição", IsNullable = true)]
        public TimeSpan HoraDistribuicao { get; set; }

        [BelongsTo(Name = "cUsuarioDistribuição", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioDistribuicao { get; set; }
    }
}
