/*
 * Maps a client's custom interest rate within an operation: the operation and client, a
 * percentage, an optional closing date, a blocked flag and history text. PrimeiroAnexo works as on
 * ClienteBloqueioLiberacaoVO. It is computed by PrimeiroAnexoQuery as a subquery over uploaded
 * operation files, matched to the outer query's row by company and operation.
 */
#region Using Directive

using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;

#endregion

namespace PelnoDex.Domain.Entities.Operacao.Cliente
{
    [Veltatec.Data.Framework.Attributes.Table(Name = "TbOpr_ClienteJurosPersonalizado", Description = "Tabela de Juros Personalizado de Clientes")]

    public class ClienteJurosPersonalizadoVO : PelnoDexEntity
    {
        /// <summary>
        /// The operation is required and is a key part. The client below is required but has no key
        /// marker.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Juros Personalizado", IsNullable = false), CompositeKeyPart]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = false)]
        public ClienteVW Cliente { get; set; }

        /// <summary>
        /// Precision 15 with scale 5 allows ten digits before the decimal point and five after, for
        /// example 12.34567. New rows default to 0.
        /// </summary>
        [Column(Name = "Percentual", Header = "Percentual", Description = "Percentual do Juros Personalizado", Precision = 15, Scale = 5, Default = 0)]
        public decimal Percentual { get; set; }

        /// <summary>
        /// Index is set here and on Bloqueado, unlike the matching columns of
        /// ClienteBloqueioLiberacaoVO.
        /// </summary>
        [Index, Column(Name = "DataEncerramento", Header = "DataEncerramento", Description = "Data Encerramento do Limite", IsNullable = true)]
        public DateTime? DataEncerramento { get; set; }

        [Index, Column(Name = "Bloqueado", Header = "Bloqueado", Description = "Bloqueado", Default = false)]
        public bool Bloqueado { get; set; }

        [Column(Name = "Historico", Header = "Histórico", Description = "Histórico de Limite", IsNullable = true)]
        public string Historico { get; set; }

        /// <summary>
        /// SubQueryFuncName must keep matching the method name below, since the attribute refers to
        /// it only as a string.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        public Veltatec.Data.Framework.SqlCommand.QueryCommand PrimeiroAnexoQuery(Veltatec.Data.Framework.SqlCommand.QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                var arquivoOperacao = new Domain.Entities.Upload.ArquivoOperacaoVO();
                var clienteJurosPersonalizadoVO = new ClienteJurosPersonalizadoVO();

                // The two new instances are used only inside the lambdas. The subquery selects the
                // file operation's Id, with Max(1) applied.
                var query = Veltatec.Data.Framework.SqlCommand.QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);
                // Both conditions must hold: the file's operation company Id and operation Id
                // equal those of the outer ClienteJurosPersonalizadoVO row found through
                // accessPathReference.
                return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, clienteJurosPersonalizadoVO.Operacao.Empresa.Id),
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, clienteJurosPersonalizadoVO.Operacao.Id)));
            }
            catch (Exception)
            {

                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
    }
}
