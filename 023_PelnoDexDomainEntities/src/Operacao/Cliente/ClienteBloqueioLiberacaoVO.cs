/*
 * Maps a per-operation record of a client's block or release: the operation and client it belongs
 * to, a blocked flag, an optional closing date and free-text history. PrimeiroAnexo is not a
 * stored value. Its attribute names PrimeiroAnexoQuery, which builds a subquery over uploaded
 * operation files that is tied to each row of an outer query.
 */
#region Using Directive

using System;
using System.Linq;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Generic;

#endregion

namespace PelnoDex.Domain.Entities.Operacao.Cliente
{
	[Veltatec.Data.Framework.Attributes.Table(Name = "TbOpr_ClienteBloqueioLiberacao", Description = "Tabela de Liberação de Clientes")] 

    public class ClienteBloqueioLiberacaoVO : PelnoDexEntity
	{
        /// <summary>
        /// CompositeKeyPart marks the operation as part of the row's key, and IsNullable = false
        /// requires one. The client link below is also required but carries no key marker.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false), CompositeKeyPart]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = false)]
        public ClienteVW Cliente { get; set; }

        [Column(Name = "Bloqueado", Header = "Bloqueado", Description = "Cliente Bloqueado?")]
        public bool Bloqueado { get; set; }

        [Column(Name = "DataEncerramento", Header = "DataEncerramento", Description = "Data Encerramento do Limite", IsNullable = true)]
        public DateTime? DataEncerramento { get; set; }

        [Column(Name = "Historico", Header = "Histórico", Description = "Histórico de Limite", IsNullable = true)]
        public string Historico { get; set; }

		/// <summary>
		/// SubQueryFuncName refers to the method below by its string name, so renaming
		/// PrimeiroAnexoQuery without updating this attribute breaks the link.
		/// </summary>
		[Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
		public double? PrimeiroAnexo { get; set; }

		public Veltatec.Data.Framework.SqlCommand.QueryCommand PrimeiroAnexoQuery(Veltatec.Data.Framework.SqlCommand.QueryCommand fatherQuery, string accessPathReference)
		{
			try
			{
				var arquivoOperacao = new Domain.Entities.Upload.ArquivoOperacaoVO();
				var clienteBloqueioLiberacaoVO = new ClienteBloqueioLiberacaoVO();

				// Neither new instance is saved or returned; they appear only inside the lambdas
				// handed to the query builder. The subquery selects the file's operation Id, with
				// Max(1) applied.
				var query = Veltatec.Data.Framework.SqlCommand.QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);
				// A file matches this row only when both its operation's company Id and its
				// operation Id equal those of the outer query's ClienteBloqueioLiberacaoVO,
				// reached through accessPathReference.
				return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, clienteBloqueioLiberacaoVO.Operacao.Empresa.Id),
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, clienteBloqueioLiberacaoVO.Operacao.Id)));
			}
			catch (Exception)
			{

				// Rethrows with the original stack trace, so callers see the same exception they
				// would get without the try block.
				throw;
			}
        }
	}
}
