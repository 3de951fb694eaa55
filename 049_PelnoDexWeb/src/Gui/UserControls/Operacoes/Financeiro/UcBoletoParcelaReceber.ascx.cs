/*
 * Drives a detail grid of BoletoParcelaReceberVO rows under a BoletoContratoReceberVO father.
 * OnInit sets the father type before base initialization. LoadGrid declares the link property, the
 * title, the types and four columns. GetCriteria filters rows by the father's document.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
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
	public class UcBoletoParcelaReceber : UcGridUnpersistentBaseControl
	{
		protected UcGridUnpersistent entityDependenciesGrid;

		/// <summary>
		/// Hands the grid that is bound from the .ascx markup to the base class.
		/// </summary>
		public override UcGridUnpersistentBase EntityGridUnpersistent { get { return this.entityDependenciesGrid; } }

		/// <summary>
		/// Keeps rows whose DocumentoParcelaReceber.Id equals the father's
		/// DocumentoContratoReceber.Id. For example, with a father document Id of 42, only rows
		/// whose instalment document Id is 42 pass. The father is cast to BoletoContratoReceberVO
		/// inside the expression, so it is expected to be of that type.
		/// </summary>
		public override DetachedCriteria GetCriteria(IEntity fatherEntity)
		{
			BoletoParcelaReceberVO entity = new BoletoParcelaReceberVO();
			return EntityUtils.GetCriteria(

			() => entity.DocumentoParcelaReceber.Id == ((BoletoContratoReceberVO) fatherEntity).DocumentoContratoReceber.Id
			);

		}

		protected override void OnInit(EventArgs e)
		{
			// Done before base.OnInit so the base initialization sees the father type already in
			// place.
			this.EntityGridUnpersistent.FatherEntityInstance = new BoletoContratoReceberVO();
			base.OnInit(e);
		}

		protected override void LoadGrid(LoadGridEventArgs args)
		{
			BoletoParcelaReceberVO boleto = new BoletoParcelaReceberVO();
			// BoletoContratoReceber is the row property that refers back to the father.
			this.EntityGridUnpersistent.SetFatherDataColumn(() => boleto.BoletoContratoReceber);

			args.Configure.Title = "Parcela de Documento";
			args.Configure.EntityInstance = boleto;
			// Matches the father type set in OnInit.
			args.Configure.FatherEntityInstance = new BoletoContratoReceberVO();
			args.Configure.HasColumnModel = true;

			// Four columns, in call order: the due date (DateRenderer), ValorCapitalTotal
			// (DoubleRenderer), then Referencia and Observacoes as text. All of them are read
			// through DocumentoParcelaReceber.
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaReceber.DataVencimento, 
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DateRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaReceber.ValorCapitalTotal,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new DoubleRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaReceber.Referencia,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
			ControlUtils.AddColumn(args.Configure, () => boleto.DocumentoParcelaReceber.Observacoes,
			                       new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			                       {
			                       		Renderer = new TextRenderer()
			                       });
		}
	}
}
