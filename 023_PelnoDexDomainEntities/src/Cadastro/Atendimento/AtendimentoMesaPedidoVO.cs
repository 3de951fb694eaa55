/*
 * Maps one order placed at a table during a service (atendimento) to TbCad_AtendimentoMesaPedido
 * through the framework's attributes. A row is identified by its incremental Id together with the
 * owning Atendimento. It links to the required creating user, the seller and, optionally, a point
 * of sale. Sending, printing and cancelling are recorded as nullable timestamps. IsEnviado and
 * IsCancelado are separate indexed flags that default to false.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_AtendimentoMesaPedido", Description = "Tabela de Pedido de Mesa")]
    public class AtendimentoMesaPedidoVO : PelnoDexEntity
    {
        /// <summary>
        /// Incremental key. Together with Atendimento, declared as a composite part just below, it
        /// identifies the row.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAtendimentoMesaPedido", Header = "Código", Description = "Código do Atendimento Mesa Pedido")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Atendendimento")]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// This is the only non-nullable timestamp here. IsOnlyDatePart = false keeps the time of
        /// day as well as the date.
        /// </summary>
        [Column(Name = "DataCriacao", Header = "Data Criação", IsOnlyDatePart = false)]
        public DateTime DataCriacao { get; set; }

        [Index]
        [Column(Name = "DataEnvio", Header = "Data Envio", IsOnlyDatePart = false, IsNullable =true)]
        public DateTime? DataEnvio { get; set; }

        /// <summary>
        /// Required creator link. UsuarioCancelamento below points at the same cUsuario key through
        /// its own column, cUsuarioCancelamento.
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }


        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Código do Vendedor")]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cPontoVenda", ForeignKey = "cPontoVenda", IsNullable = true)]
        public PontoVendaVO PontoVenda { get; set; }

        [Index]
        [Column(Name = "DataImpressao", Header = "Data Impresão", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataImpressao { get; set; }

        /// <summary>
        /// Optional, like DataCancelamento. Neither is tied to IsCancelado by any code in this
        /// class.
        /// </summary>
        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        [Index]
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

        [Index]
        [Column(Name = "IsEnviado", Header = "Enviado para Cozinha", Default = false)]
        public bool IsEnviado { get; set; }

        [Index]
        [Column(Name = "IsCancelado", Header = "Enviado para Cozinha", Default = false)]
        public bool IsCancelado { get; set; }
    }
}
