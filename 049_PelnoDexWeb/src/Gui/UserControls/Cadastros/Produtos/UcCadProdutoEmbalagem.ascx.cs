/*
 * Lets the user edit a product's packaging rows (embalagens) in a grid whose rows stay serialized
 * on the page until the product is saved. Page_Load wires the grid's events. LoadGrid sets up the
 * columns, the form bindings and the list of properties to persist. BeforeAddGrid adjusts each row
 * as it enters the grid: it sets the default taxable flag, derives Fator from QtdeEmbalagem and
 * rejects a duplicate EAN. SaveEntity later writes every row through the product's entity manager,
 * creates initial stock for each one and points the product at the row flagged as taxable.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using log4net;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using Renderer = PelnoDex.Web.UI.Rendering.Renderer;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    /// <summary>
    /// Grid control for ProdutoEmbalagemVO rows whose father entity is a ProdutoVO. It has two
    /// modes: it works on in-memory serialized rows while the product has no key, and on stored
    /// rows once the product exists.
    /// </summary>
    public class UcCadProdutoEmbalagem : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Routes the base class's grid operations to the grid inside the paginated wrapper, so
        /// selection, updates and reloads all act on that inner grid.
        /// </summary>
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return EntityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        public UcCadGridUnpersistentPaginated EntityDependenciesGrid;

        protected PButton btnTributavel;
        protected PPanel pnUnidadeMedida;

        public PTextBox txtDescricao;
        protected CompositeField cpfUnidadeMedida;
        public PEntitySearchField txtProdutoUnidade;
        protected PTextBox txtProdutoUnidadeDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtRegraTributaria;
        protected PTextBox txtRegraTributariaDescricao;
        protected CompositeField cpfEAN;
        protected PTextBox txtEAN;
        protected PLinkButton linkGeraNovoEAN;
        protected PTriggerField txtQtdeEmbalagem;
        protected PTextBox txtPrecoCompra;
        protected PTextBox txtComissao;
        protected PTextBox txtZeDeliveryProdutoId;
        protected PCheckBox chkEstoqueFracionado;
        protected PCheckBox chkControlaDataVencimento;
        protected PCheckBox chkIgnoraEanImportacao;
        protected PCheckBox chkDecomposicao;
        protected PCheckBox chkAdicional;
        protected PCheckBox chkFichaIndividual;
        protected PCheckBox chkInativo;
        protected PWindow winFator;
        protected PPanel PPanel1;
        protected PTextBox txtFator;
        protected PFormButton btnCalcularQtdeEmbalagem;

        /// <summary>
        /// Builds the query filter that loads only the packagings whose Produto.Id equals the
        /// father product's Id. The new entity is just the target of the expression. The cast
        /// throws if the father is not a ProdutoVO.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            ProdutoEmbalagemVO entity = new ProdutoEmbalagemVO();
            return EntityUtils.GetCriteria(() => entity.Produto.Id == ((ProdutoVO)fatherEntity).Id);
        }

        /// <summary>
        /// Calls the base load first and then attaches the grid and button handlers. Rows are
        /// fetched 200 per page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            EntityDependenciesGrid.OnValidateFormFields += EntityDependenciesGrid_OnValidateFormFields;
            EntityDependenciesGrid.BeforeAddGrid += EntityDependenciesGrid_BeforeAddGrid;

            EntityDependenciesGrid.AfterConfirmClick += EntityDependenciesGrid_AfterConfirmClick;
            EntityDependenciesGrid.BeforeExcluirClick += EntityDependenciesGrid_BeforeExcluirClick;
            EntityDependenciesGrid.EntityGridUnpersistent.BeforeLoadEntity += EntityDependenciesGrid_BeforeLoadEntity;
            EntityDependenciesGrid.EntityGridUnpersistent.PageSize = 200;

            this.btnCalcularQtdeEmbalagem.DirectClick += BtnCalcularQtdeEmbalagem_Click;

            this.linkGeraNovoEAN.DirectClick += this.LinkGeraNovoEAN_DirectClick;
        }

        #region BtnTributavel_Click()
        /// <summary>
        /// Marks the selected grid row as the product's single taxable packaging. If serialized
        /// rows are present, it rewrites their IsTributavel flags in memory; otherwise it saves the
        /// link on the stored product at once.
        /// </summary>
        public void BtnTributavel_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                int selectedIndex = this.GetSelectedIndex;

                // A negative index means no row is selected, so the method stops with a message
                // before it reads the selection model.
                if (selectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma embalagem.");
                }

                var selection = this.EntityGridUnpersistent.GridPanel.SelectionModel[0] as RowSelectionModel;

                var id = selection.SelectedRow.RecordID.ToString();

                var count = this.EntitySerializedCollection.Count;

                // In-memory path: every row is set to false and only the row at selectedIndex is
                // set to true. For example, with three rows and index 1 the flags become false,
                // true, false. This assumes the grid's row order matches the order of
                // EntitySerializedCollection.
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        var serializedEntity = EntitySerializedCollection[i];

                        var item = serializedEntity.EntitySerializableObjectDeserialize<ProdutoEmbalagemVO>();

                        item.IsTributavel = false;

                        if (i == selectedIndex)
                        {
                            item.IsTributavel = true;
                        }

                        this.EntityGridUnpersistent.UpdateGrid(serializedEntity.PrimaryKey, item);
                    }
                }
                else
                {
                    // Stored path: both entities are built from keys alone, the row's RecordID and
                    // the father's serialized key, and nothing is queried. Only the
                    // ProdutoEmbalagemTributavel expression is passed to the save, so only that
                    // link is written.
                    var produtoEmbalagem = new ProdutoEmbalagemVO();

                    produtoEmbalagem.SetPrimaryKey(id);

                    produtoEmbalagem.MakeLoaded();

                    var produto = new ProdutoVO();

                    produto.SetPrimaryKey(this.FatherEntityKeyValuesSerialized);

                    produto.MakeLoaded();

                    produto.ProdutoEmbalagemTributavel = produtoEmbalagem;

                    produto.SaveSingleOperation(() => produto.ProdutoEmbalagemTributavel);

                    // Reloads the grid so the green check in the Código column moves to the newly
                    // chosen row.
                    this.EntityGridUnpersistent.GridPanel.Reload();
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }
        #endregion

        /// <summary>
        /// Runs as each row loads. It sets IsTributavel when the row's Tributavel value equals its
        /// own Id, so the flag reflects the product's stored link. It only ever sets the flag to
        /// true and never clears it.
        /// </summary>
        private void EntityDependenciesGrid_BeforeLoadEntity(IEntity fatherEntity, IEntity entity)
        {
            try
            {
                ProdutoEmbalagemVO prodEmbalagemVo = (ProdutoEmbalagemVO)entity;

                if (prodEmbalagemVo.Tributavel == prodEmbalagemVo.Id)
                {
                    prodEmbalagemVo.IsTributavel = true;
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Prepares a row just before it is added to or updated in the grid. Any exception is shown
        /// to the user as an application error.
        /// </summary>
        private void EntityDependenciesGrid_BeforeAddGrid(IEntity obj, string id)
        {
            try
            {
                var produtoEmbalagem = (ProdutoEmbalagemVO)obj;
                
                ProdutoVO produto = null;

                // For a product that already has a key, this fetches only its
                // ProdutoEmbalagemTributavel.Id. For a new product, produto stays null and
                // HasEmbalagemTributavel looks at the serialized rows instead.
                if (!StringUtils.IsEmpty(this.FatherEntityKeyValuesSerialized))
                {
                    var produtoChave = new ProdutoVO();

                    produtoChave.SetPrimaryKey(this.FatherEntityKeyValuesSerialized);

                    produto = new ProdutoVO();

                    produto = produto.GetEntityByCriteria(ExpressionList.New(() => produto.ProdutoEmbalagemTributavel.Id), DetachedCriteria.New(() => produto.Id == produtoChave.Id));
                }

                // When no taxable packaging exists yet, this row becomes the taxable one, so the
                // first packaging of a product is taxable by default.
                if (HasEmbalagemTributavel(produto) == false)
                {
                    produtoEmbalagem.IsTributavel = true;
                }

                // A decomposition row gets Fator = 1 / QtdeEmbalagem × 100, rounded to 4 places;
                // for example, 12 gives 8.3333. Any other row gets 100. A zero quantity would fail
                // in this division.
                if (produtoEmbalagem.IsDecomposicao)
                {
                    produtoEmbalagem.Fator = MathUtils.RoundD(1 / produtoEmbalagem.QtdeEmbalagem * 100, 4);
                }
                else
                {
                    produtoEmbalagem.Fator = 100;
                }
                
                // Checks that the EAN typed in txtEAN is unique across all packagings of every
                // product. When the row is being edited, its own Id is excluded from the count.
                ProdutoEmbalagemVO produtoEmbalagemEanExistente = new ProdutoEmbalagemVO();

                DetachedCriteria criteria = DetachedCriteria.New(() => produtoEmbalagemEanExistente.Ean == txtEAN.Text);

                if (produtoEmbalagem.Id != null)
                {
                    criteria.Add(() => produtoEmbalagemEanExistente.Id != produtoEmbalagem.Id);
                }

                int count = EntityUtils.Count(produtoEmbalagemEanExistente, ExpressionList.New(() => produtoEmbalagemEanExistente.Id), criteria);

                if (count > 0)
                {
                    throw new Exception(string.Format("Já existe uma embalagem com o mesmo EAN[{0}].", txtEAN.Text));
                }

                // When editing a stored row, this re-reads its product's taxable link. If the link
                // points at this row, IsTributavel is forced back to true so that editing the row
                // does not clear the taxable flag.
                if (produtoEmbalagem.Id != null)
                {
                    produtoEmbalagemEanExistente = new ProdutoEmbalagemVO();

                    produtoEmbalagemEanExistente = produtoEmbalagemEanExistente.GetEntityByCriteria(ExpressionList.New(() => produtoEmbalagemEanExistente.Produto.ProdutoEmbalagemTributavel.Id), DetachedCriteria.New(() => produtoEmbalagemEanExistente.Id == produtoEmbalagem.Id));

                    if (produtoEmbalagemEanExistente?.Produto?.ProdutoEmbalagemTributavel != null &&
                        produtoEmbalagemEanExistente?.Produto?.ProdutoEmbalagemTributavel?.Id == produtoEmbalagem.Id)
                    {
                        produtoEmbalagem.IsTributavel = true;
                    }
                }
                
                // An empty id is stored as null rather than as an empty string.
                if (StringUtils.IsEmpty(produtoEmbalagem.ZeDeliveryProdutoId))
                {
                    produtoEmbalagem.ZeDeliveryProdutoId = null;
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }
        
        /// <summary>
        /// Reports whether the product already has a taxable packaging. For a product without a key
        /// it counts the flagged serialized rows. For a stored product it checks only the link on
        /// the produto it is passed. A null produto, or an empty row collection, returns false.
        /// </summary>
        public bool HasEmbalagemTributavel(ProdutoVO produto = null)
        {
            if (StringUtils.IsEmpty(this.FatherEntityKeyValuesSerialized))
            {
                var count = this.EntitySerializedCollection.Count;

                if (count > 0)
                {
                    var list = this.EntitySerializedCollection.EntitySerializableObjectCollectionDeserialize<ProdutoEmbalagemVO>();

                    int tributavel = list.Count(x => x.IsTributavel);

                    if (tributavel == 0)
                    {
                        return false;
                    }

                    if (tributavel > 0)
                    {
                        return true;
                    }
                }
            }
            else 
            {
                if (produto != null)
                {
                    if (produto.ProdutoEmbalagemTributavel != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the factor window with Fator already worked out from the current quantity. The
        /// window's fields are cleared first. With decomposition checked, a quantity of 6 shows
        /// 16.6667; otherwise the factor shows 100. A zero or empty quantity makes the division
        /// throw, and the error is shown to the user.
        /// </summary>
        public void BtnExibirCalculoFator_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(this.winFator);

                decimal qtdeEmbalagem = this.txtQtdeEmbalagem.GetDecimalValue();

                txtFator.SetTextValue(MathUtils.RoundD(1 / qtdeEmbalagem * 100, 4), false);

                if (this.chkDecomposicao.Checked)
                {
                    txtFator.SetTextValue(MathUtils.RoundD((1 / qtdeEmbalagem) * 100, 4), false);
                }
                else
                {
                    txtFator.SetTextValue(100, false);
                }

                this.winFator.Show();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Does the reverse of the factor formula: QtdeEmbalagem = 1 / (Fator / 100), rounded to 4
        /// places. For example, Fator 25 gives 4 and Fator 100 gives 1. The window then closes and
        /// focus returns to the quantity field. A zero factor throws, and the error is shown
        /// instead.
        /// </summary>
        private void BtnCalcularQtdeEmbalagem_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                decimal qtdeEmbalagem = MathUtils.RoundD(1 / (this.txtFator.GetDecimalValue() / 100), 4);

                txtQtdeEmbalagem.SetTextValue(qtdeEmbalagem);

                this.winFator.Hide();

                this.txtQtdeEmbalagem.Focus();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Configures the grid: the father and entity types, the columns with their bound edit
        /// controls, the lookup fields, the extra loaded properties, the sort order and the
        /// visibility rules that depend on the user.
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            ProdutoEmbalagemVO entity = new ProdutoEmbalagemVO();

            args.Configure.FatherEntityInstance = new ProdutoVO();

            args.Configure.HasColumnModel = true;

            args.Configure.IsLockingGridView = true;

            // Ties each row to its product through the Produto property. SaveEntity persists rows
            // only when this father column is a BelongsToAttribute.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Produto);

            args.Configure.Title = "Embalagens";

            args.Configure.EntityInstance = entity;

            // These are the only properties that em.Save writes in SaveEntity. A property that is
            // bound to a control but missing from this list is not persisted.
            EntityDependenciesGrid.ExpressionListToSave =
                ExpressionList.NewArray(() => entity.Descricao,
                                        () => entity.ProdutoUnidade,
                                        () => entity.Ean,
                                        () => entity.QtdeEmbalagem,
                                        () => entity.Fator,
                                        () => entity.PrecoCompra,
                                        () => entity.IsEstoqueFracionado,
                                        () => entity.IsControlaDataVencimento,
                                        () => entity.IsDecomposicao,
                                        () => entity.IsAdicional,
                                        () => entity.IsFichaIndividual,
                                        () => entity.IsTributavel,
                                        () => entity.IsInativo,
                                        () => entity.RegraTributaria,
                                        () => entity.IsIgnoraEanImportacao,
                                        () => entity.Comissao,
                                        () => entity.ZeDeliveryProdutoId,
                                        () => entity.Produto);

            // Shows the Id. The taxable row gets a green check image placed to the left of its Id.
            args.Configure.AddColumn(() => entity, new ColumnMetaData()
            {
                Header = "Código",
                Width = 80,
                Renderer = new ConditionalRenderer(
                            new ImageRenderer()
                            {
                                Float = PelnoDex.Web.UI.Enum.FloatEnum.Left,
                                ImageClass = "css-class-icon-GreenCheck",
                                Renderer = new DelegateTextRenderer(x => ((ProdutoEmbalagemVO)x).Id.FormatInteger())
                            },
                            new DelegateTextRenderer(x => ((ProdutoEmbalagemVO)x).Id.FormatInteger()),
                                x => ((ProdutoEmbalagemVO)x).IsTributavel == true)
            });

            args.Configure.AddColumn(() => entity.Descricao, new ColumnMetaData()
            {
                Width = 350,
                Renderer = new Renderer()
            }, txtDescricao);

            args.Configure.AddColumn(() => entity.ProdutoUnidade.Sigla, new ColumnMetaData()
            {
                Width = 50,
                Renderer = new Renderer(),
            }, txtProdutoUnidadeDescricao);

            args.Configure.AddColumn(() => entity.Ean, new ColumnMetaData()
            {
                Width = 100,
                Renderer = new Renderer(),
            }, txtEAN);

            args.Configure.AddColumn(() => entity.QtdeEmbalagem, new ColumnMetaData()
            {
                Width = 80,
                Header = "Qtd Emb.",
                Renderer = new DecimalOrIntegerRenderer(),
            }, this.txtQtdeEmbalagem);

            args.Configure.AddColumn(() => entity.Fator, new ColumnMetaData()
            {
                Width = 60,
                Renderer = new DecimalFlexRenderer()
            }, this.txtFator);

            args.Configure.AddColumn(() => entity.PrecoCompra, new ColumnMetaData()
            {
                Width = 100,
                Renderer = new DoubleRenderer(),
            }, txtPrecoCompra);

            args.Configure.AddColumn(() => entity.Comissao, new ColumnMetaData()
            {
                Width = 80,
                Renderer = new DoubleRenderer(),
            }, txtComissao);

            // Shows the tax rule as "Id - Descricao", or an empty text when the row has none. It
            // depends on both properties being loaded through ExtraExpressions.
            args.Configure.AddColumn(() => entity, new ColumnMetaData()
            {
                Header = "Regra Tributária",
                Width = 150,
                Renderer = new DelegateTextRenderer(x =>
                {
                    ProdutoEmbalagemVO produtoEmbalagem = (ProdutoEmbalagemVO)x;

                    if (produtoEmbalagem.RegraTributaria != null)
                    {
                        return string.Format("{0} - {1}", produtoEmbalagem.RegraTributaria.Id, produtoEmbalagem.RegraTributaria.Descricao);
                    }
                    else
                    {
                        return "";
                    }
                })
                {
                    FontSize = 11
                }
            }, txtRegraTributariaDescricao);

            args.Configure.AddColumn(() => entity.IsEstoqueFracionado, new ColumnMetaData()
            {
                Width = 80,
                Header = "Fracionado",
                Renderer = new BooleanRendererPtBr()
            });

            // The column stays configured but hidden, so it is not shown in the grid.
            args.Configure.AddColumn(() => entity.IsControlaDataVencimento, new ColumnMetaData()
            {
                Hidden = true,
            });

            args.Configure.AddColumn(() => entity.IsDecomposicao, new ColumnMetaData()
            {
                Width = 100,
                Header = "Decomposição",
                Renderer = new BooleanRendererPtBr()
            });

            args.Configure.AddColumn(() => entity.IsAdicional, new ColumnMetaData()
            {
                Width = 80,
                Header = "Adicional?",
                Renderer = new BooleanRendererPtBr()
            });

            args.Configure.AddColumn(() => entity.IsFichaIndividual, new ColumnMetaData()
            {
                Width = 100,
                Header = "Ficha Individual?",
                Renderer = new BooleanRendererPtBr()
            });

            args.Configure.AddColumn(() => entity.IsTributavel, new ColumnMetaData()
            {
                Width = 80,
                Header = "Tributável?",
                Renderer = new BooleanRendererPtBr()
            });

            args.Configure.AddColumn(() => entity.IsInativo, new ColumnMetaData()
            {
                Width = 50,
                Renderer = new BooleanRendererPtBr()
            });

            // Each lookup field stores the related entity in the row, shows that entity's
            // description in its companion text box and opens the given lookup page from its
            // trigger or a special key.
            txtProdutoUnidade.SetDataColumn(() => entity.ProdutoUnidade);
            txtProdutoUnidade.DefaultTextControl = txtProdutoUnidadeDescricao;
            txtProdutoUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            txtProdutoUnidade.TriggerFieldConsultaClick();
            txtProdutoUnidade.TriggerFieldConsultaSpecialKey();

            // Same setup as the unit lookup, applied to the tax rule.
            txtRegraTributaria.SetDataColumn(() => entity.RegraTributaria);
            txtRegraTributaria.DefaultTextControl = txtRegraTributariaDescricao;
            txtRegraTributaria.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            txtRegraTributaria.TriggerFieldConsultaClick();
            txtRegraTributaria.TriggerFieldConsultaSpecialKey();

            // Binds the check boxes and the id text box directly to row properties, without adding
            // grid columns for them.
            chkEstoqueFracionado.SetDataColumn(() => entity.IsEstoqueFracionado);
            chkControlaDataVencimento.SetDataColumn(() => entity.IsControlaDataVencimento);
            chkIgnoraEanImportacao.SetDataColumn(() => entity.IsIgnoraEanImportacao);
            chkDecomposicao.SetDataColumn(() => entity.IsDecomposicao);
            chkAdicional.SetDataColumn(() => entity.IsAdicional);
            chkFichaIndividual.SetDataColumn(() => entity.IsFichaIndividual);
            chkInativo.SetDataColumn(() => entity.IsInativo);
            txtZeDeliveryProdutoId.SetDataColumn(() => entity.ZeDeliveryProdutoId);

            // Loads properties that no visible column requests but that are still needed: by the
            // tax rule renderer, by the Tributavel comparison in BeforeLoadEntity, and by the form
            // bindings above.
            args.Configure.ExtraExpressions.AddRange(
                ExpressionList.New(
                    () => entity.RegraTributaria.Id,
                    () => entity.RegraTributaria.Descricao,
                    () => entity.Tributavel,
                    () => entity.IsIgnoraEanImportacao,
                    () => entity.ZeDeliveryProdutoId
                )
            );  

            // Sorts rows by Tributavel descending and then by Id descending, so within equal
            // Tributavel values the higher Ids come first.
            args.Configure.Order = OrderByDesc.NewList(() => entity.Tributavel, () => entity.Id);

            // The purchase price field is locked when the logged-in user's stock preference does
            // not allow price formation for the logged company.
            UsuarioVO usuarioLogado = this.Page.GetUsuarioLogado();

            if (!PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(this.Page.GetEmpresaLogada(), usuarioLogado))
            {
                txtPrecoCompra.Disabled = true;
            }

            // The extra product id field is shown only when the logged company has the matching
            // module.
            if (ModuloBusiness.HasModuloZeDelivery(this.Page.GetEmpresaLogada()))
            {
                this.txtZeDeliveryProdutoId.Hidden = false;
            }
        }

        /// <summary>
        /// Validates the form before a row is confirmed. An invalid EAN cancels the action through
        /// args.IsCanceled but does not return, so the checks below still run. A zero quantity or
        /// an empty description throws instead, which stops the remaining checks.
        /// </summary>
        private void EntityDependenciesGrid_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            if (!ValidatorHelper.ValidarEan(this.txtEAN.Text))
            {
                ControlUtils.ShowNotificationError("EAN inválido.");
                args.IsCanceled = true;
                this.txtEAN.Focus();
            }

            if (this.txtQtdeEmbalagem.GetDecimalValue() == 0)
            {
                this.txtQtdeEmbalagem.Focus();
                throw new Exception("A quantidade embalagem não pode ser 0.");
            }

            if (StringUtils.IsEmpty(this.txtDescricao.Text))
            {
                this.txtDescricao.Focus();
                throw new Exception("A descrição da embalagem não pode ser vazia.");
            }
        }

        /// <summary>
        /// Fills the EAN box with a newly generated code and checks it again. If that check fails,
        /// a notification appears but the generated value stays in the box.
        /// </summary>
        protected void LinkGeraNovoEAN_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                this.txtEAN.Text = EanUtils.GerarNovoEanValido();

                if (!ValidatorHelper.ValidarEan(this.txtEAN.Text))
                {
                    ControlUtils.ShowNotificationError("EAN inválido");
                    this.txtEAN.Focus();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void EntityDependenciesGrid_AfterConfirmClick(CadGridUnpersistentButtonEventArgs args)
        {
            try
            {
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Before a packaging is deleted, this deletes the ProdutoEstoqueInicialVO rows that
        /// reference it, using the same entity manager. A failure is shown in a message box and not
        /// rethrown.
        /// </summary>
        private void EntityDependenciesGrid_BeforeExcluirClick(IEntityManager em, IEntity entity)
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagem = (ProdutoEmbalagemVO)entity;

                ProdutoEstoqueInicialVO produtoEstoqueInicial = new ProdutoEstoqueInicialVO();

                em.Delete(produtoEstoqueInicial,
                          DetachedCriteria.New(() => produtoEstoqueInicial.ProdutoEmbalagem.Id == produtoEmbalagem.Id)
                );  
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Persists every grid row for the given product through em and returns the rows. It saves
        /// nothing and returns null unless the father column is a BelongsToAttribute. A null father
        /// throws before any work is done.
        /// </summary>
        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, Boolean deleteAll = false)
        {
            var produto = (ProdutoVO)fatherEntity;

            if (produto == null)
            {
                throw new Exception("Produto não carregado.");
            }

            if (this.EntityDependenciesGrid.EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
            {
                List<PelnoDexEntity> entitySerializedList = this.GetEntityList();

                foreach (ProdutoEmbalagemVO produtoEmbalagem in entitySerializedList)
                {
                    // With deleteAll set, each row is marked unloaded before it is saved.
                    if (deleteAll)
                    {
                        produtoEmbalagem.MakeUnloaded();
                    }

                    // An inactive product forces every packaging to inactive. An active product
                    // leaves each row's own IsInativo flag unchanged.
                    if (!produto.Ativo)
                    {
                        produtoEmbalagem.IsInativo = true;
                    }

                    // Repeats the EAN uniqueness check through em against stored packagings, using
                    // the row's own Ean and excluding the row itself. This exception is not caught
                    // here, so it ends the whole save.
                    ProdutoEmbalagemVO produtoEmbalagemEanExistente = new ProdutoEmbalagemVO();

                    DetachedCriteria criteria = DetachedCriteria.New(() => produtoEmbalagemEanExistente.Ean == produtoEmbalagem.Ean);

                    if (produtoEmbalagem.Id != null)
                    {
                        criteria.Add(() => produtoEmbalagemEanExistente.Id != produtoEmbalagem.Id);
                    }

                    int count = em.Count(em.Query(produtoEmbalagemEanExistente, ExpressionList.New(() => produtoEmbalagemEanExistente.Id), criteria));

                    if (count > 0)
                    {
                        throw new Exception(string.Format("Já existe uma embalagem com o mesmo EAN[{0}].", produtoEmbalagem.Ean));
                    }

                    // Sets the father link before saving, so new rows reference the product.
                    produtoEmbalagem.Produto = produto;

                    // If ExpressionListToSave is null or empty, the row is not saved, but initial
                    // stock is still registered for it.
                    if (this.EntityDependenciesGrid.ExpressionListToSave?.Count > 0)
                    {
                        em.Save(produtoEmbalagem, this.EntityDependenciesGrid.ExpressionListToSave.ToArray());
                    }

                    // Registers initial stock for each packaging inside the same entity manager.
                    EstoqueBusiness.CadastrarEstoqueInicial(em, produtoEmbalagem);
                }
                
                /* Identifica embalagem tributável e associa ao prduto, para exibição no GRID de produtos */
                foreach (PelnoDexEntity entity in entitySerializedList)
                {
                    // Second pass: each row flagged IsTributavel is linked to the product and
                    // saved. If several rows are flagged, the last one in the list is the link
                    // that remains. If none is flagged, the product's existing link is left as it
                    // was.
                    ProdutoEmbalagemVO produtoEmbalagem = (ProdutoEmbalagemVO)(entity);

                    if (produtoEmbalagem.IsTributavel == true)
                    {
                        produto.ProdutoEmbalagemTributavel = produtoEmbalagem;

                        em.Save(produto, () => produto.ProdutoEmbalagemTributavel);
                    }
                }

                // Returns the deserialized rows that were saved, with their Produto now set.
                return entitySerializedList;
            }
            else
            {
                return null;
            }
        }
    }
}
