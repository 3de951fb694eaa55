/*
 * Three user controls configure a shared grid control to list the installment rows of a parent
 * financial document: cheque receivables, duplicate payables and duplicate receivables. Each
 * control exposes its grid through EntityGridUnpersistent and sets the parent entity type in
 * OnInit before the base initialization runs. GetCriteria builds the filter that links installment
 * rows to the parent: the installment's document Id must equal the parent's contract document Id.
 * LoadGrid gives the grid its title, entity and parent instances, the column that holds the
 * parent, and one rendered column per shown property.
 */
using System;
using System.Web.UI;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class UcChequeParcelaReceber : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Grid that this control configures and exposes; the overrides below reach it only through
        /// EntityGridUnpersistent.
        /// </summary>
        protected UcGridUnpersistent entityDependenciesGrid;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid;
            }
        }

        /// <summary>
        /// The parent passed in is cast to ChequeContratoReceberVO inside the lambda, so this
        /// criterion fits only cheque contract parents; the match is on document Ids, not on the
        /// cheque entities themselves.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            // A fresh, empty instance used only as the root of the property path in the lambda.
            var entity = new ChequeParcelaReceberVO();

            return EntityUtils.GetCriteria(
                () => entity.DocumentoParcelaReceber.Id == ((ChequeContratoReceberVO)fatherEntity).DocumentoContratoReceber.Id
                );
        }

        protected override void OnInit(EventArgs e)
        {
            // Set before base.OnInit so the parent type is already on the grid during base
            // initialization; if entityDependenciesGrid is still null at this point, this line
            // throws NullReferenceException.
            EntityGridUnpersistent.FatherEntityInstance = new ChequeContratoReceberVO();

            base.OnInit(e);
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var cheque = new ChequeParcelaReceberVO();

            // Names ChequeContratoReceber as the property on each row that points back to the
            // parent cheque contract.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => cheque.ChequeContratoReceber);

            args.Configure.Title = "Parcela de Documento";
            args.Configure.EntityInstance = cheque;
            // Same parent type as the one set in OnInit, so the configuration and the grid agree
            // on it.
            args.Configure.FatherEntityInstance = new ChequeContratoReceberVO();
            args.Configure.HasColumnModel = true;

            ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaReceber.DataVencimento, new ColumnMetaData { Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaReceber.ValorCapitalTotal, new ColumnMetaData { Renderer = new DoubleRenderer()});
            ControlUtils.AddColumn(args.Configure, () => cheque.NumeroCheque, new ColumnMetaData { Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaReceber.Referencia, new ColumnMetaData { Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.Configure, () => cheque.DocumentoParcelaReceber.Observacoes, new ColumnMetaData { Renderer = new TextRenderer() });
        }
    }

    #region DuplicataParcelaPagar
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class UcDuplicataParcelaPagar : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Grid that this control configures, exposed through EntityGridUnpersistent.
        /// </summary>
        protected UcGridUnpersistent entityDependenciesGrid;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid;
            }
        }

        /// <summary>
        /// Casts the parent to DuplicataContratoPagarVO and matches installments whose payable
        /// document Id equals the parent's contract document Id.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new DuplicataParcelaPagarVO();

            return EntityUtils.GetCriteria(
                () => entity.DocumentoParcelaPagar.Id == ((DuplicataContratoPagarVO)fatherEntity).DocumentoContratoPagar.Id
                );
        }

        protected override void OnInit(EventArgs e)
        {
            // Payable duplicate contract set as the parent type before the base initialization.
            EntityGridUnpersistent.FatherEntityInstance = new DuplicataContratoPagarVO();

            base.OnInit(e);
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var duplicata = new DuplicataParcelaPagarVO();

            // DuplicataContratoPagar is the row property that refers back to the parent.
            EntityGridUnpersistent.SetFatherDataColumn(() => duplicata.DuplicataContratoPagar);

            args.Configure.Title = "Parcela de Documento";
            args.Configure.EntityInstance = duplicata;
            args.Configure.FatherEntityInstance = new DuplicataContratoPagarVO();
            args.Configure.HasColumnModel = true;

            // Unlike the two receivable grids, this one also shows the issue date and the document
            // number of the payable installment.
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaPagar.DataEmissao, new ColumnMetaData { Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaPagar.DataVencimento, new ColumnMetaData { Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaPagar.NumeroDocumento, new ColumnMetaData { Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaPagar.ValorCapitalTotal, new ColumnMetaData { Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaPagar.Referencia, new ColumnMetaData { Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaPagar.Observacoes, new ColumnMetaData { Renderer = new TextRenderer() });
        }
    }
    #endregion

    #region DuplicataParcelaReceber

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class UcDuplicataParcelaReceber : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Grid that this control configures, exposed through EntityGridUnpersistent.
        /// </summary>
        protected UcGridUnpersistent entityDependenciesGrid;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid;
            }
        }

        /// <summary>
        /// Same link as the cheque control: receivable document Id against the parent's contract
        /// document Id, but the parent is cast to DuplicataContratoReceberVO.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new DuplicataParcelaReceberVO();

            return EntityUtils.GetCriteria(
                () => entity.DocumentoParcelaReceber.Id == ((DuplicataContratoReceberVO)fatherEntity).DocumentoContratoReceber.Id
                );
        }

        protected override void OnInit(EventArgs e)
        {
            // Receivable duplicate contract set as the parent type before the base initialization.
            EntityGridUnpersistent.FatherEntityInstance = new DuplicataContratoReceberVO();

            base.OnInit(e);
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var duplicata = new DuplicataParcelaReceberVO();

            // DuplicataContratoReceber is the row property that refers back to the parent.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => duplicata.DuplicataContratoReceber);

            args.Configure.Title = "Parcela de Documento";
            args.Configure.EntityInstance = duplicata;
            args.Configure.FatherEntityInstance = new DuplicataContratoReceberVO();
            args.Configure.HasColumnModel = true;

            // Four columns only, with no document number, cheque number or issue date; every value
            // is read through DocumentoParcelaReceber.
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaReceber.DataVencimento, new ColumnMetaData { Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaReceber.ValorCapitalTotal, new ColumnMetaData { Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaReceber.Referencia, new ColumnMetaData { Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.Configure, () => duplicata.DocumentoParcelaReceber.Observacoes, new ColumnMetaData { Renderer = new TextRenderer() });
        }
    }
    #endregion

}
