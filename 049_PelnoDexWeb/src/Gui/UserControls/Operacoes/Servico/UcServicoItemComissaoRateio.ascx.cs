/*
 * Lets a user split a service item's commission among several sellers in a pop-up window, then
 * saves that split. Open loads the stored shares for one service item into an in-memory grid,
 * writes the item's key into a hidden field and shows the window. The footer labels and percentage
 * box show the total assigned and how much of PorcentagemMaxima is left. ConfirmarRateio runs
 * later as a direct method from the client. It reads the item key back from the hidden field, so
 * Open must have run first in the same window. In one transaction it replaces every stored share
 * for that item with the grid rows sent by the client.
 */
namespace PelnoDex.Web.Gui.UserControls.Operacoes.Servico
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Utils;
    using Veltatec.Domain.Contracts.Contracts;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Entities.Operacao.Estoque;
    using PelnoDex.Domain.Entities.Operacao.OrdemServico;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Linq;
    using System.Web.UI;

    public partial class UcServicoItemComissaoRateio : UserControl
    {
        public bool IsNonPersistable { get; set; }

        public event PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.LoadGridEventHandler OnLoadGrid;

        public void Open(ServicoItemVO servicoItem)
        {
            // Uses the item's own Descricao for the window title.
            this.Open(servicoItem.Descricao, servicoItem);
        }

        public void Open(string descricao, ServicoItemVO servicoItem)
        {
            try
            {
                // Clears the fields and the grid before loading, so rows and values left from a
                // previously opened service item never mix with this one.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowRateio);
                this.GridRateio.ClearData();
                
                this.windowRateio.Title = string.Format("Ratear comissão do serviço - [{0}] {1}", servicoItem.Id, descricao);

                // The primary key is kept on the page because ConfirmarRateio runs in a later
                // request and has no other way to know which item it saves.
                hiddenServicoItem.Value = servicoItem.PrimaryKey;

                ServicoItemComissaoRateioVO servicoItemComissaoRateioVO = new ServicoItemComissaoRateioVO();

                // Fetches only the listed properties for shares whose ServicoItem.Id equals this
                // item's Id. These are the columns the grid shows and the data the totals use.
                var servicoItemComissaoRateioList = EntityUtils.GetAll(
                    servicoItemComissaoRateioVO,
                    ExpressionList.New(
                    () => servicoItemComissaoRateioVO.Vendedor.Id,
                    () => servicoItemComissaoRateioVO.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                    () => servicoItemComissaoRateioVO.ServicoItem.Id,
                    () => servicoItemComissaoRateioVO.DataHora,
                    () => servicoItemComissaoRateioVO.ComissaoPercentual,
                    () => servicoItemComissaoRateioVO.Usuario),
                    DetachedCriteria.New(
                    () => servicoItemComissaoRateioVO.ServicoItem.Id == servicoItem.Id));

                PopularGridRateio(servicoItemComissaoRateioList);

                this.windowRateio.Show();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void PopularGridRateio(System.Collections.Generic.IList<ServicoItemComissaoRateioVO> servicoItemComissaoRateioList)
        {
            // A null list counts as nothing assigned yet, so the total is shown as 0 and the full
            // PorcentagemMaxima stays available.
            if (servicoItemComissaoRateioList != null)
            {
                foreach (var servicoItemComissaoRateio in servicoItemComissaoRateioList)
                {
                    this.GridRateio.AddGrid(this.GridRateio.EntitySerializedCollection.Count + 1.ToString(), servicoItemComissaoRateio);
                }

                // Example: stored shares of 30 and 45 sum to 75, so the total label shows 75% and
                // 25 remains.
                AjustarValorLblTotalRateado(servicoItemComissaoRateioList.Sum(x => x.ComissaoPercentual));
            }
            else
            {
                AjustarValorLblTotalRateado(0.00M);
            }
        }

        private void AjustarValorLblTotalRateado(decimal valor)
        {
            // The total label's text and style are set only for a non-negative sum. For a negative
            // sum they keep whatever they showed before, while the remaining value is still
            // updated.
            if (valor >= 0.00M)
            {
                this.lblValorTotalRateado.Cls = "css-class-TextGreen12pxBold";
                this.lblValorTotalRateado.Text = FormaterUtils.FormatDecimal(valor) + "%";
            }

            // The remaining amount is the ceiling minus the assigned total, e.g. 100 - 75 = 25.
            decimal valorRestante = PorcentagemMaxima.ToDecimal() - valor.ToDecimal();

            // The remaining amount is prefilled into the percentage box as the default share for
            // the next seller added.
            this.txtPorcentagem.Value = FormaterUtils.FormatDecimal(valorRestante);
            this.lblValorRestante.Text = "Total Restante: " + FormaterUtils.FormatDecimal(valorRestante) + "%";
        }

        /// <summary>
        /// Grid configuration callback. It defines the seller code, seller name and commission
        /// columns plus a remove icon, then passes the same args to any OnLoadGrid subscriber so
        /// the host can adjust them further.
        /// </summary>
        protected void LoadGrid(PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            var entityInstance = new ServicoItemComissaoRateioVO();

            args.Configure.Title = "Rateio";
            args.Configure.EntityInstance = entityInstance;
            args.Configure.FatherEntityInstance = new ServicoItemComissaoRateioVO();
            args.Configure.HasColumnModel = true;
            // Not flagged as initially loaded; rows come only from Open through PopularGridRateio.
            args.Configure.IsInitialLoaded = false;

            args.Configure.GridPanel.HidePagination();

            ControlUtils.AddColumn(args.Configure, () => entityInstance.Vendedor.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Fixed = true, Width = 70, Renderer = new UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entityInstance.Vendedor.PessoaFisica.Pessoa.NomeRazao, new ColumnMetaData() { Sortable = true, Header = "Vendedor", Width = 100 });
            ControlUtils.AddColumn(args.Configure, () => entityInstance.ComissaoPercentual, new ColumnMetaData() { Header = "Comissão", Width = 100, Fixed = true, Renderer = new UI.Rendering.DoubleRenderer(), Alignment = Ext.Net.Alignment.Right });

            var btnRemover = ControlUtils.AddImageCommandColumn(args.Configure.GridPanel, "", "remove", 15, false, Ext.Net.Alignment.Center);
            ControlUtils.AddImageCommand(btnRemover, "css-class-btnCancelar", "remove");

            // The client-side removeRateio gets the grid, the removed record and the client IDs of
            // the percentage box and both labels. This lets it recompute the totals in the browser
            // without a round trip.
            this.GridRateio.GridPanel.Listeners.Command.Handler += "removeRateio(" + args.Configure.GridPanel.ClientID + ", record, " + this.txtPorcentagem.ClientID + ", " + this.lblValorTotalRateado.ClientID + ", " + this.lblValorRestante.ClientID + ");";

            if (this.OnLoadGrid != null)
            {
                this.OnLoadGrid(args);
            }
        }

        /// <summary>
        /// Ceiling for the sum of shares, used to work out the remaining amount. Changing it before
        /// Open changes what the window offers as still available.
        /// </summary>
        public int PorcentagemMaxima = 100;

        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Gui.UserControls.Operacoes.Servico", ShowMask = true)]
        public void ConfirmarRateio(Newtonsoft.Json.Linq.JArray gridDataJson)
        {
            // Every delete and save below goes through this one entity manager and its
            // transaction. Either the whole new split is stored or none of it is.
            using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    UsuarioVO usuarioVO = PageUtils.GetUsuarioLogado(this.Page);

                    ServicoItemVO servicoItemVO = new ServicoItemVO();

                    // Loads the service item from the key kept by Open; only its Id is fetched,
                    // and that is all the saved shares need.
                    servicoItemVO = EntityUtils.GetEntityByCriteria(
                        servicoItemVO,
                        ExpressionList.New(
                        () => servicoItemVO.Id),
                        DetachedCriteria.NewFromKeys(servicoItemVO, FormaterUtils.FormatString(hiddenServicoItem.Value)));

                    // apagar os registros existentes no banco
                    var servicoItemComissaoRateioExistenteVO = new ServicoItemComissaoRateioVO();
                    var servicoItemComissaoRateioVOList = entityManager.GetAllList(
                        servicoItemComissaoRateioExistenteVO,
                        ExpressionList.New(
                        () => servicoItemComissaoRateioExistenteVO.ServicoItem.Id,
                        () => servicoItemComissaoRateioExistenteVO.Vendedor.Id),
                        DetachedCriteria.New(
                        () => servicoItemComissaoRateioExistenteVO.ServicoItem.Id == servicoItemVO.Id));

                    // All existing shares are deleted before the grid rows are saved, so the saved
                    // set always equals what the client sent. An empty array removes every share
                    // for the item.
                    foreach (var servicoItemComissaoRateioVO in servicoItemComissaoRateioVOList)
                    {
                        entityManager.Delete(servicoItemComissaoRateioVO);
                    }

                    foreach (Newtonsoft.Json.Linq.JObject itemJson in gridDataJson)
                    {
                        // Keys "0" and "2" match the positions of the seller code and commission
                        // columns as added in LoadGrid. Reordering those columns changes what
                        // these keys hold.
                        int vendedorId = itemJson.GetValue("0").ToObject<int>();
                        string comissao = itemJson.GetValue("2").ToObject<string>();

                        VendedorVO vendedorVO = new VendedorVO();

                        vendedorVO = EntityUtils.GetEntityByCriteria(
                            entityManager,
                            vendedorVO,
                            ExpressionList.New(
                            () => vendedorVO.Id),
                            DetachedCriteria.New(
                            () => vendedorVO.Id == vendedorId));

                        ServicoItemComissaoRateioVO servicoItemComissaoRateioVO = new ServicoItemComissaoRateioVO();
                        servicoItemComissaoRateioVO.Vendedor = vendedorVO;
                        servicoItemComissaoRateioVO.ServicoItem = servicoItemVO;
                        // The commission arrives as a string and is converted with ToDecimalPTBR.
                        // Each row is stamped with the current time and the logged-in user.
                        servicoItemComissaoRateioVO.ComissaoPercentual = comissao.ToDecimalPTBR();
                        servicoItemComissaoRateioVO.DataHora = DateTime.Now;
                        servicoItemComissaoRateioVO.Usuario = usuarioVO;

                        entityManager.Save(servicoItemComissaoRateioVO);
                    }

                    // The grid and window are cleared and hidden only after a successful commit.
                    // On failure they stay as they were, so the user can retry.
                    entityManager.CommitTransaction();

                    this.GridRateio.ClearData();
                    this.windowRateio.Hide();
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.windowRateio);
                }
                catch
                {
                    // Any failure undoes the deletes and saves made so far, then the same
                    // exception is rethrown to the caller.
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
