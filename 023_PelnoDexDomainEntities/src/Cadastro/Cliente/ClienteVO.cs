/*
 * Maps the main customer record. It links to a person, which is required, flagged unique and lazy,
 * and to optional region, route, route sequence, route order, concept, segment, type and ComandaVO
 * records. It also holds tolerance days, due day, sale discount, several tax-document, e-mail and
 * status flags, and a password and a note. The displayed name comes from the linked person,
 * falling back to the base text, and DefaultTextExpressions exposes the code and the person's
 * NomeRazao path. ClienteVW builds on this class with extra view columns.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "TbCad_Cliente", Description = "Tabela de Cadastro de Clientes")]
    public class ClienteVO : PelnoDexEntity
    {
        #region atributes

        [IncrementalKey, Column(Name = "cCliente", Header = "Código", Description = "Código do Cliente")]
        public double? Id { get; set; }

        /// <summary>
        /// This is the only required reference here; DefaultText and DefaultTextExpressions both
        /// read the name through it.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente", IsNullable = false, IsUnique = true, Lazy = true)]
        public PessoaVO Pessoa { get; set; }


        [BelongsTo(Name = "cClienteRegiao", ForeignKey = "cClienteRegiao", Description = "Código da Regiao do Cliente", IsNullable = true)]
        public ClienteRegiaoVO Regiao { get; set; }

        [BelongsTo(Name = "cClienteRota", ForeignKey = "cClienteRota", Description = "Código da Rota do Cliente", IsNullable = true)]
        public ClienteRotaVO Rota { get; set; }

        [BelongsTo(Name = "cClienteRotaSequencia", ForeignKey = "cClienteRotaSequencia", Description = "Código da Rota do Cliente", IsNullable = true)]
        public ClienteRotaSequenciaVO RotaSequencia { get; set; }

        [BelongsTo(Name = "cClienteRotaSequenciaOrdem", ForeignKey = "cClienteRotaSequenciaOrdem", Description = "Código da Rota do Cliente", IsNullable = true)]
        public ClienteRotaSequenciaOrdemVO RotaSequenciaOrdem { get; set; }


        [BelongsTo(Name = "cClienteConceito", ForeignKey = "cClienteConceito", Description = "Código do Conceito do Cliente", IsNullable = true)]
        public ClienteConceitoVO Conceito { get; set; }

        [BelongsTo(Name = "cClienteSegmento", ForeignKey = "cClienteSegmento", Description = "Código do Segmento do Cliente", IsNullable = true)]
        public ClienteSegmentoVO Segmento { get; set; }

        [BelongsTo(Name = "cClienteTipo", ForeignKey = "cClienteTipo", Description = "Código do Tipo do Cliente", IsNullable = true)]
        public ClienteTipoVO Tipo { get; set; }

        /// <summary>
        /// DiasTolerancia and IsRestrito are the two columns in this class marked with Index.
        /// </summary>
        [Index, Column(Name = "DiasTolerancia", Header = "Dias de Tolerância", Default = 0)]
        public int DiasTolerancia { get; set; }

        [Column(Name = "DiaVencimento", Header = "Data Vencimento", Default = 0)]
        public int DiaVencimento { get; set; }

        /// <summary>
        /// Stored as int, so only whole percentages fit; the default is 0.
        /// </summary>
        [Column(Name = "DescontoVendaPercentual", Header = "Desconto Venda (%)", Default = 0)]
        public int DescontoVendaPercentual { get; set; }
        
        [Column(Name = "IsNaoEmitirNFePDV", Header = "IsNaoEmitirNFePDV", Default = false)]
        public bool IsNaoEmitirNFePDV { get; set; }

        [Column(Name = "IsNaoEmitirNFCePDV", Header = "IsNaoEmitirNFCePDV", Default = false)]
        public bool IsNaoEmitirNFCePDV { get; set; }

        [Column(Name = "IsEnvioAutomaticoEmail", Header = "IsEnvioAutomaticoEmail", Default = false)]
        public bool IsEnvioAutomaticoEmail { get; set; }

        [Column(Name = "Inativo", Header = "Inativo", Default = false)]
        public bool Inativo { get; set; }

        [Index]
        [Column(Name = "IsRestrito", Header = "Restrito?", Default = false)]
        public bool IsRestrito { get; set; }

        [Column(Name = "IsDescontoAutomaticoVenda", Header = "Desconto Automático Venda?", Default = false)]
        public bool IsDescontoAutomaticoVenda { get; set; }

        /// <summary>
        /// Nullable and with no Length set, unlike Observacao, which is capped at 500.
        /// </summary>
        [Column(Name = "Senha", Header = "Senha", IsNullable = true)]
        public string Senha { get; set; }

        [Column(Name = "Observacao", Header = "Observação", IsNullable = true, Length = 500)]
        public string Observacao { get; set; }

        [BelongsTo(Name = "cComanda", ForeignKey = "cComanda", Description = "Código da Comanda Padrão", IsNullable = true)]
        public ComandaVO Comanda { get; set; }

        #endregion
        /// <summary>
        /// Returns Pessoa.NomeRazao. If Pessoa is null or its name is null, the null-conditional
        /// chain falls back to base.DefaultText, so an unset person never throws here.
        /// </summary>
        public override string DefaultText => Pessoa?.NomeRazao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Two trees capture this local: the code, then Pessoa.NomeRazao. The second has no
                // null-conditional step, so compiling and invoking it while Pessoa is null throws
                // NullReferenceException, unlike DefaultText.
                var entityInstance = this;
                return (ICollection<Expression<Func<object>>>)ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Pessoa.NomeRazao);
            }
        }
    }
}
