/*
 * Drives a detail grid of ChequeParcelaPagarVO rows under a ChequeContratoPagarVO father. OnInit
 * sets the father type before base initialization. LoadGrid declares the link property, the title,
 * the types and five columns. GetCriteria filters the rows to the father's payable document.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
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
	public class UcChequeParcelaPagar : UcGridUnpersistentBaseControl
	{
		protected UcGridUnpersistent entityDependenciesGrid;

		/// <summary>
		/// Gives the base class the grid that is bound from the .ascx markup.
		/// </summary>
		public override UcGridUnpersistentBase EntityGridUnpersistent { get { return this.entityDependenciesGrid; } }

		/// <summary>
		/// Keeps rows whose DocumentoParcelaPagar.Id equals the father's DocumentoContratoPagar.Id.
		/// For example, a father document Id of 3 leaves only rows whose instalment document Id is
		/// 3. The father is cast to ChequeContratoPagarVO inside the expression, so it is expected
		/// to be of that type.
		/// </summary>
		public override DetachedCriteria GetCriteria(IEntity fatherEntity)
		{
			ChequeParcelaPagarVO entity = new ChequeParcelaPagarVO();
			return EntityUtils.GetCriteria(

			() => entity.DocumentoParcelaPagar.Id == ((ChequeContratoPagarVO) fatherEntity).DocumentoContratoPagar.Id
			);

		}

		protected override void OnInit(EventArgs e)
		{
			// Must happen before base.OnInit so the base initialization already has the father
			// type.
			this.EntityGridUnpersistent.FatherEntityInstance = new ChequeContratoPagarVO();
			base.OnInit(e);
		}

		protected override void LoadGrid(LoadGridEventArgs args)
		{
			ChequeParcelaPagarVO cheque = new ChequeParcelaPagarVO();
			// ChequeContratoPagar is the row property that refers back to the father.
			this.EntityGridUnpersistent.SetFatherDataColumn(() => cheque.ChequeContratoPagar);

			args.Configure.Title = "Parcela de Documento";
			args.Configure.EntityInstance = cheque;
			// Must match the father type set in OnInit.
			args.Configure.FatherEntityInstance = new ChequeContratoPagarVO();
			args.Configure.HasColumnModel = true;

			// Columns are added in call order: the due date with DateRenderer, then
			// ValorCapitalTotal with DoubleRenderer, then three text columns.
			ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaPagar.DataVencimento, 
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DateRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaPagar.ValorCapitalTotal,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DoubleRenderer()
			                       });
			// NumeroCheque is read from the row itself, while Referencia and Observacoes come
			// through DocumentoParcelaPagar.
			ControlUtils.AddColumn(args.Configure, () => cheque.NumeroCheque,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaPagar.Referencia,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaPagar.Observacoes,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
		}
	}
}
