using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    /// <summary>
    ///     Tabela: TbCad_CertificadoDigital
    ///     Engine: InnoDB
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Certificados Digitais em Arquivo
    /// </summary>
    [Table(Name = "TbCad_CertificadoDigital", Description = "Tabela de Certificados Digitais em Arquivo")]
    public class CertificadoDigitalVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cCertificadoDigital
        ///     Cabeçalho: Código
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: Incremental
        ///     Descricao:
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCertificadoDigital", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        ///     Coluna: Serial
        ///     Cabeçalho: Serial
        ///     Tamanho: (60,0)
        ///     Nulo: NO
        ///     Chave:
        ///     Descricao: Número serial do certificado digital.
        /// </summary>
        [Column(Name = "Serial", Header = "Serial", IsNullable = false, Length = 60)]
        public string Serial { get; set; }

        /// <summary>
        ///     Coluna: Cadeia
        ///     Cabeçalho: Cadeia
        ///     Tamanho: (1000,0)
        ///     Nulo: NO
        ///     Chave:
        ///     Descricao: Cadeia de informações do certificado digital contendo Emitente, Dados dos titulares e Dados da AC.
        /// </summary>
        [Column(Name = "Cadeia", Header = "Cadeia", IsNullable = false, Length = 1000)]
        public string Cadeia { get; set; }

        #endregion

        /// <summary>
        /// Returns Cadeia as is, with no fallback to the base text, so a certificate whose Cadeia
        /// was not loaded shows a null text.
        /// </summary>
        public override string DefaultText { get { return Cadeia; } }
        /// <summary>
        /// Gives the columns needed to build the display text, so a query can fetch only the key
        /// and the chain.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The expressions close over this local reference to the entity, not over the
                // property values at this moment.
                var entityInstance = this;
                // Cadeia is mapped with length 1000, so a list built from these expressions can
                // carry long texts.
                return ExpressionList.New(
                        () => entityInstance.Id,
                        () => entityInstance.Cadeia
                );
            }
        }
    }
}
