/*
 * Maps one history row of a load-distribution item to TbOpr_DistribuicaoCargaItemLog. It repeats
 * the columns of DistribuicaoCargaItemVO (company, load, sale, and distribution date, time and
 * user) and adds the date, time and user of the operation. It also stores a
 * DistribuicaoCargaItemOperacaoEnum naming the operation that produced the row. The class has no
 * logic and no reference back to an item row, so the item values have to be copied in by whatever
 * code builds the log.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Atendimento.Distribuidora;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora
{
    [Table(Name = "TbOpr_DistribuicaoCargaItemLog", Description = "Tabela de Distribuição de Carga Item")]
    public class DistribuicaoCargaItemLogVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cDistribuicaoCargaItemLog", Header = "Código Item", Description = "Código do Item da Distribuição de Carga Item")]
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

        [Index]
        [Column(Name = "HoraDistribuicao", Header = "Hora Distribuição", Description = "Hora Distribuição", IsNullable = true)]
        public TimeSpan HoraDistribuicao { get; set; }

        [BelongsTo(Name = "cUsuarioDistribuição", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioDistribuicao { get; set; }

        [Index]
        [Column(Name = "DataOperacao", Header = "Data Operação", Description = "Data Operação", IsNullable = true)]
        public DateTime DataOperacao { get; set; }

        [Index]
        [Column(Name = "HoraOperacao", Header = "Data Operação", Description = "Data Operação", IsNullable = true)]
        public TimeSpan HoraOperacao { get; set; }

        /// <summary>
        /// Both user references use the same cUsuario key but are stored under different column
        /// names, so the distributing user and the operating user can be different people.
        /// </summary>
        [BelongsTo(Name = "cUsuarioOperacao", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioOperacao { get; set; }

        [Column(Name = "Operacao", Header = "Operação", Description = "Operação Geradora de Log")]
        public DistribuicaoCargaItemOperacaoEnum Operacao { get; set; }
    }
}
