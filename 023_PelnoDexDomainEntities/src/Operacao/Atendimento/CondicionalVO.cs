/*
 * Maps TbOpr_Condicional, a condicional tied to an empresa, an operação and an atendimento. It
 * holds the estado, the date and time, the expected return, a delivery address and an app-computed
 * PrimeiroAnexo. PrimeiroAnexo is not read from a table column: it is flagged as a subquery, and
 * SubQueryFuncName names PrimeiroAnexoQuery as the method that builds it, nested in the outer
 * query. That method matches ArquivoOperacaoVO rows to the condicional's operação by both empresa
 * id and operação id.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
	[Table(Name = "TbOpr_Condicional", Description = "Tabela De Condicional")]
	public class CondicionalVO : PelnoDexEntity
	{
		[IncrementalKey, Column(Name = "cCondicional", Header = "Código", Description = "Código do Condicional")]
		public double? Id { get; protected set; }

		/// <summary>
		/// Empresa is a composite key part alongside the IncrementalKey Id.
		/// </summary>
		[CompositeKeyPart, BelongsTo(Name        = "cEmpresa",
				ForeignKey  = "cEmpresa",
				Description = "Código da Empresa")]
		public EmpresaVO Empresa { get; set; }

		[BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
		public OperacaoVO Operacao { get; set; }

		[BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código do Vendedor")]
		public AtendimentoVO Atendimento { get; set; }
		
		/// <summary>
		/// The last destination atendimento is kept only as a nullable double code, not as a
		/// BelongsTo reference.
		/// </summary>
		[Index, Column(Name        = "cAtendimentoDestinoUltimo",
				Header      = "Atendimento Destino",
				Description = "Código do Atendimento Destino", IsNullable = true)]
		public double? AtendimentoDestinoUltimo { get; set; }

		[Index, Column(Name        = "Estado",
				Header      = "Estado",
				Description = "Tipo da Parcela do Documento")]
		public CondicionalEstadoEnum Estado { get; set; }

		/// <summary>
		/// The date and time of the condicional are kept in separate columns, while
		/// RetornoCondicional keeps date and time in one column.
		/// </summary>
		[Index, Column(Name         = "DataCondicional",
				Header       = "Data Condicional",
				Description  = "Data da Condicional",
				IsNullable = true)]
		public DateTime DataCondicional { get; set; }
		
		[Index, Column(Name         = "HoraCondicional",
				Header       = "Hora Condicional",
				Description  = "Hora da Condicional",
				IsNullable = true)]
		public TimeSpan HoraCondicional { get; set; }
		
		[Index, Column(Name        = "RetornoCondicional",
				Header      = "Retorno Condicional",
				Description = "Retorno do Condicional", IsOnlyDatePart = false)]
		public DateTime RetornoCondicional { get; set; }
		
		[Column(Name = "CEP", Header = "CEP", Description = "CEP do Endereço", IsNullable = true, Length = 9)]
		public string Cep { get; set; }

		[Column(Name = "Endereco", Header = "Endereço", Description = "Endereço", IsNullable = true, Length = 200)]
		public string Endereco { get; set; }
		
		[Column(Name = "Numero", Header = "Número", Description = "Número do Endereço", IsNullable = true, Length = 10)]
		public string Numero { get; set; }
		
		[Column(Name = "Complemento", Header = "Complemento", Description = "Complemento do Endereço", IsNullable = true, Length = 60)]
		public string Complemento { get; set; }
		
		/// <summary>
		/// Bairro and Municipio are optional and marked Lazy, so they are not loaded together with
		/// the rest of the row.
		/// </summary>
		[BelongsTo(Name        = "cBairro",
				Header      = "Bairro",
				ForeignKey  = "cBairro",
				Description = "Código do Bairro do Endereço",
				IsNullable  = true,
				Lazy        = true)]
		public BairroVO Bairro { get; set; }
		
		[BelongsTo(Name = "cMunicipio",
				Header      = "Município",
				ForeignKey  = "cMunicipio",
				Description = "Código do Município do Endereço",
				IsNullable  = true,
				Lazy        = true)]
		public MunicipioVO Municipio { get; set; }
		
		[Column(Name = "Fone", Header = "Fone", Description = "Fone do Endereço", IsNullable = true, Length = 60)]
		public string Fone { get; set; }
		
		/// <summary>
		/// Filled from the subquery that PrimeiroAnexoQuery builds, not from a column of this
		/// table; when no ArquivoOperacaoVO row matches, the scalar subquery yields SQL NULL, so
		/// the property stays null.
		/// </summary>
		[Column(Name = "PrimeiroAnexo",
				Header        = "Primeiro Anexo",
				IsAppComputed = true,
				IsSubQuery    = true,
				SubQueryFuncName     = "PrimeiroAnexoQuery")]
		public double? PrimeiroAnexo { get; set; }

		/// <summary>
		/// Builds the correlated subquery for PrimeiroAnexo. fatherQuery is the outer query, and
		/// accessPathReference gives this entity's path inside it; EqProperty uses both to tie the
		/// subquery's columns to the outer row.
		/// </summary>
		public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
		{
			try
			{
				// Both are fresh instances used as expression roots: their property paths inside
				// the lambdas name the columns on each side of the correlation.
				ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
				CondicionalVO     condicionalVO   = new CondicionalVO();

				QueryCommand query =
					QueryCommand.OfSub(arquivoOperacao)
					            .Select(() => arquivoOperacao.Operacao.Id)
					            .Max(1);

				// Correlates each ArquivoOperacaoVO's Operacao with the outer condicional's
				// Operacao on empresa id and on operação id, with both conditions passed to one
				// DetachedCriteria.
				QueryCommand returnValue = query.Where(DetachedCriteria.New(
					() => query.EqProperty(arquivoOperacao.Operacao,
					                       arquivoOperacao.Operacao.Empresa.Id,
					                       fatherQuery,
					                       accessPathReference,
					                       condicionalVO.Operacao.Empresa.Id),
					() => query.EqProperty(arquivoOperacao.Operacao,
					                       arquivoOperacao.Operacao.Id,
					                       fatherQuery,
					                       accessPathReference,
					                       condicionalVO.Operacao.Id)));

				return returnValue;
			}
			catch (Exception)
			{
				// The bare throw rethrows the exception with its original stack trace, so callers
				// get the same error the query builder raised.
				throw;
			}
		}
	}
}
