/*
 * Maps a CFOP / nature-of-operation record onto the TbCad_EFD_CFOP table through the data
 * framework's attributes. Each record has a numeric code as key, a long description, a set of
 * boolean flags that classify the operation, and an optional link to a parameters record. The two
 * display overrides at the end are how the entity presents itself. DefaultText yields one string,
 * while DefaultTextExpressions lists the members to show or search by, code first and description
 * second.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CFOP", Description = "Tabela de Cadastro de CFOP / Natureza de Operações")]
    public class EfdCfopVO : PelnoDexEntity
    {
        /// <summary>
        /// The key is a nullable double, so an object that has not been given a code holds null
        /// here. The attribute marks the column as an incremental key.
        /// </summary>
        [IncrementalKey()]
        [Column("cCfop", Header = "Código", Description = "Código da Natureza da Operação")]
        public double? Id { get; set; }

        /// <summary>
        /// Descriptions may run up to 2000 characters, and DefaultText depends on this value.
        /// </summary>
        [Column("Descricao", Header = "Descrição", Description = "Descrição da Natureza da Operação", Length = 2000)]
        public string Descricao { get; set; }

        /// <summary>
        /// The flags default to false in the column mapping, and a new object's bool properties
        /// also start false, so an unset flag means the operation lacks that trait. Only eight
        /// flags carry an Index attribute: entrada, devolução, consumo, comodato, referenciado, the
        /// two venda flags and the stock flag below.
        /// </summary>
        [Index()]
        [Column("IsEntrada", Header = "Entrada?", Description = "Operação de Entrada?", Default = false)]
        public bool IsEntrada { get; set; }

        [Column("IsBonificacao", Header = "Bonificação?", Description = "Operação de Bonificação?", Default = false)]
        public bool IsBonificacao { get; set; }

        [Index()]
        [Column("IsDevolucao", Header = "Devolução", Description = "Operação de Devolução?", Default = false)]
        public bool IsDevolucao { get; set; }

        [Column("IsTransferencia", Header = "Transferência?", Description = "Operação de Transferência?", Default = false)]
        public bool IsTransferencia { get; set; }

        [Column("IsForaUF", Header = "Fora da UF?", Description = "Operação realizada fora da UF?", Default = false)]
        public bool IsForaUF { get; set; }

        [Column("IsCombustivel", Header = "Combustível?", Description = "Operação de Combustível", Default = false)]
        public bool IsCombustivel { get; set; }

        [Column("IsServicoEnergiaEletrica", Header = "Serviço Energia Elétrica?", Description = "Operação de Serviço de Energia Elétrica", Default = false)]
        public bool IsServicoEnergiaEletrica { get; set; }

        [Column("IsServicoComunicacao", Header = "Serviço Comunicação?", Description = "Operação de Serviço de Comunicação", Default = false)]
        public bool IsServicoComunicacao { get; set; }

        [Column("IsTransporte", Header = "Transporte?", Description = "Operação de Transporte", Default = false)]
        public bool IsTransporte { get; set; }

        [Column("IsImobilizado", Header = "Imobilizado?", Description = "Operação de Imobilizado", Default = false)]
        public bool IsImobilizado { get; set; }

        [Index()]
        [Column("IsConsumo", Header = "Consumo?", Description = "Operação de Consumo", Default = false)]
        public bool IsConsumo { get; set; }

        [Index()]
        [Column("IsComodato", Header = "Comodato?", Default = false)]
        public bool IsComodato { get; set; }

        [Column("IsExterior", Header = "Exterior?", Description = "Operação do Exterior", Default = false)]
        public bool IsExterior { get; set; }

        [Column("IsCategoria", Header = "Categoria? (Não utilizar)", Description = "Operação de Início de Categoria (Não utilizar)", Default = false)]
        public bool IsCategoria { get; set; }

        [Index()]
        [Column("IsReferenciado", Header = "Referênciado?", Default = false)]
        public bool IsReferenciado { get; set; }

        [Index()]
        [Column("IsVendaEntregaFutura", Header = "Venda Entrega Futura?", Default = false)]
        public bool IsVendaEntregaFutura { get; set; }

        [Index()]
        [Column("IsVendaRetirada", Header = "Venda Retirada?", Default = false)]
        public bool IsVendaRetirada { get; set; }

        [Column("IsSemPagamento", Header = "Sem Pagamento?", Default = false)]
        public bool IsSemPagamento { get; set; }

        /// <summary>
        /// This is the only flag whose mapping has neither a Header nor a Description.
        /// </summary>
        [Index]
        [Column("IsNaoContabilizaEstoqueNFFornecedor", Default = false)]
        public bool IsNaoContabilizaEstoqueNFFornecedor { get; set; }

        /// <summary>
        /// This is an optional, lazily loaded link to the parameters record through the
        /// cCfopParametros foreign key. Because the mapping allows it to be null, code that reads
        /// CfopParametros must allow for a missing record.
        /// </summary>
        [BelongsTo("cCfopParametros", ForeignKey = "cCfopParametros", IsNullable = true, Lazy = true)]
        public EfdCfopParametrosVO CfopParametros { get; set; }

        public override string DefaultText
        {
            get
            {
                // Falls back to the base text when Descricao is null. An empty description is not
                // null, so it is returned as is.
                return this.Descricao ?? base.DefaultText;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas close over this local, so each expression tree reads Id and
                // Descricao through the captured instance. The order is code, then description.
                EfdCfopVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                    () => entityInstance.Descricao);
            }
        }
    }
}
