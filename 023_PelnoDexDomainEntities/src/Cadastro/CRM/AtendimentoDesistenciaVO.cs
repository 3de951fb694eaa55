/*
 * Maps one recorded withdrawal (desistência) to the TbCad_AtendimentoDesistencia table, with
 * attributes on each property giving its column, header and nullability. A company, a reason and a
 * user are declared non-nullable. The links to an atendimento, its item, a service item and a
 * seller are all optional, so a record can tie to any subset of them. The moment is stored twice:
 * DataHora keeps the time part, and Data is a second indexed date column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.CRM
{
	[Table(Name = "TbCad_AtendimentoDesistencia", Description = "Atendimento Desistência")]
	public class AtendimentoDesistenciaVO : PelnoDexEntity
	{
		/// <summary>
		/// The key is a nullable double, so an unsaved instance has no Id. Unlike entities that
		/// protect the key, this setter is public.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cAtendimentoDesistencia", Header = "Código", Description = "Código do Atendimento Desistência")]
		public double? Id { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
		public PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

		[BelongsTo(Name = "cAtendimentoDesistenciaMotivo", ForeignKey = "cAtendimentoDesistenciaMotivo", Description = "Código da Desistência Motivo", IsNullable = false)]
		public AtendimentoDesistenciaMotivoVO AtendimentoDesistenciaMotivo { get; set; }

		[BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Atendimento", IsNullable = true)]
		public PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO Atendimento { get; set; }

		[BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Description = "Atendimento Item", IsNullable = true)]
		public PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoItemVO AtendimentoItem { get; set; }

		[BelongsTo(Name = "cServicoItem", ForeignKey = "cServicoItem", Description = "Serviço Item", IsNullable = true)]
		public PelnoDex.Domain.Entities.Operacao.OrdemServico.ServicoItemVO ServicoItem { get; set; }

		[BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Vendedor", IsNullable = true)]
		public PelnoDex.Domain.Entities.Cadastro.Atendimento.VendedorVO Vendedor { get; set; }

		/// <summary>
		/// Uses DbType.AnsiString, a non-Unicode string type, and declares no length, unlike MenuId
		/// below, which is capped at 20 characters.
		/// </summary>
		[Column(Name = "Observacao", Header = "Observação", Description = "Observação do Atendimento Desistência", IsNullable = true, DbType = System.Data.DbType.AnsiString)]
		public string Observacao { get; set; }

		/// <summary>
		/// DataHora sets IsOnlyDatePart = false to keep the time of day, and Data carries no such
		/// flag. Both are indexed.
		/// </summary>
		[Index]
		[Column(Name = "DataHora", Header = "DataHora", Description = "Data / Hora da Desistencia", IsNullable = true, IsOnlyDatePart = false)]
		public DateTime DataHora { get; set; }

		[Index]
		[Column(Name = "Data", Header = "Data", Description = "Data da Desistencia", IsNullable = true)]
		public DateTime Data { get; set; }

		/// <summary>
		/// The creating user is required, like Empresa and AtendimentoDesistenciaMotivo.
		/// </summary>
		[BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
		public PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO Usuario { get; set; }

		[Column(Name = "MenuId", Header = "MenuId", IsNullable = true, Length = 20)]
		public string MenuId { get; set; }
	}
}
