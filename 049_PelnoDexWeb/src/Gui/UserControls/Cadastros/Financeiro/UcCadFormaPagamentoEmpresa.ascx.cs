/*
 * Manages the per-company settings of a payment method, where each row links a company to
 * discount, surcharge and per-installment surcharge percentages. Rows are edited in an unpersisted
 * grid owned by a parent FinanceiroFormaPagamentoVO. GetCriteria filters stored rows by the
 * parent's Id, LoadGrid defines the columns and the parent link, and Page_Load binds the form
 * fields to the row entity. Before a row is accepted, ValidateFormFields rejects rows that mix
 * surcharge and discount. It also blocks adding a company already present, either among the grid's
 * serialized rows or, when there are none, in the database.
 */
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Validation;
using System;
using System.Web.UI;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Financeiro
{
    public class UcCadFormaPagamentoEmpresa : UcGridUnpersistentBaseControl
    {
        protected Generic.UcCadGridUnpersistentPaginated entityDependenciesGrid;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;
        protected Ext.Net.TableLayout T2;
        protected PTextBox txtAcrescimo;
        protected PTextBox txtAcrescimoPorParcela;
        protected PTextBox txtDesconto;

        /// <summary>
        /// Exposes the inner grid held by entityDependenciesGrid, so the base class works against
        /// that grid.
        /// </summary>
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        /// <summary>
        /// Selects the rows whose payment method Id equals the parent's Id; fatherEntity must be a
        /// FinanceiroFormaPagamentoVO, or the cast throws.
        /// </summary>
        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            FinanceiroFormaPagamentoEmpresaVO entity = new FinanceiroFormaPagamentoEmpresaVO();

            return Veltatec.Data.Utils.EntityUtils.GetCriteria
            (() => entity.FinanceiroFormaPagamento.Id == ((FinanceiroFormaPagamentoVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs args)
        {
            base.Page_Load(sender, args);

            // Gives the grid an empty parent instance of the payment method type.
            this.EntityGridUnpersistent.FatherEntityInstance = new FinanceiroFormaPagamentoVO();

            FinanceiroFormaPagamentoEmpresaVO entity = new FinanceiroFormaPagamentoEmpresaVO();

            // Runs the mixing and duplicate checks below each time the form is validated.
            entityDependenciesGrid.OnValidateFormFields += new Delegates.ValidateFormFieldsEventHandler(ValidateFormFields);

            txtDesconto.SetDataColumn(() => entity.DescontoPercentual);
            txtAcrescimo.SetDataColumn(() => entity.AcrescimoPercentual);
            txtAcrescimoPorParcela.SetDataColumn(() => entity.AcrescimoPorParcelaPercentual);

            // The company field is a lookup bound to the Empresa reference; its description
            // appears in txtEmpresaDescricao.
            txtEmpresa.SetDataColumn(() => entity.Empresa);

            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            entityDependenciesGrid.WinCadastro.Width = 520;
            entityDependenciesGrid.WinCadastro.Height = 150;
            // All rows of one payment method are shown at once, without paging.
            this.EntityGridUnpersistent.HidePagination();

            // Moves focus from the discount field straight to the confirm button.
            txtDesconto.SetNextFocusComponent(entityDependenciesGrid.BtnConfirmar);
        }

        /// <summary>
        /// Throws when a surcharge and a discount are both set, and cancels with a notification
        /// when the chosen company already has a row. Example: surcharge 0, per-installment
        /// surcharge 2.5 and discount 1 make both flags true, so the exception is thrown.
        /// </summary>
        private void ValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            EmpresaVO empresa = txtEmpresa.GetEntity<EmpresaVO>();
            decimal vlrAcrescimo = this.txtAcrescimo.GetDecimalValue();
            decimal vlrAcrescimoParcela = this.txtAcrescimoPorParcela.GetDecimalValue();
            decimal vlrDesconto = this.txtDesconto.GetDecimalValue();

            bool usaAcrescimo = vlrAcrescimo > 0 || vlrAcrescimoParcela > 0;
            bool usaDesconto = vlrDesconto > 0;

            if (usaAcrescimo && usaDesconto)
                throw new Exception("Não é possível cadastrar uma forma de pagamento com Acréscimo e Desconto ao mesmo tempo.");

            // When the grid holds serialized rows, the check runs against them, including rows not
            // yet saved. Rows marked deleted don't count, so a company that was removed and then
            // added again is accepted.
            if (this.EntitySerializedCollection.Count > 0)
            {
                for (int i = 0; i < this.EntitySerializedCollection.Count; i++)
                {
                    var enderecoSerialized = this.EntitySerializedCollection[i];
                    FinanceiroFormaPagamentoEmpresaVO endereco = new FinanceiroFormaPagamentoEmpresaVO();

                    // Only inclusions are checked, so editing an existing row for the same company
                    // is not blocked.
                    if (enderecoSerialized.GetField<double>(() => endereco.Empresa.Id) == empresa.Id && !enderecoSerialized.IsDeleted && args.OperacaoTipo == OperacaoTipoEnum.Incluir)
                    {
                        args.IsCanceled = true;
                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Empresa já selecionada." });
                    }
                }
            }
            else
            {
                // With no rows in the grid, the parent's key is rebuilt from the serialized key
                // values, and the database is queried for a row with the same company and payment
                // method.
                FinanceiroFormaPagamentoVO financeiroFormaPagamento = new FinanceiroFormaPagamentoVO();
                financeiroFormaPagamento.SetPrimaryKey(this.EntityGridUnpersistent.FatherEntityKeyValuesSerialized);

                FinanceiroFormaPagamentoEmpresaVO financeiroFormaPagamentoEmpresaVO = new FinanceiroFormaPagamentoEmpresaVO();
                FinanceiroFormaPagamentoEmpresaVO result = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<FinanceiroFormaPagamentoEmpresaVO>(financeiroFormaPagamentoEmpresaVO, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => financeiroFormaPagamentoEmpresaVO.Empresa.Id),
                                    Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => financeiroFormaPagamentoEmpresaVO.Empresa.Id == empresa.Id,
                                                                                               () => financeiroFormaPagamentoEmpresaVO.FinanceiroFormaPagamento.Id == financeiroFormaPagamento.Id));

                if (result != null && args.OperacaoTipo == OperacaoTipoEnum.Incluir)
                {
                    args.IsCanceled = true;
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Empresa já selecionada." });
                }
            }
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            FinanceiroFormaPagamentoEmpresaVO entity = new FinanceiroFormaPagamentoEmpresaVO();

            args.Configure.Title = "Empresa";
            args.Configure.EntityInstance = entity;
            args.Configure.HasColumnModel = true;
            args.Configure.IsLockingGridView = true;

            // Links each row to its parent payment method through the FinanceiroFormaPagamento
            // reference.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.FinanceiroFormaPagamento);

            // Columns appear in the order they are added: code, company name, then the three
            // percentages.
            ControlUtils.AddColumn(args.Configure, () => entity.Empresa.Id,
                                                    new ColumnMetaData { Width = 50, Header = "Código", Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.Configure, () => entity.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                                                    new ColumnMetaData { Width = 300, Header = "Empresa", Renderer = new TextRenderer() });

            ControlUtils.AddColumn(args.Configure, () => entity.DescontoPercentual,
                                                    new ColumnMetaData { Width = 100, Header = "Desconto (%)", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.AcrescimoPercentual,
                                                     new ColumnMetaData { Width = 100, Header = "Acréscimo (%)", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.AcrescimoPorParcelaPercentual,
                                                     new ColumnMetaData { Width = 160, Header = "Acréscimo por Parcela (%)", Renderer = new DecimalFlexRenderer() });
        }
    }
}
