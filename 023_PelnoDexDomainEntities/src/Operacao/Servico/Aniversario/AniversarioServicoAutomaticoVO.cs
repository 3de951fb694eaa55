using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Servico.Aniversario
{
	/// <summary>
	/// Settings for the automatic birthday messages, one set per company through the Empresa link.
	/// </summary>
	[Table(Name = "TbThr_AniversarioServicoAutomatico", Description = "Tabela de Configuração de Envio Automático de Email de Aniversário")]
	public class AniversarioServicoAutomaticoVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cAniversarioServicoAutomaticoVO", Description = "Código do Aniversário Serviço Automático", Header = "Código")]
		public virtual double? Id { get; protected set; }

		/// <summary>
		/// IsAtivo, IsAtivoEmail and IsAtivoRalbeto are separate flags, all false by default, so a new
		/// row sends nothing until they are switched on.
		/// </summary>
		[Column(Name = "IsAtivo",
			Header = "Ativo?",
			Default = false)]
		public virtual bool IsAtivo { get; set; }

		[Column(Name = "IsAtivoEmail", Header = "Ativo?", Default = false)]
		public virtual bool IsAtivoEmail { get; set; }

		[Column(Name = "IsAtivoRalbeto", Header = "Ativo?", Default = false)]
		public virtual bool IsAtivoRalbeto { get; set; }

		/// <summary>
		/// Time of day held as a TimeSpan, for example 08:30:00. It is required.
		/// </summary>
		[Column(Name = "HoraVerificacao", Description = "Hora da Verificação", Header = "Hora da Verificacao", IsNullable = false)]
		public virtual TimeSpan HoraVerificacao { get; set; }

		[Column(Name = "Corpo", Description = "Corpo da Mensagem", Header = "Corpo", IsNullable = true, IsMax = true)]
		public virtual string Corpo { get; set; }

		/// <summary>
		/// The RALBETO text is capped at 160 characters, while the e-mail body in Corpo has no length
		/// limit.
		/// </summary>
		[Column(Name = "MensagemRalbeto", Description = "Corpo da Mensagem", Header = "Corpo", IsNullable = true, Length = 160)]
		public virtual string MensagemRalbeto { get; set; }

		[Column(Name = "Assunto", Description = "Corpo do Assunto", Header = "Assunto", IsNullable = true, Length = 1000)]
		public virtual string Assunto { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
		public virtual EmpresaVO Empresa { get; set; }
	}
}
