using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    /// <summary>
    ///     Tabela: TbCad_CorrecaoNcmLog
    ///     Engine: InnoDB
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Log Correção de NCM
    /// </summary>
    [Table(Name = "TbCad_CorrecaoNcmLog", Description = "Tabela de Log Correção de NCM")]
    public class CorrecaoNcmLogVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cCorrecaoNcmLog
        ///     Cabeçalho: Código
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: Incremental
        ///     Descricao: Código
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCorrecaoNcmLog", Header = "Código", Description = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        ///     Coluna: cUsuario
        ///     Cabeçalho: Usuario
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao: Código do Usuário
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        ///     Coluna: DataCorrecao
        ///     Cabeçalho: Data Correção
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave:
        ///     Descricao: Data da Correção
        /// </summary>
        [Column(Name = "DataCorrecao", Header = "Data Correção", Description = "Data da Correção", IsNullable = false, IsOnlyDatePart = false)]
        public DateTime DataCorrecao { get; set; }

        /// <summary>
        ///     Coluna: cNcmOrigem
        ///     Cabeçalho: cNcmOrigem
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao: Código
        /// </summary>
        [BelongsTo(Name = "cNcmOrigem", ForeignKey = "cNCM", IsNullable = false)]
        public EfdNcmVO NcmOrigem { get; set; }

        /// <summary>
        ///     Coluna: cNcmDestino
        ///     Cabeçalho: cNcmDestino
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao: Código
        /// </summary>
        [BelongsTo(Name = "cNcmDestino", ForeignKey = "cNCM", IsNullable = false)]
        public EfdNcmVO NcmDestino { get; set; }

        /// <summary>
        ///     Coluna: QuantidadeProduto
        ///     Cabeçalho: Quantidade Produto
        ///     Tamanho: (20,4)
        ///     Nulo: NO
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Quantidade Produto
        /// </summary>
        [Column(Name = "QuantidadeProduto", Header = "Quantidade Produto", Description = "Quantidade Produto", IsNullable = false)]
        public double QuantidadeProduto { get; set; }

        /// <summary>
        ///     Coluna: Filtros
        ///     Cabeçalho: Filtros
        ///     Tamanho: (0,0)
        ///     Nulo: YES
        ///     Chave:
        ///     Descricao: Filtros
        /// </summary>
        [Column(Name = "Filtros", Header = "Filtros", Description = "Filtros", IsNullable = true, IsMax = true)]
        public string Filtros { get; set; }

        #endregion
    }
}
