/*
 * Maps a duplicata installment in TbFin_DuplicataParcelaReceber. It holds only the keyed
 * installment link and the link to its duplicata contract.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata
{
	using System;
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;

	
	[Table(Name="TbFin_DuplicataParcelaReceber", Description="Tabela de Documentos Financeiros")]
	public partial class DuplicataParcelaReceberVO : DocumentoParcelaReceberImpl
	{	
		#region Relacionamentos
		/// <summary>
		/// Overriding the unmapped base property makes the installment link a key part.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cDocumentoParcelaReceber", ForeignKey="cDocumentoParcelaReceber", Description="Código da Parcela do Documento", Lazy=true)]
		public override DocumentoParcelaReceberVO DocumentoParcelaReceber { get; set; }
		
		/// <summary>
		/// Uses the same cDocumentoContratoReceber column that keys the contract, which ties the
		/// installment to that duplicata.
		/// </summary>
		[BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código da Duplicata", Lazy=true)]
		public DuplicataContratoReceberVO DuplicataContratoReceber { get; set; }

		#endregion
		
	}
	
}
