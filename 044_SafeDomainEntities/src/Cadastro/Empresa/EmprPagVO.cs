/*
 * Maps rows of the Empr_Pag table onto a SafeEntity with a sequence-generated key and three string
 * columns of at most 20, 50 and 50 characters.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Empresa
{
	[Table(Name = "Empr_Pag")]
	public class EmprPagVO: SafeEntity
	{
		/// <summary>
		/// The key is nullable, so an instance can exist before any key value is assigned.
		/// </summary>
		[IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Sequence)]
		[Column(Name = "Cod")]
		public double? Id { get; set; }

		[Column(Name = "MesAno", Header = "Mês/Ano", Length=20)]
        public string MesAno { get; set; }

		[Column(Name = "Senha", Header = "Senha", Length=50)]
		public string Senha { get; set; }

		[Column(Name = "ContraSenha", Header = "Contra Senha", Length=50)]
        public string ContraSenha { get; set; }
	}
}
