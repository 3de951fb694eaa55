/*
 * Maps a biometric record onto TbCad_Biometria and ties it to a person by the plain code PessoaId
 * and an optional person-type enum. DefaultText shows the description or, when that is null,
 * PdvEntity's text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa
{
	[Table(Name = "TbCad_Biometria", Description = "Biometrias")]
	public class BiometriaVO : PdvEntity
	{
		[CompositeKeyPart()]
		[Column(Name = "cBiometria", Header = "Código", Description = "Código da biometria")]
		public double Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da biometria", IsNullable = false, Length = 120)]
		public string Descricao { get; set; }

		[Column(Name = "Finger", Header = "Finger", Description = "Finger", IsNullable = false)]
		public string Finger { get; set; }

		/// <summary>
		/// Nullable, so an unset type is null, which stays apart from every BiometriaPessoaTipoEnum
		/// value.
		/// </summary>
		[Column(Name = "PessoaTipo", Header = "Tipo de pessoa", IsNullable = true)]
		public BiometriaPessoaTipoEnum? PessoaTipo { get; set; }

		/// <summary>
		/// Plain double, so an unset person code reads 0, not null.
		/// </summary>
		[Column(Name = "cPessoa", Header = "Pessoa", Description = "Código da pessoa")]
		public double PessoaId { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Descricao ?? base.DefaultText;
	}
}
