using System;


using Veltatec.Data.Framework.Attributes;

using Newtonsoft.Json;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.CalreLia.Enums;

using PelnoDex.Domain.Entities.Cadastro.Produto;

using PelnoDex.Domain.Entities.Cadastro.EFD;

namespace PelnoDex.Domain.Entities.CalreLia
{
    /// <summary>
    /// One product packaging inside a fiscal clean-up run. The parent run is not marked as a key
    /// part, so the only key is the incremental Id. The previous and new tax-rule links and the
    /// service rule link are nullable, so an item can exist before any rule has been fetched or
    /// applied. Estado starts as Pendente through its column default. The last-fetch and
    /// last-clean-up user and time pairs are nullable and are filled independently of each other.
    /// </summary>
    [Table( Name = "TbInt_CalreLiaSaneamentoFiscalItem",
    Description = "Tabela de Itens de Saneamentos Fiscais da CalreLia" )]
    public class CalreLiaSaneamentoFiscalItemVO : PelnoDexEntity
    {

        #region Propriedades
        /// <summary>
        /// Código
        /// </summary>
        [IncrementalKey]
        [Column( Name = "cCalreLiaSaneamentoFiscalItem" )]
        public double? Id { get; set; }

        /// <summary>
        /// Código
        /// </summary>
        [BelongsTo( Name = "cCalreLiaSaneamentoFiscal", ForeignKey = "cCalreLiaSaneamentoFiscal" )]
        public CalreLiaSaneamentoFiscalVO CalreLiaSaneamentoFiscal { get; set; }

        /// <summary>
        /// Usuário da Criação
        /// </summary>
        [BelongsTo( Name = "cUsuarioInclusao", ForeignKey = "cUsuario" )]
        public UsuarioVO UsuarioInclusao { get; set; }

        /// <summary>
        ///     <para>Descrição: Data e Hora da Inclusão</para>
        /// </summary>
        [Column( Name = "DataHoraInclusao", IsOnlyDatePart = false )]
        public DateTime? DataHoraInclusao { get; set; }

        /// <summary>
        /// Código da Embalagem do Produto
        /// </summary>
        [BelongsTo( Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem" )]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Código da Regra CalreLia
        /// </summary>
        [BelongsTo( Name = "cCalreLiaRegraTributaria", ForeignKey = "cCalreLiaRegraTributaria", IsNullable = true )]
        public CalreLiaRegraTributariaVO CalreLiaRegraTributaria { get; set; }

        /// <summary>
        /// Código da Regra Tributaria Anterior
        /// </summary>
        [BelongsTo( Name = "cRegraTributariaAnterior", ForeignKey = "cRegraTributaria", IsNullable = true )]
        public RegraTributariaVO RegraTributariaAnterior { get; set; }

        /// <summary>
        /// Código da Regra Tributária Nova
        /// </summary>
        [BelongsTo( Name = "cRegraTributariaNova", ForeignKey = "cRegraTributaria", IsNullable = true )]
        public RegraTributariaVO RegraTributariaNova { get; set; }

        /// <summary>
        /// Usuário da Ultima consulta a tributação
        /// </summary>
        [BelongsTo( Name = "cUsuarioBuscaUltimo", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioBuscaUltimo { get; set; }

        /// <summary>
        /// Data e Hora da criação da ultima regra
        /// </summary>
        [Column( Name = "DataHoraBuscaUltimo", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataHoraBuscaUltimo { get; set; }

        /// <summary>
        /// Usuário do Ultimo Saneamento
        /// </summary>
        [BelongsTo( Name = "cUsuarioSaneamentoUltimo", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioSaneamentoUltimo { get; set; }

        /// <summary>
        ///     <para>Descrição: Data e Hora do Último Saneamento</para>
        /// </summary>
        [Column( Name = "DataHoraSaneamentoUltimo", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataHoraSaneamentoUltimo { get; set; }

        /// <summary>
        /// Estado do Saneamento
        /// </summary>
        [Column( Name = "Estado", Default = CalreLiaSaneamentoItemEstadoEnum.Pendente )]
        public CalreLiaSaneamentoItemEstadoEnum Estado { get; set; }

        #endregion


    }
}
