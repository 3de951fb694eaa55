/*
 * Drives a detail grid of CartaoParcelaPagarVO rows beneath a CartaoContratoPagarVO father. OnInit
 * fixes the father type before base initialization. LoadGrid names the link property, the title,
 * the types and four columns. GetCriteria narrows the rows to the father's payable document.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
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
	public class UcCartaoParcelaPagar : UcGridUnpersistentBaseControl
	{
		protected UcGridUnpersistent entityDependenciesGrid;

		/// <summary>
		/// Returns the markup-bound grid field, so the base class works on that grid.
		/// </summary>
		public override UcGridUnpersistentBase EntityGridUnpersistent { get { return this.entityDependenciesGrid; } }

		/// <summary>
		/// Rows pass when DocumentoParcelaPagar.Id equals the father's DocumentoContratoPagar.Id.
		/// For example, a father document Id of 7 keeps only rows whose instalment document Id is
		/// 7. The expression casts the father to CartaoContratoPagarVO, so a father of another type
		/// is not expected here.
		/// </summary>
		public override DetachedCriteria GetCriteria(IEntity fatherEntity)
		{
			CartaoParcelaPagarVO entity = new CartaoParcelaPagarVO();
			return EntityUtils.GetCriteria(

			() => entity.DocumentoParcelaPagar.Id == ((CartaoContratoPagarVO) fatherEntity).DocumentoContratoPagar.Id
			);

		}

		protected override void OnInit(EventArgs e)
		{
			// Assigned ahead of base.OnInit so the father type is known when base initialization
			// runs.
			this.EntityGridUnpersistent.FatherEntityInstance = new CartaoContratoPagarVO();
			base.OnInit(e);
		}

		protected override void LoadGrid(LoadGridEventArgs args)
		{
			CartaoParcelaPagarVO cartao = new CartaoParcelaPagarVO();
			// CartaoContratoPagar is the row property that links each instalment to its father.
			this.EntityGridUnpersistent.SetFatherDataColumn(() => cartao.CartaoContratoPagar);

			args.Configure.Title = "Parcela de Documento";
			args.Configure.EntityInstance = cartao;
			// Keep this in step with the father type assigned in OnInit.
			args.Configure.FatherEntityInstance = new CartaoContratoPagarVO();
			args.Configure.HasColumnModel = true;

			// Columns appear in call order: the due date with DateRenderer, ValorCapitalTotal with
			// DoubleRenderer, then two text columns, all read through DocumentoParcelaPagar.
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaPagar.DataVencimento, 
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DateRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaPagar.ValorCapitalTotal,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DoubleRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaPagar.Referencia,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cartao.DocumentoParcelaPagar.Observacoes,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
		}
	}
}
