using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Collections.Generic;
using Veltatec.Data.Utils;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.Util;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Restaurante
{
    public class UcCadProdutoAdicionalCategoriaItem : PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBaseControl
    {
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistentPaginated EntityDependenciesGrid;
        protected Ext.Net.CompositeField compositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoAdicional;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoAdicionalDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsInativo;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return EntityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            EntityDependenciesGrid.BeforeAddGrid += EntityDependenciesGrid_BeforeAddGrid;
        }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> GetExpressions(IEntity fatherEntity)
        {
            ProdutoAdicionalCategoriaItemVO entity = new ProdutoAdicionalCategoriaItemVO();
            var expressions = ExpressionList.NewList
                                            (
                                                () => entity.Id,
                                                () => entity.ProdutoAdicional.Descricao,
                                                () => entity.ProdutoAdicional.QtdeEmbalagem,
                                                () => entity.ProdutoAdicionalCategoria.Id,
                                                () => entity.ProdutoAdicionalCategoria.Descricao,
                                                () => entity.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                                () => entity.ProdutoAdicional.ProdutoEmbalagemBase.Descricao,
                                                () => entity.ProdutoAdicional.ProdutoEmbalagemBase.ProdutoUnidade.Sigla,
                                                () => entity.ProdutoAdicional.IsAdicional,
                                                () => entity.ProdutoAdicional.PrecoAdicional,
                                                () => entity.ProdutoAdicional.IsRemovedor,
                                                () => entity.ProdutoAdicional.DescontoRemovedor,
                                                () => entity.ProdutoAdicional.IsModificador,
                                                () => entity.ProdutoAdicional.PrecoModificador,
                                                () => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id,
                                                () => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Descricao,
                                                () => entity.IsInativo
                                            );
            return expressions;

        }

        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            ProdutoAdicionalCategoriaItemVO entity = new ProdutoAdicionalCategoriaItemVO();
            return EntityUtils.GetCriteria(() => entity.ProdutoAdicionalCategoria.Id == ((ProdutoAdicionalCategoriaVO)fatherEntity).Id);
        }

        private void EntityDependenciesGrid_BeforeAddGrid(IEntity entity, string id)
        {
            ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();
            ManagedEntityUtils.SetPrimaryKey(produtoAdicionalCategoria, FatherEntityKeyValuesSerialized);
            ProdutoAdicionalCategoriaItemVO produtoAdicionalCategoriaItem = (ProdutoAdicionalCategoriaItemVO)entity;
            //adicional
            ProdutoAdicionalVO produtoAdicional = new ProdutoAdicionalVO();
            produtoAdicional = this.txtProdutoAdicional.GetEntity<ProdutoAdicionalVO>(produtoAdicional.DefaultTextExpressions.ToList());

            ProdutoAdicionalCategoriaItemVO produtoAdicionalCategoriaItemExistente = new ProdutoAdicionalCategoriaItemVO();
            DetachedCriteria existCriteria = DetachedCriteria.New(() => produtoAdicionalCategoriaItemExistente.ProdutoAdicional.Id == produtoAdicional.Id,
                                                                  () => produtoAdicionalCategoriaItemExistente.ProdutoAdicionalCategoria.Id == produtoAdicionalCategoria.Id);

            //se eh edit, exclui a propria linha da comparacao
            if (produtoAdicionalCategoriaItem.Id.HasValue)
                existCriteria.Add(() => produtoAdicionalCategoriaItemExistente.Id != produtoAdicionalCategoriaItem.Id);

            int count = EntityUtils.Count<ProdutoAdicionalCategoriaItemVO>(produtoAdicionalCategoriaItemExistente, ExpressionList.New(() => produtoAdicionalCategoriaItemExistente.Id), existCriteria);
            //as linhas do grid tambem contam, mesmo as ainda nao salvas, menos a propria linha em edicao
            count += this.EntitySerializedCollection.Count(x => !x.IsDeleted && x.PrimaryKey != id && Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectDeserialize<ProdutoAdicionalCategoriaItemVO>(x).ProdutoAdicional?.Id == produtoAdicional.Id);
            if (count > 0)
                throw new Exception(string.Format("Este adicional [{0:0} - {1}] ja está sendo usado nesta categoria.", produtoAdicional.Id, produtoAdicional.DefaultText));
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            ProdutoAdicionalCategoriaItemVO entity = new ProdutoAdicionalCategoriaItemVO();
            args.Configure.FatherEntityInstance = new ProdutoAdicionalCategoriaVO();
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.ProdutoAdicionalCategoria);
            args.Configure.Title = "Adicionais";
            args.Configure.EntityInstance = entity;

            args.Configure.RowTemplate = @"
            <div class='grid-template-wrapper'>
                <div class='grid-template-box grid-template-box-produto'>
                    # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.Descricao) + @"}'] != '') { #
                        <div class='grid-template-box-produto-produto'>#: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.Descricao) + @"}'] # </div>
                    # } #             
                    # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoEmbalagemBase.Descricao) + @"}'] != '') { #
                        <div class='grid-template-box-produto-embalagem'>
                            # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoEmbalagemBase.Id) + @"}'] != '') { #
                                #: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoEmbalagemBase.Id) + @"}'] # - 
                            # } #  
                            #: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoEmbalagemBase.Descricao) + @"}'] #
                        </div>
                    # } #   
                    <div class='grid-template-box-quantidade'>#: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.QtdeEmbalagem) + @"}'] #</div>
                    # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.IsInativo) + @"}'] == 'Sim') { #
                        <div class='grid-template-box-inativo'>Inativo</div>
                    # } else { #
                        &nbsp
                    # } #
                </div>

                <div class='grid-template-box'>
                    <div class='grid-template-box-titulo grid-template-box-adicional'>Adicional</div>
                    <div class='grid-template-box-imagem'>
                        <div class='grid-template-box-valor'>Preço:</div>
                        <div class='grid-template-box-valor # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.PrecoAdicional) + @"}'] != '0,00') { # grid-template-box-adicional # } #'>#: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.PrecoAdicional) + @"}'] #</div>
                        <br />
                        <div class='grid-template-box-icons'>
                            # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.IsAdicional) + @"}'] == 'Sim') { #
                                <div class='grid-template-img-check'></div>
                                <div class='grid-template-img-uncheck-gray'></div>
                            # } else { #
                                <div class='grid-template-img-check-gray'></div>
                                <div class='grid-template-img-uncheck'></div>
                            # } #
                        </div>  
                    </div>
                </div>
                <div class='grid-template-box'>
                    <div class='grid-template-box-titulo grid-template-box-removedor'>Removedor</div>
                    <div class='grid-template-box-imagem'>
                        <div class='grid-template-box-valor'>Preço:</div>
                        <div class='grid-template-box-valor # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.DescontoRemovedor) + @"}'] != '0,00') { # grid-template-box-removedor # } #'>#: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.DescontoRemovedor) + @"}'] #</div>
                        <br />
                        <div class='grid-template-box-icons'>
                           # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.IsRemovedor) + @"}'] == 'Sim') { #
                                <div class='grid-template-img-check'></div>
                                <div class='grid-template-img-uncheck-gray'></div>
                            # } else { #
                                <div class='grid-template-img-check-gray'></div>
                                <div class='grid-template-img-uncheck'></div>
                            # } #
                        </div>  
                    </div>
                </div>
                <div class='grid-template-box'>
                    <div class='grid-template-box-titulo grid-template-box-modificador'>Modificador</div>
                    <div class='grid-template-box-imagem'>
                        <div class='grid-template-box-valor'>Preço:</div>
                        <div class='grid-template-box-valor # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.PrecoModificador) + @"}'] != '0,00') { # grid-template-box-modificador # } #'>#: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.PrecoModificador) + @"}'] #</div>
                        <br />
                        <div class='grid-template-box-icons'>
                            # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.IsModificador) + @"}'] == 'Sim') { #
                                <div class='grid-template-img-check'></div>
                                <div class='grid-template-img-uncheck-gray'></div>
                                <div class='grid-template-box-categoria'>
                                    # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id) + @"}'] != '') { #
                                        #: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id) + @"}'] # - 
                                    # } #                                  
                                    #: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador) + @"}'] # 
                                </div>
                            # } else { #
                                <div class='grid-template-img-check-gray'></div>
                                <div class='grid-template-img-uncheck'></div>
                                <div class='grid-template-box-categoria'>
                                    # if (data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id) + @"}'] != '') { #
                                        #: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id) + @"}'] # - 
                                    # } #  
                                    #: data['{" + ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador) + @"}'] #
                                </div>
                            # } #
                        </div>                
                    </div>
                </div>
            </div>
            ";
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional, new RowBodyColumnMetaData() { Header = "Embalagem" }, this.txtProdutoAdicional);
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.ProdutoEmbalagemBase.Id, new RowBodyColumnMetaData() { Header = "Embalagem Código" });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.ProdutoEmbalagemBase.Descricao, new RowBodyColumnMetaData() { Header = "Embalagem Descrição" });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.Descricao, new RowBodyColumnMetaData() { Header = "Descrição" });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.QtdeEmbalagem, new RowBodyColumnMetaData() { Header = "Qtd. Embalagem", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.IsAdicional, new RowBodyColumnMetaData() { Header = "Adicional", Renderer = new BooleanRendererPtBr() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.PrecoAdicional, new RowBodyColumnMetaData() { Header = "Preço Adicional", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.IsRemovedor, new RowBodyColumnMetaData() { Header = "Removedor", Renderer = new BooleanRendererPtBr() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.DescontoRemovedor, new RowBodyColumnMetaData() { Header = "Desconto Removedor", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.IsModificador, new RowBodyColumnMetaData() { Header = "Modificador", Renderer = new BooleanRendererPtBr() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.PrecoModificador, new RowBodyColumnMetaData() { Header = "Preço Modificador", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id, new RowBodyColumnMetaData() { Header = "Categoria Código" });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoAdicional.ProdutoAdicionalCategoriaModificador, new RowBodyColumnMetaData() { Header = "Categoria Modificador" });
            ControlUtils.AddColumn(args.Configure, () => entity.IsInativo, new RowBodyColumnMetaData() { Header = "Inativo", Renderer = new BooleanRendererPtBr() }, this.chkIsInativo);

            this.txtProdutoAdicional.DefaultTextControl = this.txtProdutoAdicionalDescricao;
            this.txtProdutoAdicional.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_ProdutoAdicional.aspx";
            ((Ext.Net.TriggerField)this.txtProdutoAdicional).DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((Ext.Net.TriggerField)this.txtProdutoAdicional).DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            ProdutoAdicionalVO produtoAdicional = new ProdutoAdicionalVO();
            this.txtProdutoAdicional.AddPreFilter(() => produtoAdicional.IsInativo, false, false);

            args.Configure.Order = OrderBy.NewList(() => entity.Id);
        }

        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            try
            {
                //Pega os pais
                ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = (ProdutoAdicionalCategoriaVO)fatherEntity;

                //Pai não carregado
                if (produtoAdicionalCategoria == null)
                    throw new Exception("Categoria não carregada.");

                if (this.EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
                {
                    //Obtem a lista do grid
                    List<PelnoDexEntity> entities = GetEntityList();

                    //Salva cada um
                    foreach (var item in entities)
                    {
                        ProdutoAdicionalCategoriaItemVO itemVO = (ProdutoAdicionalCategoriaItemVO)item;

                        //item
                        itemVO.ProdutoAdicionalCategoria = produtoAdicionalCategoria;

                        //persiste
                        em.Save(itemVO);
                    }
                    return entities;
                }
                return null;
            }
            catch
            {
                throw;
            }
        }
    }
}
