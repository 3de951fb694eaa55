/*
 * Maps one returned line of a sale return: it links the return header and the original service
 * item, and stores the returned quantity with its net unit and total values.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_VendaEstornoItem", Description = "Tabela de Items de Estorno de Vendas")]
    public class VendaEstornoItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Keys are generated on insert; the protected setter keeps callers outside subclasses from
        /// assigning them.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEstornoItem", Header = "Código", Description = "Código de Devolução de Item")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Joins on cOperacao because the return header is keyed by its operation.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public VendaEstornoVO VendaEstorno { get; set; }
        [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem")]
        public AtendimentoItemVO AtendimentoItem { get; set; }
        [Column(Name = "Quantidade", Header = "Quantidade", Precision = 15, Scale = 4)]
        public decimal Quantidade { get; set; }

        [Index]
        [Column(Name="AtendimentoItemPrimaryKey")] 
        public string AtendimentoItemPrimaryKey { get; set; }

        /// <summary>
        /// The unit value keeps four decimal places while the total below keeps two.
        /// </summary>
        [Column(Name = "ValorUnitarioLiquido", Precision = 20, Scale = 4)]
        public decimal ValorUnitarioLiquido { get; set; }
        [Column(Name = "ValorTotalLiquido", Precision = 20, Scale = 2)]
        public decimal ValorTotalLiquido { get; set; }
        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }
        [Index]
        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime DataUltimaAlteracao { get; set; }

        /// <summary>
        /// Walks item, packaging and product to reach the description, so all three must be loaded
        /// or a NullReferenceException is thrown.
        /// </summary>
        public override string DefaultText { get { return this.AtendimentoItem.ProdutoEmbalagem.Produto.Descricao; } }
    }
}
