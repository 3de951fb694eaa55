using System;


using Veltatec.Data.Framework.Attributes;

using Newtonsoft.Json;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.CalreLia.Enums;

using PelnoDex.Domain.Entities.Operacao.Generic;

using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;

namespace PelnoDex.Domain.Entities.CalreLia
{
    /// <summary>
    /// Header of a fiscal clean-up run, keyed by the incremental Id together with the company. The
    /// closing user and time are nullable, so an open run has neither. The origin operation is
    /// optional and kept for history. The supplier invoice link is nullable and joins on the Numero
    /// column, not on a surrogate code. Tipo and Estado have no column default and must be set
    /// explicitly.
    /// </summary>
    [Table( Name = "TbInt_CalreLiaSaneamentoFiscal",
    Description = "Tabela de Saneamentos Fiscais da CalreLia" )]
    public class CalreLiaSaneamentoFiscalVO : PelnoDexEntity
    {

        #region Propriedades
        /// <summary>
        /// Código
        /// </summary>
        [IncrementalKey]
        [Column( Name = "cCalreLiaSaneamentoFiscal" )]
        public double? Id { get; set; }

        /// <summary>
        /// Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cEmpresa", ForeignKey = "cEmpresa" )]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Operação de Origem
        /// </summary>
        [BelongsTo( Name = "cOperacaoOrigem", ForeignKey = "cOperacao",
        Description = "Operação de onde o saneamento foi gerado, para histórico (opcional)", IsNullable = true )]
        public OperacaoVO OperacaoOrigem { get; set; }

        /// <summary>
        /// Usuário da Abertura do Saneamento
        /// </summary>
        [BelongsTo( Name = "cUsuarioAbertura", ForeignKey = "cUsuario" )]
        public UsuarioVO UsuarioAbertura { get; set; }

        /// <summary>
        ///     <para>Descrição: Data e Hora da Abertura</para>
        /// </summary>
        [Column( Name = "DataHoraAbertura", IsOnlyDatePart = false )]
        public DateTime? DataHoraAbertura { get; set; }

        /// <summary>
        /// Usuário de Encerramento do Saneamento
        /// </summary>
        [BelongsTo( Name = "cUsuarioEncerramento", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioEncerramento { get; set; }

        /// <summary>
        ///     <para>Descrição: Data e Hora do Encerramento</para>
        /// </summary>
        [Column( Name = "DataHoraEncerramento", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataHoraEncerramento { get; set; }

        /// <summary>
        /// Tipo
        /// </summary>
        [Column( Name = "Tipo" )]
        public CalreLiaTipoOperacaoSaneamentoEnum Tipo { get; set; }

        /// <summary>
        /// Estado do Saneamento
        /// </summary>
        [Column( Name = "Estado" )]
        public CalreLiaSaneamentoEstadoEnum Estado { get; set; }

        /// <summary>
        /// Descrição do Número da Nota Fiscal
        /// </summary>
        [BelongsTo( Name = "Numero", ForeignKey = "Numero", IsNullable = true )]
        public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }
        #endregion

    }
}
