/*
 * Lists cash register openings with the highest Id first, plus a checkbox that limits the list to
 * openings whose DataHoraEncerramento is null. EfetuarConsulta shows the list over Global.FrmMain.
 * When a result comes back, it reloads that opening by Id through
 * FinanceiroRegistradoraMovimentoBusiness, together with the register's Descricao and the
 * operator's Nome. The constructor builds the checkbox inside a right-docked panel. Its handler
 * adds or removes the pre-filter, clears IsPodeConfirmar and fires the search box trigger.
 */
using System;
using System.Windows.Forms;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.PDV.Forms.Consultas.Financeiro
{
    public class FrmFinanceiroRegistradoraAbertura : FrmConsulta<FinanceiroRegistradoraAberturaVO>
    {
        #region Métodos Estáticos

        public static bool EfetuarConsulta(out FinanceiroRegistradoraAberturaVO abertura)
        {
            abertura = null;

            using (var frmConsulta = new FrmFinanceiroRegistradoraAbertura())
            {
                var result = frmConsulta.Consultar(PDV.Sistema.Global.FrmMain);
                if (!string.IsNullOrEmpty(result))
                {
                    // Id is read with .Value only when Consultar returned a non-empty result.
                    var id = frmConsulta.Entity.Id.Value;
                    var entity = new FinanceiroRegistradoraAberturaVO();
                    // The expression list names the entity itself plus Registradora.Descricao and
                    // Operador.Nome for the lookup by id. A null reply leaves abertura null, and
                    // the method returns false.
                    abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaPorId(id,
                                    ExpressionList.New(
                                        () => entity,
                                        () => entity.Registradora.Descricao,
                                        () => entity.Operador.Nome));
                }

                return abertura != null;
            }
        }
        #endregion

        #region Construtores

        public FrmFinanceiroRegistradoraAbertura()
        {
            Width = 800;
            Height = 606;

            var flowPanel = new FlowLayoutPanel
            {
                Dock = System.Windows.Forms.DockStyle.Right,
                FlowDirection = System.Windows.Forms.FlowDirection.BottomUp,
                AutoSize = true,
                Margin = new System.Windows.Forms.Padding(0, 0, 0, 0),
                Padding = new System.Windows.Forms.Padding(0, 0, 0, 0)
            };
            var chk = new CheckBox
            {
                Text = "Mostrar apenas Abertura não Encerrada?",
                AutoSize = true,
                Dock = DockStyle.Bottom,
                Margin = new System.Windows.Forms.Padding(0, 0, 0, 0),
            };
            // The handler is attached before Checked is set to true. The change from the default
            // unchecked state therefore raises it, and the not-closed pre-filter is active from
            // the start.
            chk.CheckStateChanged += ChkIsNaoEncerrada_CheckStateChanged;

            chk.Checked = true;
            flowPanel.Controls.Add(chk);

            AddRightControl(flowPanel);
        }
        #endregion

        #region Métodos da Super Class

        public override string Consultar()
        {
            EfetuarConsultaOnFormShown = true;

            var entity = Entity;

            // Id, Registradora.Id, Registradora.Descricao and the gestor id are filterable. The
            // two date columns are shown left-aligned without a filter.
            AddColumnWithFilter(() => entity.Id, "ID", DataGridViewAutoSizeColumnMode.AllCells);
            AddColumnWithFilter(() => entity.Registradora.Id, "Registradora", DataGridViewAutoSizeColumnMode.ColumnHeader);
            AddColumnWithFilter(() => entity.Registradora.Descricao, "Descrição", DataGridViewAutoSizeColumnMode.Fill);
            AddColumn(() => entity.DataHoraAbertura, "Abertura", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleLeft);
            AddColumn(() => entity.DataHoraEncerramento, "Encerramento", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleLeft);
            AddColumnWithFilter(() => entity.RegistradoraAberturaGestorId, "ID Gestor", DataGridViewAutoSizeColumnMode.AllCells);

            // Descending by Id puts the highest Id at the top, for example 42 before 41.
            SetOrder(() => entity.Id, OrderByEnum.DESC);

            return base.Consultar();
        }
        #endregion

        #region Eventos

        private void ChkIsNaoEncerrada_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                var entity = Entity;

                TxtPesquisa.Focus();
                TxtPesquisa.SelectAll();

                CheckBox chkBox = (CheckBox)sender;
                // When checked, this adds a pre-filter of DataHoraEncerramento equal to null,
                // joined with AND. When unchecked, it removes that pre-filter, so the list is no
                // longer limited to openings without a closing time.
                if (chkBox.Checked)
                {
                    AddPreFilter(() => entity.DataHoraEncerramento, null, JunctionEnum.AND);
                }
                else
                    RemovePreFilter(() => entity.DataHoraEncerramento);

                // IsPodeConfirmar is cleared before PerformTrigger fires the search box's trigger
                // with the changed pre-filter.
                IsPodeConfirmar = false;

                TxtPesquisa.PerformTrigger();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        #endregion
    }
}
