/*
 * Holds one log row for a counted item of a stock balance: who counted it, for which company,
 * balance and packaging, when, and from which client address. It keeps the current, counted and
 * sent stock figures as plain decimals, plus a flag for whether the stock was sent again. Unlike
 * the balance line, it has its own incremental Id, so the same balance and packaging pair can
 * appear in many log rows.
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
    [Table(Name = "TbOpr_EstoqueBalancoItemLog", Description = "Tabela de Logs dos itens contabilizado estoque")]
    public class EstoqueBalancoItemLogVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEstoqueBalancoItemLog", Header = "Código")]
        public Nullable<double> Id { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [BelongsTo(Name = "cEstoqueBalanco", ForeignKey = "cEstoqueBalanco")]
        public EstoqueBalancoVO EstoqueBalanco { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "DataHora", Header = "DataHora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// The three stock figures are declared with Precision 15 and Scale 4, that is up to 11
        /// digits before the point and 4 after, as in 12345678901.2345.
        /// </summary>
        [Column(Name = "EstoqueAtual", Header = "Estoque Atual", Scale = 4, Precision = 15)]
        public decimal EstoqueAtual { get; set; }

        [Column(Name = "EstoqueContabilizado", Header = "Estoque Contabilizado", Scale = 4, Precision = 15)]
        public decimal EstoqueContabilizado { get; set; }

        [Column(Name = "EstoqueEnviado", Header = "Estoque Enviado", Scale = 4, Precision = 15)]
        public decimal EstoqueEnviado { get; set; }

        [Column(Name = "EnderecoIP", Header = "Endereco IP client")]
        public string EnderecoIP { get; set; }
        
        [Column(Name = "IsReenviado", Header = "Reenviou o estoque?")]
        public bool IsReenviado { get; set; }
    }
}
