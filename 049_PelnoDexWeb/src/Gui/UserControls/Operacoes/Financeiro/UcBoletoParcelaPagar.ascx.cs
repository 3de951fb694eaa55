/*
 * Drives a detail grid of BoletoParcelaPagarVO rows that sits under a BoletoContratoPagarVO
 * father. OnInit gives the grid its father type before base initialization runs. LoadGrid
 * describes the grid: its title, its row and father types, the property linking a row to its
 * father, and its visible columns. GetCriteria turns the selected father into the filter that
 * picks the rows. The VO instances created here carry no data; they only give the property
 * expressions passed to the helpers a typed root.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro
{
	/// <summary>
	/// With ParseChildren(true) and PersistChildren(false), ASP.NET reads nested markup inside this
	/// control's tag as property values, not as child controls.
	/// </summary>
	[System.Web.UI.ParseChildren(true)]
	[System.Web.UI.PersistChildren(false)]
	public class UcBoletoParcelaPagar : UcGridUnpersistentBaseControl
	{
		/// <summary>
		/// As usual for ASP.NET code-behind, this protected field is filled from the control with
		/// the same ID in the .ascx markup. It is the only grid this control exposes to its base
		/// class.
		/// </summary>
		protected UcGridUnpersistent entityDependenciesGrid;

		public override UcGridUnpersistentBase EntityGridUnpersistent { get { return this.entityDependenciesGrid; } }

		/// <summary>
		/// Filters instalments whose contract link equals the father contract's payable document.
		/// The cast throws InvalidCastException if the father is not a BoletoContratoPagarVO.
		/// </summary>
		public override DetachedCriteria GetCriteria(IEntity fatherEntity)
		{
			// Used only inside the expression, where it gives the left-hand property path its
			// type.
			BoletoParcelaPagarVO entity = new BoletoParcelaPagarVO();
			return EntityUtils.GetCriteria(

			() => entity.BoletoContratoPagar.DocumentoContratoPagar.Id == ((BoletoContratoPagarVO) fatherEntity).DocumentoContratoPagar.Id
			);

		}

		protected override void OnInit(EventArgs e)
		{
			// Set before base.OnInit so the grid already knows its father type when the base
			// initialization runs.
			this.EntityGridUnpersistent.FatherEntityInstance = new BoletoContratoPagarVO();
			base.OnInit(e);
		}

		protected override void LoadGrid(LoadGridEventArgs args)
		{
			BoletoParcelaPagarVO boleto = new BoletoParcelaPagarVO();
			// Names BoletoContratoPagar as the row property that points back to the father row.
			this.EntityGridUnpersistent.SetFatherDataColumn(() => boleto.BoletoContratoPagar);

			args.Configure.Title = "Parcela de Documento";
			args.Configure.EntityInstance = boleto;
			// Must be the same father type that OnInit sets, so change both together.
			args.Configure.FatherEntityInstance = new BoletoContratoPagarVO();
			args.Configure.HasColumnModel = true;

			// Columns are added in call order: due date with DateRenderer, then ValorCapitalTotal
			// with DoubleRenderer, then four text columns.
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaPagar.DataVencimento, 
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DateRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaPagar.ValorCapitalTotal,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DoubleRenderer()
			                       });
			// NossoNumero and LinhaDigitavel are read from the row itself; the other columns come
			// through DocumentoParcelaPagar.
			ControlUtils.AddColumn(args.Configure, () => boleto.NossoNumero,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => boleto.LinhaDigitavel,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaPagar.Referencia,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaPagar.Observacoes,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
		}
	}
}
