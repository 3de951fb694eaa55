/*
 * Shows an overview of a conditional operation: labels with value and quantity totals, and a grid
 * of CondicionalItemControleVW rows with one status icon per item. The grid filter step finds the
 * operation and restricts the grid to that operation's items. It uses the Condicional already on
 * the page or, when that is null, loads it from the encrypted key in a hidden field and stores it
 * back in Condicional. The grid load step defines the columns, several of which are computed per
 * row from the net unit value and the quantities. CalcularTotais reads Condicional and
 * CondicionalDevolucao and writes every total label.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Cadastro.Transportadora;
using PelnoDex.Domain.Entities.Cadastro.Promocao;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using Veltatec.Api.Client;
using Veltatec.Serialization;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.CalreLia.Model;
using System.Web.Services;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Rendering;
namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalOperacao : WPGenerica
    {
        /// <summary>
        /// Hides the base Master with a typed version, so the page can reach WMGenericBase members
        /// without casting at each use; the cast throws InvalidCastException if the page runs under
        /// a master page of another type.
        /// </summary>
        public WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #region Private Methods

        /// <summary>
        /// Fills two groups of labels. The first group covers the whole operation (Condicional).
        /// The second covers only the current return (CondicionalDevolucao). Every label uses the
        /// same FormatNumber arguments.
        /// </summary>
        private void CalcularTotais()
        {
            // Any exception from the business calls or the formatting is shown as an error
            // notification instead of failing the request. Labels set before the failing call keep
            // their new text, and the rest keep whatever they held before.
            try
            {

                var saldoConfirmado = CondicionalBusiness.GetSaldoConfirmadoTotal(Condicional);
                var saldoDevolvido = CondicionalBusiness.GetSaldoDevolvidoTotal(Condicional);
                var saldoTotal = CondicionalBusiness.GetSaldoTotal(Condicional);

                lblSaldoConfirmadoTotal.Text = FormaterUtils.FormatNumber(saldoConfirmado, 2, 0, true);
                lblSaldoDevolvidoTotal.Text = FormaterUtils.FormatNumber(saldoDevolvido, 2, 0, true);
                lblSaldoTotal.Text = FormaterUtils.FormatNumber(saldoTotal, 2, 0, true);
                // The remaining value is what is neither confirmed nor returned. For example, a
                // total of 100.00 with 30.00 confirmed and 20.00 returned gives 50.00.
                lblSaldoRestante.Text = FormaterUtils.FormatNumber(saldoTotal - saldoConfirmado - saldoDevolvido, 2, 0, true);

                var itemConfirmado = CondicionalBusiness.GetQuantidadeConfirmadaTotal(Condicional);
                // The returned quantity here comes from GetQuantidadeDevolvidaAtualTotal, while
                // the value above comes from GetSaldoDevolvidoTotal.
                var itemDevolvido = CondicionalBusiness.GetQuantidadeDevolvidaAtualTotal(Condicional);
                var itemTotal = CondicionalBusiness.GetQuantidadeTotal(Condicional);

                lblItemConfirmadoTotal.Text = FormaterUtils.FormatNumber(itemConfirmado, 2, 0, true);
                lblItemDevolvidoTotal.Text = FormaterUtils.FormatNumber(itemDevolvido, 2, 0, true);
                lblItemTotal.Text = FormaterUtils.FormatNumber(itemTotal, 2, 0, true);
                // Same subtraction as the value remainder. For example, 10 items with 4 confirmed
                // and 3 returned leaves 3.
                lblItemRestantes.Text = FormaterUtils.FormatNumber(itemTotal - itemConfirmado - itemDevolvido, 2, 0, true);

                // The variables are reused for the current return. From here on, the totals come
                // from CondicionalDevolucao, not Condicional.
                saldoConfirmado = CondicionalBusiness.GetSaldoConfirmadoAtual(CondicionalDevolucao);
                saldoDevolvido = CondicionalBusiness.GetSaldoDevolvidoAtual(CondicionalDevolucao);

                lblSaldoConfirmadoAtual.Text = FormaterUtils.FormatNumber(saldoConfirmado, 2, 0, true);
                lblSaldoDevolvidoAtual.Text = FormaterUtils.FormatNumber(saldoDevolvido, 2, 0, true);
                // For the current return, the total shown is confirmed plus returned, not an
                // independent total. For example, 15.00 confirmed and 5.00 returned shows 20.00.
                lblSaldoTotalAtual.Text = FormaterUtils.FormatNumber(saldoConfirmado + saldoDevolvido, 2, 0, true);

                itemConfirmado = CondicionalBusiness.GetQuantidadeConfirmadaAtual(CondicionalDevolucao);
                itemDevolvido = CondicionalBusiness.GetQuantidadeDevolvidaAtual(CondicionalDevolucao);

                lblItemConfirmadoAtual.Text = FormaterUtils.FormatNumber(itemConfirmado, 2, 0, true);
                lblItemDevolvidoAtual.Text = FormaterUtils.FormatNumber(itemDevolvido, 2, 0, true);
                lblItemTotalAtual.Text = FormaterUtils.FormatNumber(itemConfirmado + itemDevolvido, 2, 0, true);
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }

        #endregion

        #region gridVisaoGeral

        /// <summary>
        /// Restricts the overview grid to items of one operation. It matches both the operation Id
        /// and its company Id.
        /// </summary>
        private void gridVisaoGeral_PrepareGridFilters()
        {
            var entityInstance = new CondicionalItemControleVW();

            CondicionalVO condicionalVO = null;

            // When no operation is held yet, it is looked up by the keys taken from
            // hiddenCondicionalPrimaryKey. The stateless value is formatted as a string,
            // decrypted, and turned into key criteria. The projection asks only for Id and
            // Empresa.Id, which are the two fields the filters below need.
            if (Condicional == null)
            {
                condicionalVO = new CondicionalVO();

                condicionalVO = EntityUtils.GetEntityByCriteria<CondicionalVO>(condicionalVO,
                                                                               ExpressionList.New(
                                                                                   () => condicionalVO.Id,
                                                                                   () => condicionalVO.Empresa.Id),
                                                                               DetachedCriteria.NewFromKeys(
                                                                                   condicionalVO,
                                                                                   EncryptUtils.Decrypt(
                                                                                       FormaterUtils.FormatString(
                                                                                           hiddenCondicionalPrimaryKey
                                                                                               .StatelessValue))));
            }
            else
            {
                condicionalVO = Condicional;
            }

            // Stores the loaded operation back into Condicional only when it was null, so a value
            // already held is never replaced. Later code reading Condicional then sees the same
            // operation the grid is filtered by.
            Condicional = Condicional ?? condicionalVO;

            gridVisaoGeral.AddPreFilter(() => entityInstance.Condicional.Id, condicionalVO.Id);
            gridVisaoGeral.AddPreFilter(() => entityInstance.Condicional.Empresa.Id, condicionalVO.Empresa.Id);
        }

        /// <summary>
        /// Sets up the grid and its columns. The columns bound to the whole row object (() =&gt;
        /// entityInstance) get the full CondicionalItemControleVW in their renderer, which lets
        /// them combine several fields.
        /// </summary>
        private void gridVisaoGeral_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new CondicionalItemControleVW();

            // The store loads automatically, and pagination is off, so all items of the operation
            // are fetched and shown at once.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;

            // The entity instance and its type tell the search which view to query. The same
            // instance is used in the column expressions below.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // This is the status column, drawn by BulletCondicionalItem. It is fixed and not
            // sortable, unlike the other columns bound to the whole row.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance,
                                   new ColumnMetaData
                                   {
                                       Header = "Confirmado",
                                       Fixed = true,
                                       Width = 90,
                                       Renderer = new DelegateRenderer<CondicionalItemControleVW>(BulletCondicionalItem),
                                       Alignment = Alignment.Center,
                                       Sortable = false
                                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.CodProdutoEmbalagem,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Cod. Produto",
                                       Width = 100,
                                       Renderer = new IntegerRenderer(),
                                       Alignment = Alignment.Left
                                   });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Descricao,
                                   new ColumnMetaData
                                   {
                                       Header = "Descrição",
                                       Width = 400
                                   });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.ValorUnitarioLiquido,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Vlr Unitário",
                                       Width = 100,
                                       Renderer = new DoubleRenderer(),
                                       Alignment = Alignment.Left
                                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Quantidade,
                                   new ColumnMetaData()
                                   {
                                       Sortable = true,
                                       Header = "Qtde Total",
                                       Width = 100,
                                       Renderer = new DoubleRenderer(),
                                       Alignment = Alignment.Left
                                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.QuantidadeDevolvida,
                                   new ColumnMetaData()
                                   {
                                       Sortable = true,
                                       Header = "Qtde Devolvida",
                                       Width = 110,
                                       Renderer = new DoubleRenderer(),
                                       Alignment = Alignment.Left
                                   });

            // Value returned = net unit value × returned quantity, shown with the pattern
            // "0.00##". For example, 12.50 × 2 = 25.00. The product is computed in the properties'
            // own types and then cast to decimal?.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                        () => entityInstance,
                                        new ColumnMetaData()
                                        {
                                            Sortable = true,
                                            Header = "Vlr Devolvido",
                                            Width = 110,
                                            Renderer = new DelegateRenderer(obj =>
                                            {
                                                CondicionalItemControleVW instance = (CondicionalItemControleVW)obj;

                                                // The cast applies to the finished product, not to
                                                // each operand.
                                                return new DecimalFlexRenderer("0.00##", (decimal?)
                                                    (instance.ValorUnitarioLiquido * instance.QuantidadeDevolvida));

                                            }),
                                            Alignment = Alignment.Left
                                        });


            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.QuantidadeConfirmada,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Qtde Confirmada",
                                       Width = 120,
                                       Renderer = new DoubleRenderer(),
                                       Alignment = Alignment.Left
                                   });

            // Value confirmed = net unit value × confirmed quantity. For example, 12.50 × 3 =
            // 37.50.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Vlr Confirmado",
                                       Width = 110,
                                       Renderer = new DelegateRenderer(obj =>
                                       {
                                           CondicionalItemControleVW instance = (CondicionalItemControleVW)obj;

                                           return new DecimalFlexRenderer("0.00##",
                                               (decimal?)
                                                   (instance.ValorUnitarioLiquido *
                                                    instance.QuantidadeConfirmada));

                                       }),
                                       Alignment = Alignment.Left
                                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.QuantidadeRestante,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Qtde Restante",
                                       Width = 120,
                                       Renderer = new DoubleRenderer(),
                                       Alignment = Alignment.Left
                                   });

            // Operation value = net unit value × (confirmed + returned). For example, 10.00 × (3 +
            // 2) = 50.00. This is the value already handled, as opposed to ValorTotal in the next
            // column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Vlr Operação",
                                       Width = 110,
                                       Renderer = new DelegateRenderer(obj =>
                                       {
                                           CondicionalItemControleVW instance = (CondicionalItemControleVW)obj;

                                           return new DecimalFlexRenderer("0.00##",
                                               (decimal?)
                                                   (instance.ValorUnitarioLiquido *
                                                    (instance.QuantidadeConfirmada + instance.QuantidadeDevolvida)));

                                       }),
                                       Alignment = Alignment.Left
                                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.ValorTotal,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Vlr Total",
                                       Width = 100,
                                       Renderer = new DoubleRenderer(),
                                       Alignment = Alignment.Left
                                   });

        }

        /// <summary>
        /// Picks the status icon for an item by comparing its total quantity with confirmed plus
        /// returned. The order of the checks decides the result. It is static and takes the row
        /// directly, which is the form DelegateRenderer&lt;CondicionalItemControleVW&gt; is given
        /// above.
        /// </summary>
        public static ImageRenderer BulletCondicionalItem(CondicionalItemControleVW entityInstance)
        {
            // Nothing confirmed or returned gives red. This is checked first, so an item with
            // Quantidade 0 and nothing handled is red, not green.
            if (entityInstance.QuantidadeConfirmada + entityInstance.QuantidadeDevolvida == 0)
            {
                return new ImageRenderer
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                };
            }
            // Fully handled gives green. For example, Quantidade 5 with 3 confirmed and 2
            // returned.
            if (entityInstance.Quantidade ==
                             (entityInstance.QuantidadeConfirmada + entityInstance.QuantidadeDevolvida))
            {
                return new ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                };
            }
            // Partly handled gives blue. For example, Quantidade 5 with 2 confirmed and 1 returned
            // gives 3 < 5.
            if (entityInstance.Quantidade >
                (entityInstance.QuantidadeConfirmada + entityInstance.QuantidadeDevolvida))
                return new ImageRenderer
                {
                    ImageClass = "css-class-icon-BlueCircle",
                    Renderer = new EmptyRenderer(),
                };

            // Reached only when confirmed plus returned is greater than Quantidade, for example 4
            // + 2 = 6 against 5, which is also shown red.
            return new ImageRenderer
            {
                ImageClass = "css-class-icon-RedCircle",
                Renderer = new EmptyRenderer()
            };
        }

        #endregion
    }
}
