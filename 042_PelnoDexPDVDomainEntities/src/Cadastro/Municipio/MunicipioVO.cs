/*
 * Maps a municipality onto TbCad_Municipio by attributes. DefaultText shows Nome, or PdvEntity's
 * text when Nome is null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Municipio
{
	[Table(Name = "TbCad_Municipio", Description = "Municípios")]
	public class MunicipioVO : PdvEntity
	{
		[CompositeKeyPart()]
		[Column(Name = "cMunicipio", Header = "Código", Description = "Código do município")]
		public double? Id { get; set; }

		[Column(Name = "Nome", Header = "Nome", Description = "Descrição do município", IsNullable = false, Length = 60)]
		public string Nome { get; set; }

		[Column(Name = "UF", Header = "UF", Description = "UF do município", IsNullable = false, Length = 2)]
		public string UF { get; set; }


		/// <summary>
		/// The country code is an int, not a double like the other codes in this class, and it is
		/// not nullable, so an unset value reads 0.
		/// </summary>
		[Column(Name = "cPais", Header = "País", Description = "País do município")]
		public int Pais { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Nome ?? base.DefaultText;
	}
}
