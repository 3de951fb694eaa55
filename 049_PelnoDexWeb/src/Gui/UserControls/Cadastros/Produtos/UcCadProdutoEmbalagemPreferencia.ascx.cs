/*
 * Lets the user keep, for a ProdutoVO parent, per-company preferences for its packagings
 * (ProdutoEmbalagemVO), with location and extra notes, in a grid that is not saved on its own. The
 * link to the parent runs through ProdutoEmbalagem.Produto, both in GetCriteria and in the father
 * column set in LoadGrid. Before a row enters the grid, BeforeAddGrid stamps the user and time on
 * it. When including, it also refuses a packaging and company pair that already has a record.
 * SaveEntity can first delete the parent's stored rows, then saves each grid row with the grid's
 * chosen expressions. Static helpers build the "id - text" cell text for the company and packaging
 * columns.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    public partial class UcCadProdutoEmbalagemPreferencia : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Hands back the grid held by EntityDependenciesGrid, so LoadGrid, SaveEntity and the base
        /// class all work on that one grid.
        /// </summary>
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.EntityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        /// <summary>
        /// Método que faz a criteria, onde pode ser feito filtros para a grid.
        /// </summary>
        /// <param name="fatherEntity">Pai da Entidade</param>
        /// <returns></returns>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new ProdutoEmbalagemPreferenciaVO();
            // The filter follows ProdutoEmbalagem.Produto.Id, so the grid lists the preferences of
            // every packaging of the parent product. The cast requires a ProdutoVO parent.
            return EntityUtils.GetCriteria(() => entity.ProdutoEmbalagem.Produto.Id == ((ProdutoVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.EntityDependenciesGrid.HasFatherEntity = false;
            // Attached again on every request, since ASP.NET rebuilds the page objects each time.
            this.EntityDependenciesGrid.BeforeAddGrid += EntityDependenciesGrid_BeforeAddGrid;
            this.txtLocalizacao.NextComponentFocus = this.EntityDependenciesGrid.BtnConfirmar;
        }

        private void EntityDependenciesGrid_BeforeAddGrid(IEntity obj, string id)
        {
            var produtoEmbalagemPreferencia = (ProdutoEmbalagemPreferenciaVO)obj;

            // The user and DateTime.Now (server local time) are written on every add, whatever the
            // operation, and overwrite any earlier values.
            produtoEmbalagemPreferencia.Usuario = this.Page.GetUsuarioLogado();
            produtoEmbalagemPreferencia.DataHora = DateTime.Now;

            // The duplicate check runs only for OperacaoTipoEnum.Incluir; other operations skip
            // it.
            if (this.EntityDependenciesGrid.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
            {
                var produtoEmbalagemSelecionado = new ProdutoEmbalagemVO();
                // Both lookups load only the Id of the selected entity, which is all the count
                // below needs.
                produtoEmbalagemSelecionado = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemSelecionado.Id));

                var empresaSelecionada = new EmpresaVO();
                empresaSelecionada = this.txtEmpresa.GetEntity<EmpresaVO>(ExpressionList.New(() => empresaSelecionada.Id));

                var produtoEmbalagemPreferenciaExistente = new ProdutoEmbalagemPreferenciaVO();
                // Counts ProdutoEmbalagemPreferenciaVO records matching both the packaging Id and
                // the company Id. If packaging 12 with company 3 already exists, the count is 1
                // and the add is refused; packaging 12 with company 4 gives 0 and is allowed.
                int existePreferencia = EntityUtils.Count(produtoEmbalagemPreferenciaExistente,
                                                          ExpressionList.New(() => produtoEmbalagemPreferenciaExistente.Empresa.Id),
                                                          DetachedCriteria.New(() => produtoEmbalagemPreferenciaExistente.ProdutoEmbalagem.Id == produtoEmbalagemSelecionado.Id,
                                                                               () => produtoEmbalagemPreferenciaExistente.Empresa.Id == empresaSelecionada.Id));

                if (existePreferencia > 0)
                {
                    throw new Exception("Já existe uma preferência para esta Embalagem na Empresa selecionada.");
                }
            }
        }

        /// <summary>
        /// Método que faz o encaixe da grid, toda explicação pode estar visualizando a tela de
        /// "FrmCad_GridUnpersistentBase".
        /// </summary>
        /// <param name="args">Argumentos</param>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new ProdutoEmbalagemPreferenciaVO();

            // The parent type is ProdutoVO, but the father column is the nested path
            // ProdutoEmbalagem.Produto, matching GetCriteria.
            args.Configure.FatherEntityInstance = new ProdutoVO();
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.ProdutoEmbalagem.Produto);

            args.Configure.Title = "Preferências";
            args.Configure.EntityInstance = entity;

            // Both columns bind the whole entity and get their text from EmpresaId and
            // ProdutoEmbalagemId. With no edit control passed, company and packaging are set
            // through txtEmpresa and txtProdutoEmbalagem instead.
            ControlUtils.AddColumn(args.Configure, () => entity, new RowBodyColumnMetaData { Header = "Empresa", Renderer = new DelegateTextRenderer(x => EmpresaId((ProdutoEmbalagemPreferenciaVO)x)) { FontSize = 11 } }, null);
            ControlUtils.AddColumn(args.Configure, () => entity, new RowBodyColumnMetaData { Header = "Embalagem", Renderer = new DelegateTextRenderer(x => ProdutoEmbalagemId((ProdutoEmbalagemPreferenciaVO)x)) { FontSize = 11 } }, null);
            // Localizacao and InformacoesAdicionais are the columns edited directly, through
            // txtLocalizacao and txtInformacoesAdicionais.
            ControlUtils.AddColumn(args.Configure, () => entity.Localizacao, new RowBodyColumnMetaData { Renderer = new Renderer(null) }, this.txtLocalizacao);
            ControlUtils.AddColumn(args.Configure, () => entity.InformacoesAdicionais, new RowBodyColumnMetaData { Renderer = new Renderer(null) }, this.txtInformacoesAdicionais);

            // A throwaway packaging gets a Produto whose key comes from
            // FatherEntityKeyValuesSerialized, the current parent. Its Id then feeds AddPreFilter,
            // so the packaging search is pre-filtered by that product.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem.Produto = new ProdutoVO();
            ManagedEntityUtils.SetPrimaryKey(produtoEmbalagem.Produto, this.EntityGridUnpersistent.FatherEntityKeyValuesSerialized);
            this.txtProdutoEmbalagem.SetDataColumn(() => entity.ProdutoEmbalagem);
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.Produto.Id, produtoEmbalagem.Produto.Id);

            // The company field shows its description in txtEmpresaDescricao and uses
            // FrmCad_Empresa as its lookup page, with the same shared trigger handlers.
            this.txtEmpresa.SetDataColumn(() => entity.Empresa);
            this.txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            this.txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // These extra expressions make the rows carry the Ids, ProdutoEmbalagem.Descricao and
            // Empresa.PessoaJuridica.Pessoa.NomeRazao that the two text renderers read.
            args.Configure.ExtraExpressions.AddRange(ExpressionList.New(() => entity.ProdutoEmbalagem.Id, () => entity.ProdutoEmbalagem.Descricao,
                                                                         () => entity.Empresa.Id, () => entity.Empresa.PessoaJuridica.Pessoa.NomeRazao));
        }
        /// <summary>
        /// Joins the id and text with " - "; for example 15 and "Caixa" give "15 - Caixa".
        /// </summary>
        internal static string FormataPkString(double pId, string pText)
        {
            return string.Format("{0} - {1}", pId, pText);
        }
        /// <summary>
        /// A null preference, a null company or a null Id gives an empty string. A missing
        /// PessoaJuridica or Pessoa still gives the id, as in "3 - ".
        /// </summary>
        internal static string EmpresaId(ProdutoEmbalagemPreferenciaVO pProdutoEmbalagemPreferencia)
        {
            var objEmpresa = pProdutoEmbalagemPreferencia?.Empresa;
            if (objEmpresa?.Id == null)
                return string.Empty;
            return FormataPkString(objEmpresa.Id.Value, objEmpresa.PessoaJuridica?.Pessoa?.NomeRazao ?? string.Empty);
        }

        /// <summary>
        /// Same scheme for the packaging. A null Descricao is written as empty by string.Format, so
        /// the result is "12 - ".
        /// </summary>
        internal static string ProdutoEmbalagemId(ProdutoEmbalagemPreferenciaVO pProdutoEmbalagemPreferenciaPreferencia)
        {
            var objProdutoEmbalagem = pProdutoEmbalagemPreferenciaPreferencia?.ProdutoEmbalagem;
            if (objProdutoEmbalagem?.Id == null)
                return string.Empty;
            return FormataPkString(objProdutoEmbalagem.Id.Value, objProdutoEmbalagem.Descricao);
        }

        /// <summary>
        /// Método que faz o save da entidade no banco de dados.
        /// </summary>
        /// <param name="em">Entity Manager</param>
        /// <param name="fatherEntity">Pai da Entidade</param>
        /// <returns></returns>
        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            // A missing product stops the save before anything is deleted or written.
            ProdutoVO fatherProduto = (ProdutoVO)fatherEntity;
            if (fatherProduto.IsNull())
            {
                throw new Exception("Produto não carregado.");
            }

            // Only with a BelongsToAttribute father column are rows written. Otherwise an empty
            // list comes back.
            if (this.EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
            {
                var entityList = this.GetEntityList();

                // With deleteAll, every stored record matched by GetProperCriteria for this parent
                // is removed before the loop.
                if (deleteAll)
                {
                    // The stored rows go first, so the rows marked unloaded below are inserted in their place.
                    em.Delete((IManagedEntity)this.EntityGridUnpersistent.EntityInstance, this.GetProperCriteria(fatherEntity));
                }

                // OfType skips any item that is not a ProdutoEmbalagemPreferenciaVO, instead of
                // throwing.
                foreach (var item in entityList.OfType<ProdutoEmbalagemPreferenciaVO>())
                {
                    if (deleteAll)
                    {
                        item.MakeUnloaded();
                    }

                    // Save is called only when ExpressionListToSave holds at least one expression,
                    // and those expressions are passed to it. When the list is null or empty, no
                    // row is saved.
                    if (this.EntityDependenciesGrid.ExpressionListToSave?.Count > 0)
                    {
                        em.Save(item, this.EntityDependenciesGrid.ExpressionListToSave.ToArray());
                    }
                }

                // Returns every grid row, whether or not it was saved.
                return entityList;
            }

            return new List<PelnoDexEntity>();
        }
    }
}
