/*
 * Drives a detail grid of CartaoParcelaReceberVO rows under a CartaoContratoReceberVO father.
 * OnInit sets the father type before base initialization. LoadGrid declares the link property, the
 * title, the types and four columns. GetCriteria limits the rows to the father's receivable
 * document.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro
{
	[System.Web.UI.ParseChildren(true)]
	[System.Web.UI.PersistChildren(false)]
	public class UcCartaoParcelaReceber : UcGridUnpersistentBaseControl
	{
		protected UcGridUnpersistent entityDependenciesGrid;

		/// <summary>
		/// Exposes the grid that is bound from the .ascx markup to the base class.
		/// </summary>
		public override UcGridUnpersistentBase EntityGridUnpersistent { get { return this.entityDependenciesGrid; } }

		/// <summary>
		/// Selects rows whose DocumentoParcelaReceber.Id equals the father's
		/// DocumentoContratoReceber.Id. For example, with a father document Id of 15, only rows
		/// with an instalment document Id of 15 match. The father is cast to
		/// CartaoContratoReceberVO inside the expression, so that is the expected father type.
		/// </summary>
		public override DetachedCriteria GetCriteria(IEntity fatherEntity)
		{
			CartaoParcelaReceberVO entity = new CartaoParcelaReceberVO();
			return EntityUtils.GetCriteria(

			() => entity.DocumentoParcelaReceber.Id == ((CartaoContratoReceberVO) fatherEntity).DocumentoContratoReceber.Id
			);

		}

		protected override void OnInit(EventArgs e)
		{
			// Placed before base.OnInit so the base initialization finds the father type already
			// set.
			this.EntityGridUnpersistent.FatherEntityInstance = new CartaoContratoReceberVO();
			base.OnInit(e);
		}

		protected override void LoadGrid(LoadGridEventArgs args)
		{
			CartaoParcelaReceberVO cartao = new CartaoParcelaReceberVO();
			// CartaoContratoReceber is the row property that points to the father.
			this.EntityGridUnpersistent.SetFatherDataColumn(() => cartao.CartaoContratoReceber);

			args.Configure.Title = "Parcela de Documento";
			args.Configure.EntityInstance = cartao;
			// Same father type as the one OnInit sets; both must agree.
			args.Configure.FatherEntityInstance = new CartaoContratoReceberVO();
			args.Configure.HasColumnModel = true;

			// Four columns in call order: the due date (DateRenderer), ValorCapitalTotal
			// (DoubleRenderer), then Referencia and Observacoes as text. Each is read through
			// DocumentoParcelaReceber.
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaReceber.DataVencimento, 
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DateRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaReceber.ValorCapitalTotal,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DoubleRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaReceber.Referencia,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaReceber.Observacoes,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
		}
	}
}
