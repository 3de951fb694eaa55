/*
 * Reads the view VwCad_Aniversariante, one row per person with the birth date split into Dia, Mes
 * and Ano plus name, sex, e-mail and phone. Its Id maps to cPessoa, so the key is the person code.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Servico.Aniversario
{
	[Table(Name = "VwCad_Aniversariante",
		Description = "View de Aniversariante", Resource = "View.VwCad_Aniversariante.sql", IsView = true)]
	public class AniversarianteVW : PelnoDexEntity
	{
		/// <summary>
		/// Protected setter; the value comes from the view's cPessoa column.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cPessoa", Description = "Código Pessoa", Header = "Código")]
		public virtual double? Id { get; protected set; }

		/// <summary>
		/// Stored as a single character.
		/// </summary>
		[Column(Name = "Sexo", Description = "Sexo (Masculino ou Feminino) da Cliente Física", IsNullable = true, Length = 1, Header = "Sexo")]
		public virtual string Sexo { get; set; }

		/// <summary>
		/// Day, month and year are separate ints, which lets a caller match day and month without
		/// the year.
		/// </summary>
		[Column(Name = "Dia", IsNullable = true, Header = "Dias")]
		public virtual int Dia { get; set; }

		[Column(Name = "Mes", IsNullable = true, Header = "Mês")]
		public virtual int Mes { get; set; }

		[Column(Name = "Ano", IsNullable = true, Header = "Ano")]
		public virtual int Ano { get; set; }

		[Column(Name = "Nome", Description = "Nome do Cliente", IsNullable = true, Header = "Nome")]
		public virtual string Nome { get; set; }

		/// <summary>
		/// Non-nullable and limited to 50 characters.
		/// </summary>
		[Column(Name = "Email", Description = "E-mail", IsNullable = false, Length = 50, Header = "Email")]
		public virtual string Email { get; set; }

		[Column(Name = "Fone", Description = "E-mail", IsNullable = false, Length = 50, Header = "Email")]
		public virtual string Fone { get; set; }
	}
}
