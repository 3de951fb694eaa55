/*
 * Declares a validated-ticket record for table TbOpr_EventoIngressoValidacao, keyed by an
 * incremental Id. Almost every reference is nullable, so a row can exist without a ticket, sale,
 * product or point of sale. The columns not marked nullable are the barcode, the generation time
 * and IsPdv.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Evento
{

    [Table(Name = "TbOpr_EventoIngressoValidacao", Description = "Tabela de ingressos validados")]
    public class EventoIngressoValidacaoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEventoIngressoValidacao", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEventoIngresso", ForeignKey = "cEventoIngresso", IsNullable = true)]
        public EventoIngressoVO EventoIngresso { get; set; }

        /// <summary>
        /// The barcode is capped at 60 characters and carries an index.
        /// </summary>
        [Column(Name = "CodigoBarras", Header = "Código de barras", Length = 60), Index()]
        public string CodigoBarras { get; set; }

        [Column(Name = "DataHoraGeracao", Header = "Data/Hora da geração", IsOnlyDatePart = false)]
        public DateTime DataHoraGeracao { get; set; }

        /// <summary>
        /// Validation time and validating user are both nullable, so a row may hold a generated
        /// barcode with no validation recorded yet.
        /// </summary>
        [Column(Name = "DataHoraValidacao", Header = "Data Validação", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraValidacao { get; set; }

        [BelongsTo(Name = "cUsuarioValidacao", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioValidacao { get; set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código do Atendimento", IsNullable = true)]
        public AtendimentoVO Atendimento { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", IsNullable = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [BelongsTo(Name = "cPontoVenda", ForeignKey = "cPontoVenda", IsNullable = true)]
        public PontoVendaVO PontoVenda { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = true)]
        public string Descricao { get; set; }

        [Column(Name = "Valor", Header = "Valor", IsNullable = true)]
        public decimal Valor { get; set; }

        /// <summary>
        /// IsPdv defaults to false when no value is supplied and carries an index.
        /// </summary>
        [Column(Name = "IsPdv", Header = "PDV?", Description = "PDV?", Default = false), Index()]
        public bool IsPdv { get; set; }

    }
}
