/*
 * Holds one counted line of a stock balance: which packaging was counted, by which user and when,
 * with the current and the counted stock. Balance and packaging are both marked as composite key
 * parts, so a line is identified by that pair rather than by an Id of its own.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbOpr_EstoqueBalancoItem", Description = "Tabela de Itens de Invetário de Estoque")]
    public class EstoqueBalancoItemVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cEstoqueBalanco", ForeignKey = "cEstoqueBalanco")]
        public EstoqueBalancoVO EstoqueBalanco { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "DataHora", Header = "DataHora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "EstoqueAtual", Header = "Estoque Atual", Scale = 4, Precision = 15)]
        public decimal EstoqueAtual { get; set; }

        [Column(Name = "EstoqueContabilizado", Header = "Estoque Contabilizado", Scale = 4, Precision = 15)]
        public decimal EstoqueContabilizado { get; set; }

        /// <summary>
        /// The declared Computed expression gives the value as counted minus current. Counted 12
        /// against a current 10 gives 2, and counted 8 gives -2.
        /// </summary>
        [Column(Name = "EstoqueDiferenca", Header = "Estoque Diferença", Scale = 4, IsComputed = true, Computed = "(EstoqueContabilizado - EstoqueAtual)")]
        public decimal EstoqueDiferenca { get; set; }

    }
}
