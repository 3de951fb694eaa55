/*
 * Lets a user split a financial record's amount across cost centers in a popup window. Open stores
 * the total, the rateable flag and its message in hidden fields, then fills an unpersistent grid,
 * either from the database or from a supplied list. Each later direct event reads those hidden
 * fields, so Open must run first. Adding or removing rows checks the amounts and rebuilds the grid
 * and the total labels. Confirming needs the grid total to equal the record total. It then either
 * just closes the window, leaving the rows for GetCentroCustoRateioList, or inserts new rows and
 * deletes dropped ones in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using System.Linq;
using PelnoDex.Web.UI.Utils;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro {

    public partial class UcCentroCustoRateio : System.Web.UI.UserControl {

        #region Properties

        /// <summary>
        /// When true, the control never touches the database. Open shows the list passed in, and
        /// Confirmar only closes the window without clearing the grid, so the caller can still read
        /// the rows afterwards.
        /// </summary>
        public bool IsNonPersistable { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised at the end of LoadGrid, after the columns and the remove command are set up, so
        /// subscribers can extend the same grid configuration.
        /// </summary>
        public event LoadGridEventHandler OnLoadGrid;

        #endregion

        #region Constructor

        public UcCentroCustoRateio() {

        }

        #endregion

        #region Functions

        /// <summary>
        /// Throws with the stored message when the hidden flag is false. Every action that changes
        /// the allocation calls this first, and that action's catch turns the exception into a
        /// message box.
        /// </summary>
        public void IsRateavel() {

            if (!ConvertibleUtils.ToBoolean(hiddenIsRateavel.Value)) {
                throw new Exception(hiddenMensagemIsNotRateavel.Value.ToString());
            }
        }

        #endregion

        #region Buttons

        private void btnConfirmar_Click(object sender, DirectEventArgs e) {

            try {

                IsRateavel();

                // Turns the grid rows back into entities. Only rows whose PrimaryKey is empty are
                // treated as new further down.
                List<CentroCustoRateioVO> centroCustoRateioGrid = Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectCollectionDeserialize<CentroCustoRateioVO>(GridRateio.EntitySerializedCollection);
                decimal somaValorGrid = centroCustoRateioGrid.Sum(x => x.Valor);

                // The match must be exact. With a total of 100.00, rows of 60 and 40 pass, while
                // 60 and 30 are rejected and the window stays open.
                if (somaValorGrid != ConvertibleUtils.ToDecimal(hiddenValorTotal.Value)) {
                    this.txtCentroCusto.Focus();
                    throw new Exception("O valor rateado deve ser o mesmo da parcela.");
                }

                // Nothing is saved here and the grid keeps its rows, so the caller collects them
                // later through GetCentroCustoRateioList.
                if (this.IsNonPersistable) {

                    windowRateio.Hide();
                    ControlUtils.LimpaTodosOsCamposNoContainer(windowRateio);
                } else {
                    using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                        try {
                            entityManager.BeginTransaction();
                            // Gathers the Id of every grid row so that stored rows missing from
                            // the grid can be found after the inserts.
                            HashSet<double?> idSet = new HashSet<double?>();
                            foreach (CentroCustoRateioVO centroCustoRateio in centroCustoRateioGrid) {
                                // Only rows without a primary key are inserted. Rows that already
                                // exist are never updated; they are either kept or deleted below.
                                if (string.IsNullOrEmpty(centroCustoRateio.PrimaryKey)) {
                                    // Insert
                                    entityManager.Save(centroCustoRateio,
                                    () => centroCustoRateio.CentroCusto,
                                    () => centroCustoRateio.RegistroFinanceiro,
                                    () => centroCustoRateio.Valor,
                                    () => centroCustoRateio.DataHora,
                                    () => centroCustoRateio.Usuario);
                                }

                                idSet.Add(centroCustoRateio.Id);
                            }

                            CentroCustoRateioVO centroCustoRateioExistenteVO = new CentroCustoRateioVO();
                            // Reloads only the Ids of stored allocations for the same record and
                            // company. Both are taken from the first grid row.
                            IList<CentroCustoRateioVO> centroCustoRateioExistenteList =
                                entityManager.GetAllList<CentroCustoRateioVO>(centroCustoRateioExistenteVO,
                                    ExpressionList.New<CentroCustoRateioVO>(() => centroCustoRateioExistenteVO.Id),
                                    DetachedCriteria.New<CentroCustoRateioVO>(
                                        () => centroCustoRateioExistenteVO.RegistroFinanceiro.Id == centroCustoRateioGrid.FirstOrDefault().RegistroFinanceiro.Id,
                                        () => centroCustoRateioExistenteVO.RegistroFinanceiro.Empresa.Id == centroCustoRateioGrid.FirstOrDefault().RegistroFinanceiro.Empresa.Id));

                            foreach (CentroCustoRateioVO centroCustoRateioExistente in centroCustoRateioExistenteList) {
                                // A stored allocation whose Id is not among the grid rows was
                                // removed by the user, so it is deleted in the same transaction as
                                // the inserts.
                                if (!idSet.Contains(centroCustoRateioExistente.Id)) {
                                    // Delete
                                    entityManager.Delete(centroCustoRateioExistente);
                                }
                            }

                            entityManager.CommitTransaction();

                            // The grid is cleared only after a successful commit. On failure the
                            // rows remain, so the user can retry.
                            GridRateio.ClearData();
                            windowRateio.Hide();
                            ControlUtils.LimpaTodosOsCamposNoContainer(windowRateio);
                        } catch {
                            // Rolls back every insert and delete together. The rethrow reaches the
                            // outer catch, which shows the message.
                            entityManager.RollbackTransaction();
                            throw;
                        }
                    }
                }
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnCancelar_Click(object sender, DirectEventArgs e) {
            try {

                windowRateio.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowRateio);
                GridRateio.ClearData();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnAdicionar_Click(object sender, DirectEventArgs e) {
            try {

                IsRateavel();

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                // A null result means no cost center was chosen in the search field. Only Id and
                // Descricao are loaded.
                centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(
                    ExpressionList.New<FinanceiroCentroCustoVO>(
                    () => centroCusto.Id,
                    () => centroCusto.Descricao));

                if (centroCusto == null) {
                    this.txtCentroCusto.Focus();
                    throw new Exception("O centro de custo deve ser preenchido.");
                }

                decimal valor = txtValor.GetDecimalValue();
                // Zero is always rejected, whatever the sign of the total.
                if (valor == decimal.Zero) {
                    txtValor.Focus();
                    throw new Exception("O valor deve ser maior que 0.");
                }
                // The value must carry the same sign as the total. A total of -50 with a value of
                // 20 fails the next check. A total of zero skips both checks.
                if (ConvertibleUtils.ToDecimal(hiddenValorTotal.Value) > decimal.Zero && valor < decimal.Zero) {
                    txtValor.Focus();
                    throw new Exception("O valor não pode ser negativo.");
                }
                if (ConvertibleUtils.ToDecimal(hiddenValorTotal.Value) < decimal.Zero && valor > decimal.Zero) {
                    txtValor.Focus();
                    throw new Exception("O valor não pode ser positivo.");
                }

                // Passing the cost center also makes the sum throw if that cost center already has
                // a row. The result is the grid total plus this new value.
                decimal somaValorGrid = valor + SomarValoresDaGrid(GridRateio.EntitySerializedCollection, centroCusto);

                // For example, a total of 100, existing rows of 70 and a new value of 40 give 110,
                // so the row is refused.
                if (ValorRateadoMaiorQueOValorTotal(somaValorGrid)) {
                    this.txtValor.Focus();
                    throw new Exception("O valor rateado não pode ser maior que o valor da parcela.");
                }

                RegistroFinanceiroVO registroFinanceiro = new RegistroFinanceiroVO();

                // Loads only the Id of the financial record, using the key that Open kept in the
                // hidden field.
                registroFinanceiro = EntityUtils.GetEntityByCriteria(registroFinanceiro,
                    ExpressionList.New<RegistroFinanceiroVO>(
                    () => registroFinanceiro.Id),
                    DetachedCriteria.NewFromKeys(registroFinanceiro, FormaterUtils.FormatString(hiddenRegistroFinanceiro.Value)));

                CentroCustoRateioVO centroCustoRateio = new CentroCustoRateioVO();
                centroCustoRateio.CentroCusto = centroCusto;
                centroCustoRateio.Valor = valor;
                centroCustoRateio.RegistroFinanceiro = registroFinanceiro;
                centroCustoRateio.DataHora = DateTime.Now;
                centroCustoRateio.Usuario = this.Page.GetUsuarioLogado();
                // The row key is the current row count followed by "1". The first row gets "01"
                // and the third gets "21".
                GridRateio.AddGrid(GridRateio.EntitySerializedCollection.Count.ToString() + "1", centroCustoRateio);

                ControlUtils.LimpaTodosOsCamposNoContainer(windowRateio);

                // The sum already includes the new row, so the labels and the prefilled txtValor
                // show what remains after it.
                AjustarValorLblTotalRateado(somaValorGrid);
                txtCentroCusto.Focus();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Reads grid rows positionally. Item 2 of each serialized row holds the amount, and item 3
        /// holds the nested cost center entity, so these indexes depend on the serialized layout of
        /// CentroCustoRateioVO. When a cost center is given, a matching row throws before the sum
        /// is returned.
        /// </summary>
        private decimal SomarValoresDaGrid(EntitySerializableObjectCollection itensRateados, FinanceiroCentroCustoVO centroCusto = null) {

            decimal somaValorGrid = new decimal();

            foreach (EntitySerializableObject itensRateado in itensRateados) {

                if (centroCusto != null) {
                    if (itensRateado.EntityItemList[3].EntitySerializableObject.PrimaryKey == centroCusto.PrimaryKey) {
                        this.txtCentroCusto.Focus();
                        throw new Exception("Já foi realizado um rateio nesse Centro de Custo.");
                    }
                }

                somaValorGrid += ConvertibleUtils.ToDecimal(itensRateado.EntityItemList[2].Value);
            }

            return somaValorGrid;
        }

        /// <summary>
        /// Reads the current grid rows before the other overload clears the grid. In
        /// non-persistable mode, rows entered earlier therefore reappear; in persistable mode they
        /// are replaced by the database query.
        /// </summary>
        public void Open(IRegistroFinanceiro registroFinanceiro) {

            List<CentroCustoRateioVO> centroCustoRateioList = GetCentroCustoRateioList();
            this.Open(registroFinanceiro.Titulo, registroFinanceiro.RegistroFinanceiro, registroFinanceiro.Valor, registroFinanceiro.IsRateavel, registroFinanceiro.MensagemIsNotRateavel, centroCustoRateioList);
        }

        /// <summary>
        /// Resets the window for one financial record. The hidden total must be set before
        /// PopularGridRateio, because the label adjustment reads it to compute the remaining
        /// amount.
        /// </summary>
        public void Open(string titulo, RegistroFinanceiroVO registroFinanceiro, decimal valorTotal, bool isRateavel, string mensagemIsNotRateavel, IList<CentroCustoRateioVO> centroCustoRateioList = null) {

            try {

                //Propriedades carregadas no ambiente
                hiddenIsRateavel.Value = isRateavel;
                hiddenMensagemIsNotRateavel.Value = mensagemIsNotRateavel;

                ControlUtils.LimpaTodosOsCamposNoContainer(windowRateio);
                GridRateio.ClearData();

                windowRateio.Title = string.Format("Ratear Centro de Custo - {0} - R$ {1}", titulo, FormaterUtils.FormatDecimal(valorTotal));

                //Carregando Propriedades
                this.hiddenValorTotal.Value = valorTotal;

                // In persistable mode, the supplied list is discarded. Allocations are reloaded by
                // record and company, with every field the grid and Confirmar need.
                if (!this.IsNonPersistable) {
                    this.hiddenRegistroFinanceiro.Value = registroFinanceiro.PrimaryKey;
                    CentroCustoRateioVO centroCustoRateioVO = new CentroCustoRateioVO();
                    centroCustoRateioList = EntityUtils.GetAll<CentroCustoRateioVO>(centroCustoRateioVO,
                        ExpressionList.New<CentroCustoRateioVO>(() => centroCustoRateioVO.Id,
                                                                () => centroCustoRateioVO.CentroCusto.Id,
                                                                () => centroCustoRateioVO.CentroCusto.Descricao,
                                                                () => centroCustoRateioVO.RegistroFinanceiro.Id,
                                                                () => centroCustoRateioVO.RegistroFinanceiro.Empresa.Id,
                                                                () => centroCustoRateioVO.DataHora,
                                                                () => centroCustoRateioVO.Valor,
                                                                () => centroCustoRateioVO.Usuario),
                        DetachedCriteria.New<CentroCustoRateioVO>(
                            () => centroCustoRateioVO.RegistroFinanceiro.Id == registroFinanceiro.Id,
                            () => centroCustoRateioVO.RegistroFinanceiro.Empresa.Id == registroFinanceiro.Empresa.Id));

                    this.PopularGridRateio(centroCustoRateioList);
                }
                else {
                    this.PopularGridRateio(centroCustoRateioList);
                }


                lblTotalNecessario.Text = string.Format("Total da Parcela: {0}", FormaterUtils.FormatDecimal(valorTotal));
                windowRateio.Show();
            } catch {
                throw;
            }
        }

        /// <summary>
        /// A null list leaves the grid empty and shows zero allocated, so the remaining amount
        /// equals the full total.
        /// </summary>
        private void PopularGridRateio(IList<CentroCustoRateioVO> centroCustoRateioList) {

            if (centroCustoRateioList != null) {
                foreach (CentroCustoRateioVO centroCustoRateio in centroCustoRateioList) {
                    GridRateio.AddGrid(GridRateio.EntitySerializedCollection.Count.ToString() + "1", centroCustoRateio);
                }

                // For example, with a total of 100 and loaded rows of 30 and 20, the labels show
                // 50 allocated and 50 remaining.
                AjustarValorLblTotalRateado(centroCustoRateioList.Sum(x => x.Valor));
            } else {
                AjustarValorLblTotalRateado(decimal.Zero);
            }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Builds the grid layout: cost center code, description and value columns, plus a remove
        /// icon column. IsInitialLoaded is false, so rows only arrive through AddGrid.
        /// </summary>
        protected void LoadGrid(LoadGridEventArgs args) {

            CentroCustoRateioVO entityInstance = new CentroCustoRateioVO();

            args.Configure.Title = "Rateio";
            args.Configure.EntityInstance = entityInstance;
            args.Configure.FatherEntityInstance = new CentroCustoRateioVO();
            args.Configure.HasColumnModel = true;
            args.Configure.IsInitialLoaded = false;

            ControlUtils.AddColumn(args.Configure, () => entityInstance.CentroCusto.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Código", Fixed = true, Width = 70, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entityInstance.CentroCusto.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Centro de Custo", Width = 10 });
            ControlUtils.AddColumn(args.Configure, () => entityInstance.Valor, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Valor", Width = 100, Fixed = true, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Left });

            ImageCommandColumn colActions = ControlUtils.AddImageCommandColumn(args.Configure.GridPanel, "", "remove", 15, false, Ext.Net.Alignment.Right);
            ControlUtils.AddImageCommand(colActions, "css-class-btnCancelar", "remove");

            GridRateio.GridPanel.DirectEvents.Command.Event += new ComponentDirectEvent.DirectEventHandler(gridPanel_Command);
            // Sends the clicked record's primaryKey as a raw client expression, which
            // gridPanel_Command reads from ExtraParams.
            GridRateio.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));

            if (OnLoadGrid != null) {
                OnLoadGrid(args);
            }
        }

        /// <summary>
        /// Removes the clicked row, then clears the grid and re-adds the remaining rows. This
        /// regenerates the count-based keys in order ("01", "11", ...), so the next added row
        /// cannot reuse an existing key.
        /// </summary>
        private void gridPanel_Command(object sender, DirectEventArgs e) {

            try {

                IsRateavel();

                string primaryKey = e.ExtraParams["primaryKey"];
                EntitySerializableObjectCollection itensRateados = GridRateio.EntitySerializedCollection;
                List<CentroCustoRateioVO> centroCustoRateioList = new List<CentroCustoRateioVO>();

                foreach (EntitySerializableObject itensRateado in itensRateados) {
                    if (itensRateado.PrimaryKey == primaryKey) {
                        // The break right after the removal stops the loop from continuing over
                        // the collection it just changed.
                        GridRateio.EntitySerializedCollection.Remove(itensRateado);
                        centroCustoRateioList = Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectCollectionDeserialize<CentroCustoRateioVO>(GridRateio.EntitySerializedCollection);

                        break;
                    }
                }

                GridRateio.ClearData();

                foreach (CentroCustoRateioVO centroCustoRateio in centroCustoRateioList) {
                    GridRateio.AddGrid(GridRateio.EntitySerializedCollection.Count.ToString() + "1", centroCustoRateio);
                }

                // No cost center is passed here, so the sum only totals the amounts and never
                // raises the duplicate error.
                AjustarValorLblTotalRateado(SomarValoresDaGrid(itensRateados));
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }

        }

        #endregion

        #region Label Functions

        /// <summary>
        /// Shows the allocated total in green when it is zero or positive and in red when it is
        /// negative. The remaining amount is the hidden total minus this value. It is written into
        /// txtValor as the default for the next row; with a total of 100 and 60 allocated, txtValor
        /// gets 40.
        /// </summary>
        private void AjustarValorLblTotalRateado(decimal valor) {

            //Aplicando estilo a label
            if (valor >= decimal.Zero) {
                this.lblValorTotalRateado.Cls = "css-class-TextGreen12pxBold";
                this.lblValorTotalRateado.Text = FormaterUtils.FormatDecimal(valor);
            } else if (valor < decimal.Zero) {
                this.lblValorTotalRateado.Cls = "css-class-TextRed12pxBold";
                this.lblValorTotalRateado.Text = FormaterUtils.FormatDecimal(valor);
            }

            decimal valorRestante = ConvertibleUtils.ToDecimal(hiddenValorTotal.Value) - ConvertibleUtils.ToDecimal(valor);

            this.txtValor.Value = FormaterUtils.FormatDecimal(valorRestante);
            this.lblValorRestante.Text = string.Format("Total Restante: {0}", FormaterUtils.FormatDecimal(valorRestante));
        }

        /// <summary>
        /// Compares in the direction of the total's sign. With a total of 100, 110 exceeds it; with
        /// a total of -100, -120 exceeds it. A total of zero always returns false.
        /// </summary>
        private bool ValorRateadoMaiorQueOValorTotal(decimal valorRateado) {

            decimal valorTotal = ConvertibleUtils.ToDecimal(hiddenValorTotal.Value);

            if (valorTotal > decimal.Zero) {
                if (valorRateado > valorTotal) {
                    return true;
                }
            }
            else if (valorTotal < decimal.Zero) {
                if (valorRateado < valorTotal) {
                    return true;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Deserializes whatever the grid holds at call time. The non-persistable confirm path
        /// leaves those rows in place for this call.
        /// </summary>
        public List<CentroCustoRateioVO> GetCentroCustoRateioList() => Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectCollectionDeserialize<CentroCustoRateioVO>(GridRateio.EntitySerializedCollection);
    }
}
