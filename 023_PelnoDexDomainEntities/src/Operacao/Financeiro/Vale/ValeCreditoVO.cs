/*
 * Maps a vale crédito row. It records the company that owns it, the user who issued it and the two
 * people it links as origin and destination. It also holds the amounts, the control code and the
 * operations that originate or cancel it. It derives from PelnoDexPersistableEntity rather than
 * PelnoDexEntity. ValeCreditoVW extends it with a remaining balance taken from a view, and
 * ValeCreditoLogVO rows point back to it through cValeCredito.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Vale
{
    /// <summary>
    /// TbOpr_FinanceiroValeCredito
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroValeCredito", Description = "Tabela de Vale Crédito")]
    public class ValeCreditoVO : PelnoDexPersistableEntity
    {
        #region Atributos
        /// <summary>
        /// Id has a public setter and is null on a new instance until a key is assigned.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cValeCredito", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = true, Description = "Usuário gerador do vale")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// The payment date and time are kept in two columns, Data and Hora, rather than in one
        /// DateTime.
        /// </summary>
        [Index]
        [Column(Name = "Data", Header = "Data", Description = "Data do Pagamento")]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Pagamento")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Per its description, OperacaoOrigem is filled only once the vale is marked valid, so it
        /// is null before that. Its Name differs from the ForeignKey cOperacao, so it and
        /// OperacaoCancelamento, both OperacaoVO, use separate columns.
        /// </summary>
        [BelongsTo(Name = "cOperacaoOrigem", ForeignKey = "cOperacao", IsNullable = true, Description = "Código da Operação de origem que só é preenchida quando o vale é marcado como válido (I.E. venda, baixa, etc)")]
        public OperacaoVO OperacaoOrigem { get; set; }

        [BelongsTo(Name = "cOperacaoCancelamento", ForeignKey = "cOperacao", IsNullable = true, Description = "Código da Operação de Cancelamento")]
        public OperacaoVO OperacaoCancelamento { get; set; }

        /// <summary>
        /// VendaGeradora uses the same pattern: column cVendaGeradora, foreign key cVenda, nullable
        /// when no sale produced the vale.
        /// </summary>
        [BelongsTo(Name = "cVendaGeradora", ForeignKey = "cVenda", IsNullable = true, Description = "Código da Venda que gerou o vale")]
        public VendaVO VendaGeradora { get; set; }

        [Index]
        [Column(Name = "OperacaoOrigemTipo", Header = "Tipo Operação", IsNullable = true)]
        public TipoOperacaoFinanceiraEnum? OperacaoOrigemTipo { get; set; }

        /// <summary>
        /// PessoaOrigem and PessoaDestino both reference PessoaVO through cPessoa. Unlike the
        /// operation links, neither is marked nullable.
        /// </summary>
        [BelongsTo(Name = "cPessoaOrigem", ForeignKey = "cPessoa", Description = "Código da Pessoa Origem")]
        public PessoaVO PessoaOrigem { get; set; }

        [BelongsTo(Name = "cPessoaDestino", ForeignKey = "cPessoa", Description = "Código da Pessoa Destino")]
        public PessoaVO PessoaDestino { get; set; }

        /// <summary>
        /// ValorVale and ValorOrigem are both declared with precision 15 and scale 2, so they carry
        /// two decimal places. Only ValorVale has a column default of 0.
        /// </summary>
        [Index]
        [Column(Name = "ValorVale", Header = "Valor Vale", Default = 0, Precision = 15, Scale = 2, Description = "Valor do Vale")]
        public decimal ValorVale { get; set; }

        [Column(Name = "ValorOrigem", Header = "Valor", Precision = 15, Scale = 2, Description = "Valor do ultimo pagamento efetuado no PDV", IsNullable = true)]
        public decimal ValorOrigem { get; set; }

        /// <summary>
        /// IdControle is indexed, and ValeCreditoLogVO carries a column of the same name.
        /// </summary>
        [Index]
        [Column(Name = "IdControle", Header = "Controle", Description = "Código do Controle")]
        public string IdControle { get; set; }

        /// <summary>
        /// IsPDV and IsManual are indexed flags whose column default is false.
        /// </summary>
        [Index]
        [Column(Name = "IsPDV", Header = "PDV?", Default = false)]
        public bool IsPDV { get; set; }

        [Index]
        [Column(Name = "IsManual", Header = "Manual?", Default = false)]
        public bool IsManual { get; set; }
        #endregion
    }
}
