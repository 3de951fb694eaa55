/*
 * Maps a delivery row in TbOpr_Entrega to an entity whose attributes tell the data framework how
 * to persist it. It links to an operation, an attendance, and optional client, courier, vehicle,
 * user, phone and address records, and also keeps its own phone and address text columns. Four
 * stages (scheduled, left for delivery, concluded, cancelled) each pair a user link with a
 * timestamp, while Estado holds the current state. PrimeiroAnexo is not stored; it is filled from
 * the subquery that PrimeiroAnexoQuery builds over attachment rows of the same operation.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Atendimento.Entrega;
using Cliente = PelnoDex.Domain.Entities.Cadastro.Cliente.ClienteVO;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega
{
    [Table(Name = "TbOpr_Entrega", Description = "Tabela de Entrega")]
    public class EntregaVO : PelnoDexEntity
    {
        /// <summary>
        /// The protected setter lets outside code read the key while only this class, subclasses or
        /// the framework assign the incremental value.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEntrega", Header = "Entrega", Description = "Código da Entrega")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código do Atendimento")]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// The only link here marked Lazy = false, so the client is loaded together with the
        /// delivery; it may also be null.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", Lazy = false, IsNullable = true)]
        public Cadastro.Cliente.ClienteVO Cliente { get; set; }

        /// <summary>
        /// One of the two indexed columns of this table, together with DataEntrega.
        /// </summary>
        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado da Entrega")]
        public EntregaEstadoEnum Estado { get; set; }

        [BelongsTo(Name = "cEntregador", ForeignKey = "cEntregador", Description = "Código do Entregador", IsNullable = true)]
        public EntregadorVO Entregador { get; set; }

        [BelongsTo(Name = "cVeiculo", ForeignKey = "cVeiculo", Description = "Código do Veículo", IsNullable = true)]
        public VeiculoVO Veiculo { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário criou Entrega", IsNullable = true)]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Destinatario", Header = "Destinatário", Description = "Destinatário", IsNullable = true)]
        public string Destinatario { get; set; }

        [BelongsTo(Name = "Fone", ForeignKey = "cFone", Description = "Código do Fone", Lazy = true, IsNullable = true)]
        public PessoaFoneVO Fone { get; set; }

        /// <summary>
        /// The number is kept as plain text in its own column, so it is available even when the
        /// optional Fone link is null.
        /// </summary>
        [Column(Name = "TelefoneNumero", Header = "Telefone Número", Description = "Telefone Número", IsNullable = true)]
        public string TelefoneNumero { get; set; }

        [BelongsTo(Name = "cTelefoneTipo", ForeignKey = "cFoneTipo", Header = "Código Tipo", Description = "Código do Tipo do Telefone", IsNullable = true)]
        public PessoaFoneTipoVO TelefoneTipo { get; set; }

        [BelongsTo(Name = "cEndereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true)]
        public PessoaEnderecoVO PessoaEndereco { get; set; }

        [BelongsTo(Name = "cEnderecoTipo", ForeignKey = "cEnderecoTipo", Header = "Código Tipo", Description = "Código do Tipo do Endereço", IsNullable = true)]
        public PessoaEnderecoTipoVO EnderecoTipo { get; set; }

        /// <summary>
        /// Length 9 fits a formatted code such as 12345-678, which is eight digits plus the hyphen.
        /// </summary>
        [Column(Name = "EnderecoCEP", Header = "CEP", Description = "CEP do Endereço", Length = 9, IsNullable = true)]
        public string EnderecoCep { get; set; }

        [Column(Name = "EnderecoDescricao", Header = "Descrição", Description = "Descrição do Endereço", Length = 200, IsNullable = true)]
        public string EnderecoDescricao { get; set; }

        [Column(Name = "EnderecoNumero", Header = "Número", Description = "Número do Endereço", Length = 20, IsNullable = true)]
        public string EnderecoNumero { get; set; }

        [Column(Name = "EnderecoComplemento", Header = "Complemento", Description = "Complemento do Endereço", Length = 60, IsNullable = true)]
        public string EnderecoComplemento { get; set; }

        [BelongsTo(Name = "cBairro", Header = "Bairro", ForeignKey = "cBairro", Description = "Código do Bairro do Endereço", IsNullable = true)]
        public BairroVO EnderecoBairro { get; set; }

        [BelongsTo(Name = "cMunicipio", Header = "Município", ForeignKey = "cMunicipio", Description = "Código do Município do Endereço", IsNullable = true)]
        public MunicipioVO EnderecoMunicipio { get; set; }

        [Column(Name = "EnderecoDistrito", Header = "Distrito", IsNullable = true)]
        public string EnderecoDistrito { get; set; }

        [Index]
        [Column(Name = "DataEntrega", Header = "Data Entrega", Description = "Data da Entrega", IsNullable = true)]
        public DateTime? DataEntrega { get; set; }

        /// <summary>
        /// The time of day is held apart from DataEntrega, and both are nullable, so either can be
        /// set without the other.
        /// </summary>
        [Column(Name = "HoraEntrega", Header = "Hora Entrega", Description = "Hora da Entrega", IsNullable = true)]
        public TimeSpan? HoraEntrega { get; set; }

        /// <summary>
        /// Each of the four stage links has its own column name but points at the same cUsuario
        /// key. This lets one UsuarioVO table serve scheduling, conclusion, cancellation and
        /// leaving for delivery.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAgendado", ForeignKey = "cUsuario", Description = "Código do Usuário agendou entrega", IsNullable = true)]
        public UsuarioVO UsuarioAgendado { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day; the other three stage dates are declared
        /// the same way.
        /// </summary>
        [Column(Name = "DataAgendado", Header = "Data Agendamento", Description = "Data do agendamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataAgendado { get; set; }

        [BelongsTo(Name = "cUsuarioConcluido", ForeignKey = "cUsuario", Description = "Código do Usuário que concluiu entrega", IsNullable = true)]
        public UsuarioVO UsuarioConcluido { get; set; }

        [Column(Name = "DataConcluido", Header = "Data Concluido", Description = "Data da conclusão", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataConcluido { get; set; }

        [BelongsTo(Name = "cUsuarioCancelado", ForeignKey = "cUsuario", Description = "Código do Usuário que cancelou entrega", IsNullable = true)]
        public UsuarioVO UsuarioCancelado { get; set; }

        [Column(Name = "DataCancelado", Header = "Data Cancelado", Description = "Data do cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelado { get; set; }

        [BelongsTo(Name = "cUsuarioSaidaEntrega", ForeignKey = "cUsuario", Description = "Código do Usuário Saida para Entrega entrega", IsNullable = true)]
        public UsuarioVO UsuarioSaidaEntrega { get; set; }

        [Column(Name = "DataSaidaEntrega", Header = "Data Saída Entrega", Description = "Data do Saída para Entrega", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataSaidaEntrega { get; set; }

        /// <summary>
        /// The value is computed by the application through a subquery instead of being read from a
        /// stored column. nameof ties the attribute to PrimeiroAnexoQuery, so renaming the method
        /// keeps the two linked.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        #region Subquerys

        /// <summary>
        /// Builds the correlated subquery for PrimeiroAnexo. fatherQuery and accessPathReference
        /// tell the framework where the outer delivery sits in the main query, so its operation can
        /// be compared with each attachment row's operation.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These instances are never filled. They appear only inside the lambdas handed to the
            // query builder, which reads column paths through them.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var entregaVO = new EntregaVO();

            // Selects the attachment row's operation Id, with Max(1). The criteria below force
            // that Id to equal the delivery's own operation Id.
            var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);
            // The two conditions compare the company Id and the operation Id of the attachment's
            // operation with those of the outer delivery's Operacao.
            return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, entregaVO.Operacao.Empresa.Id),
                                                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, entregaVO.Operacao.Id)));
        }

        #endregion
    }
}
