/*
 * Maps a card network to TbCad_FinanceiroOperadoraCartao. It holds an optional legal-person owner,
 * the settlement days, the discount and credit rates, a change date and an inactive flag.
 * FinanceiroRedeCartaoVW inherits every mapped property but points at the view
 * VwCad_FinanceiroRedeCartao, whose definition is named by the Resource path. Payment plans refer
 * to a network through cOperadoraCartao.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;



namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Entidade de mapeamento da tabela "TbCad_FinanceiroOperadoraCartao"
    /// </summary>
    [Table(Name = "TbCad_FinanceiroOperadoraCartao", Description = "Tabela de Cadastro de Redes de Cartões de Crédito ou Débito")]
    public class FinanceiroRedeCartaoVO: Contracts.PelnoDexEntity
    {

        /// <summary>
        /// Key column cOperadoraCartao, the same column name that payment plans use as their
        /// foreign key. The setter is public.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cOperadoraCartao", Header = "Código", Description = "Código da Rede de Cartão")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", IsNullable = true, Lazy = true)]
        public PessoaJuridicaVO PessoaJuridica { get; set; }

        [Index]
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Rede de Cartão", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "Rede", Header = "Rede", Description = "Rede do Cartao", IsNullable = true, Length = 60)]
        public string Rede { get; set; }

        [Column(Name="DiasCompensacao", Header="Dias de Compensação", Description="Dias de Compensação da Rede de Cartão")]
        public int DiasCompensacao { get; set; }

        /// <summary>
        /// Both rates use precision 15 and scale 2, so the column keeps two decimal places: 3.45
        /// fits, but 3.456 has one place too many.
        /// </summary>
        [Column(Name="TaxaDesconto", Header="Taxa de Desconto", Description="Taxa de Desconto da Rede de Cartão", Precision=15, Scale=2)]
        public decimal TaxaDesconto { get; set; }

        [Column(Name= "TaxaCredito", Header="Taxa de Crédito", Description="Taxa de Cartão de Crédito", Default=0, Precision=15, Scale=2)]
        public decimal TaxaCredito { get; set; }

        /// <summary>
        /// Holds date and time, not only the date, since IsOnlyDatePart is false. The column is
        /// nullable.
        /// </summary>
        [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        [Column(Name = "Inativo", Header = "Inativo", Default = false)]
        public bool Inativo { get; set; }
        #region Default

        /// <summary>
        /// Falls back to the base text when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entityInstance = this;
                // Unlike the other entities in this namespace, the list adds Rede as a third
                // expression after Id and Descricao.
                return Veltatec.Data.Framework.Criteria.ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao, () => entityInstance.Rede);
            }
        }
        #endregion

    }

    /// <summary>
    /// Entidade de mapeamento da View da Tabela "TbCad_FinanceiroOperadoraCartao"
    /// </summary>
    [Table(Name = "VwCad_FinanceiroRedeCartao", Description = "TbCad_FinanceiroRedeCartao", IsView = true, Resource = "View.VwCad_FinanceiroRedeCartao.sql")]
    public class FinanceiroRedeCartaoVW : FinanceiroRedeCartaoVO
    {

    }
}
