/*
 * Maps the same TbCad_Cliente table that ClienteVO uses, flagged IsNotDefinition, but reads the
 * cPessoa reference as a legal-entity record. It repeats the customer columns with Lazy on most
 * links and has no Comanda link. The displayed name is taken through the legal-entity record to
 * its Pessoa. ClientePessoaJuridicaVW extends it with view columns.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente.Views
{
    [Table(Name = "TbCad_Cliente", Description = "Cadastro de Clientes Pessoa Jurídica", IsNotDefinition = true)]
    public class ClientePessoaJuridicaVO : PelnoDexEntity
    {

        /// <summary>
        /// The setter is protected, so outside code cannot assign the key, unlike ClienteVO.Id.
        /// </summary>
        [IncrementalKey, Column(Name = "cCliente", Header = "Código", Description = "Código do Cliente Cliente Jurídica")]
        public double? Id { get; protected set; }

        /// <summary>
        /// This is the same cPessoa column that ClienteVO maps as PessoaVO, here typed as
        /// PessoaJuridicaVO; it is required, flagged unique and lazy.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Jurídica", IsNullable = false, IsUnique = true, Lazy = true)]
        public PessoaJuridicaVO PessoaJuridica { get; set; }

        [BelongsTo(Name = "cClienteRegiao", ForeignKey = "cClienteRegiao", Description = "Código da Região do Cliente", IsNullable = true, Lazy = true)]
        public ClienteRegiaoVO Regiao { get; set; }

        [BelongsTo(Name = "cClienteRota", ForeignKey = "cClienteRota", Description = "Código da Rota do Cliente", IsNullable = true, Lazy = true)]
        public ClienteRotaVO Rota { get; set; }

        /// <summary>
        /// These two route-sequence links are the only references in this class without Lazy =
        /// true.
        /// </summary>
        [BelongsTo(Name = "cClienteRotaSequencia", ForeignKey = "cClienteRotaSequencia", Description = "Código da Rota do Cliente", IsNullable = true)]
        public ClienteRotaSequenciaVO RotaSequencia { get; set; }

        [BelongsTo(Name = "cClienteRotaSequenciaOrdem", ForeignKey = "cClienteRotaSequenciaOrdem", Description = "Código da Rota do Cliente", IsNullable = true)]
        public ClienteRotaSequenciaOrdemVO RotaSequenciaOrdem { get; set; }




        [BelongsTo(Name = "cClienteConceito", ForeignKey = "cClienteConceito", Description = "Código do Conceito do Cliente", IsNullable = true, Lazy = true)]
        public ClienteConceitoVO Conceito { get; set; }

        [BelongsTo(Name = "cClienteSegmento", ForeignKey = "cClienteSegmento", Description = "Código do Segmento do Cliente", IsNullable = true, Lazy = true)]
        public ClienteSegmentoVO Segmento { get; set; }

        [BelongsTo(Name = "cClienteTipo", ForeignKey = "cClienteTipo", Description = "Código do Tipo do Cliente", IsNullable = true, Lazy = true)]
        public ClienteTipoVO Tipo { get; set; }

        /// <summary>
        /// Neither DiasTolerancia nor IsRestrito carries Index here, unlike in ClienteVO.
        /// </summary>
        [Column(Name = "DiasTolerancia", Header = "Dias de Tolerância", Default = 0)]
        public int DiasTolerancia { get; set; }

        [Column(Name = "DiaVencimento", Header = "Data Vencimento", Default = 0)]
        public int DiaVencimento { get; set; }

        /// <summary>
        /// Stored as int, so whole percentages only; the default is 0.
        /// </summary>
        [Column(Name = "DescontoVendaPercentual", Header = "Desconto Venda (%)", Default = 0)]
        public int DescontoVendaPercentual { get; set; }
                        
        [Column(Name = "IsNaoEmitirNFePDV", Header = "IsNaoEmitirNFePDV", Default = false)]
        public bool IsNaoEmitirNFePDV { get; set; }

        [Column(Name = "IsNaoEmitirNFCePDV", Header = "IsNaoEmitirNFCePDV", Default = false)]
        public bool IsNaoEmitirNFCePDV { get; set; }

        [Column(Name = "IsEnvioAutomaticoEmail", Header = "IsEnvioAutomaticoEmail", Default = false)]
        public bool IsEnvioAutomaticoEmail { get; set; }

        /// <summary>
        /// Unlike the neighbouring flags, this column declares no Default.
        /// </summary>
        [Column(Name = "Inativo", Header = "Inativo")]
        public bool Inativo { get; set; }

        [Column(Name = "IsRestrito", Header = "Restrito?", Default = false)]
        public bool IsRestrito { get; set; }

        [Column(Name = "IsDescontoAutomaticoVenda", Header = "Desconto Automático na Venda?", Default = false)]
        public bool IsDescontoAutomaticoVenda { get; set; }

        [Column(Name = "Senha", Header = "Senha", IsNullable = true)]
        public string Senha { get; set; }

        [Column(Name = "Observacao", Header = "Observação", IsNullable = true, Length = 500)]
        public string Observacao { get; set; }
        /// <summary>
        /// Follows PessoaJuridica, then its Pessoa, to NomeRazao. A null at either hop, or a null
        /// name, falls back to base.DefaultText. No DefaultTextExpressions override is declared
        /// here, so the inherited one applies.
        /// </summary>
        public override string DefaultText => PessoaJuridica?.Pessoa?.NomeRazao ?? base.DefaultText;
        
    }
}
