/*
 * Maps the conference header of an attendance to TbOpr_Conferencia. Its key is built from the
 * operation, marked as a composite key part, and it also references the attendance being checked.
 * It records whether the conference was confirmed or found divergent, plus the confirming user and
 * timestamp, both of which may be null. It also exposes PrimeiroAnexo, a value the framework fills
 * from a correlated subquery over operation attachments that PrimeiroAnexoQuery builds.
 */
using Veltatec.Data.Framework.Attributes;

using Veltatec.Data.Framework.SqlCommand;
using System;
using System.Data;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Conferencia
{
    /// <summary>
    /// Tabela de Conferência de Atendimento
    /// </summary>
    [Table(Name = "TbOpr_Conferencia", Description = "Tabela de Conferência de Atendimento")]
    public class ConferenciaVO: PelnoDexEntity
    {
        #region Propriedades de chave
        
        /// <summary>
        /// Código da Operação
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        [CompositeKeyPart]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Código do Atendimento
        /// </summary>
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código do Atendimento")]
        public AtendimentoVO Atendimento { get; set; }
        #endregion

        [Column(Name = "IsConfirmada", Header = "É Confirmada?")]
        public bool IsConfirmada { get; set; }

        [Column(Name = "IsDivergente", Header = "É Divergente?")]
        public bool IsDivergente { get; set; }
 
        /// <summary>
        /// Código do Usuario
        /// </summary>
        [BelongsTo(Name = "cUsuarioConfirmacao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
        public UsuarioVO UsuarioConfirmacao { get; set; }
        
        /// <summary>
        /// Data Confirmação
        /// </summary>
        [Column(Name = "DataConfirmacao", Header = "Data Confirmação", Description = "Data Confirmação", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataConfirmacao { get; set; }

        #region Propriedades Adicionais
               
        /// <summary>
        /// IsAppComputed and IsSubQuery mark this as a subquery column rather than stored data.
        /// SubQueryFuncName names the builder method; nameof keeps that link valid if the method is
        /// renamed.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// The framework calls this with the outer query and the access path of this entity within
        /// it. The returned subquery is correlated to that outer row.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These instances are not persisted. They only give the lambdas below typed property
            // paths to name columns with.
            ArquivoOperacaoVO arquivoOperacao = new PelnoDex.Domain.Entities.Upload.ArquivoOperacaoVO();
            EntregaVO entregaVO = new EntregaVO();

            // The subquery selects the attachment's operation Id from ArquivoOperacaoVO and
            // applies Max(1) to that selection.
            var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

            // The two EqProperty conditions inside DetachedCriteria.New correlate on company Id
            // and on operation Id. Each links an attachment property to an outer-side path given
            // through fatherQuery and accessPathReference.
            return
                query
                    .Where(
                            DetachedCriteria.New(
                                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, entregaVO.Operacao.Empresa.Id),
                                
                                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, entregaVO.Operacao.Id)
                            )
                        );
        }
        #endregion

        #region Outros

        /// <summary>
        /// The display text is built from the attendance Id and the operation Id, each read with
        /// null-conditional access so a missing reference passes null.
        /// </summary>
        public override string DefaultText => base.GetDefaultTex(this.Atendimento?.Id, this.Operacao?.Id);

        #endregion
    }
}
