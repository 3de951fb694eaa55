/*
 * Keeps the workplaces of a person in a detail grid. LoadGrid uses a PessoaFisicaTrabalhoLocalVO
 * template to bind columns and form controls. It wires three lookups (company, function,
 * profession), and all three share one window-show handler. GetCriteria limits stored rows to the
 * father's Id. SaveEntity works only when the father column is BelongsTo, and it runs in a fixed
 * order. If deletaAll is set, it first deletes every stored row for the father and then marks each
 * grid row with MakeUnloaded. Next it saves every grid row with a normalized phone and the father
 * set. Last, it deletes the rows keyed in the hidden delete field that belong to that father.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Base.Utils;
using Veltatec.Serialization;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public class UcCadPessoaFisicaTrabalhoLocal : UcPessoaGridUnpersistentBaseControl
    {
        public UcCadGridUnpersistent EntityDependenciesGrid;
        protected CompositeField cpfTrabalhoLocal;
        protected PEntitySearchField txtEmpresaTrabalhoLocal;
        protected PTextBox txtEmpresaTrabalhoLocalRazaoNome;
        protected CompositeField cpfTrabalhoProfissao;
        protected PEntitySearchField txtTrabalhoProfissao;
        protected PTextBox txtTrabalhoProfissaoNome;
        protected CompositeField cpfTrabalhoFuncao;
        protected PEntitySearchField txtTrabalhoFuncao;
        protected PTextBox txtTrabalhoFuncaoNome;
        protected PTextBox txtFone;
        protected PTextBox txtSalario;
        protected PTextBox txtRendaExtra;
        protected PTextBox txtRendaTotal;
        protected PDateBox txtDataAdmissao;
        protected PCheckBox chkIsServicoPublico;
        protected PCheckBox chkIsServidorPublico;
        protected PCheckBox chkIsConcursado;
        protected PCheckBox chkIsContratado;
        protected PTextArea txtObservacao;

        public override UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.EntityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            PessoaFisicaTrabalhoLocalVO entity = new PessoaFisicaTrabalhoLocalVO();

            // The template names the property path Pessoa.Id. The direct cast requires
            // fatherEntity to be a PessoaVO.
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id ==
                                                      ((PessoaVO)fatherEntity).Id);
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Edit-window size in pixels. This detail has the tallest window of the Pessoa details
            // here, since it has the most fields.
            this.EntityDependenciesGrid.WinCadastro.Width = 550;
            this.EntityDependenciesGrid.WinCadastro.Height = 560;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            PessoaFisicaTrabalhoLocalVO entity = new PessoaFisicaTrabalhoLocalVO();

            // SaveEntity uses this father column both to choose its path (it must be BelongsTo)
            // and to write the father into each row.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Trabalho";
            args.Configure.EntityInstance = entity;

            // The company is a lookup into the legal-person page, and the name found there goes
            // into txtEmpresaTrabalhoLocalRazaoNome.
            this.txtEmpresaTrabalhoLocal.SetDataColumn(() => entity.EmpresaTrabalhoLocal, null);
            this.txtEmpresaTrabalhoLocal.DefaultTextControl = this.txtEmpresaTrabalhoLocalRazaoNome;
            this.txtEmpresaTrabalhoLocal.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaJuridica.aspx";
            this.txtEmpresaTrabalhoLocal.DirectEvents.TriggerClick.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtEmpresaTrabalhoLocal.DirectEvents.SpecialKey.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // The company, function and profession lookups all use the same handler, so changing
            // it changes all three windows.
            this.txtEmpresaTrabalhoLocal.WinConsultaBeforeShow +=
                new WinConsultaBeforeShowEventHandler(txtTrabalhoLocal_WinConsultaBeforeShow);

            // The company name box is bound to its own property as well as being the lookup's
            // default text control. That way the grid column further down reads
            // EmpresaTrabalhoLocalRazaoNome and not the nested entity.
            this.txtEmpresaTrabalhoLocalRazaoNome.SetDataColumn(() => entity.EmpresaTrabalhoLocalRazaoNome, null);

            // The function lookup writes into PessoaFisicaTrabalhoFuncao, and its description
            // shows in txtTrabalhoFuncaoNome.
            this.txtTrabalhoFuncao.SetDataColumn(() => entity.PessoaFisicaTrabalhoFuncao, null);
            this.txtTrabalhoFuncao.DefaultTextControl = this.txtTrabalhoFuncaoNome;
            this.txtTrabalhoFuncao.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoFuncao.aspx";
            this.txtTrabalhoFuncao.DirectEvents.TriggerClick.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtTrabalhoFuncao.DirectEvents.SpecialKey.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            this.txtTrabalhoFuncao.WinConsultaBeforeShow +=
                new WinConsultaBeforeShowEventHandler(txtTrabalhoLocal_WinConsultaBeforeShow);

            // The profession lookup is wired the same way, against TrabalhoProfissao and
            // txtTrabalhoProfissaoNome.
            this.txtTrabalhoProfissao.SetDataColumn(() => entity.TrabalhoProfissao, null);
            this.txtTrabalhoProfissao.DefaultTextControl = this.txtTrabalhoProfissaoNome;
            this.txtTrabalhoProfissao.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoProfissao.aspx";
            this.txtTrabalhoProfissao.DirectEvents.TriggerClick.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtTrabalhoProfissao.DirectEvents.SpecialKey.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            this.txtTrabalhoProfissao.WinConsultaBeforeShow +=
                new WinConsultaBeforeShowEventHandler(txtTrabalhoLocal_WinConsultaBeforeShow);
            
            #region Grid Stuff

            //O campo é no grid, mas não é exibido na tela, pois ho nome do outro campo de pesquisa já é a property.
            args.Configure.AddColumn(() => entity.EmpresaTrabalhoLocal.Pessoa.Id,
                                     new RowBodyColumnMetaData { Lazy = true, Header = "Código" },
                                     null);

            // Company, profession and function are shown through their name or description boxes.
            // Each column is bound to the text control, not to the search field.
            args.Configure.AddColumn(() => entity.EmpresaTrabalhoLocalRazaoNome,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer() , Header = "Empresa"},
                                     this.txtEmpresaTrabalhoLocalRazaoNome);

            args.Configure.AddColumn(() => entity.TrabalhoProfissao.Descricao,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer(), Header = "Profissão" },
                                     this.txtTrabalhoProfissaoNome);

            args.Configure.AddColumn(() => entity.PessoaFisicaTrabalhoFuncao.Descricao,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer(), Header = "Função" },
                                     this.txtTrabalhoFuncaoNome);

            // Shown with PhoneRenderer. On save, the value is replaced by what OnlyNumericChars
            // returns.
            args.Configure.AddColumn(() => entity.Fone,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.PhoneRenderer() },
                                     this.txtFone);

            // Salario, RendaExtra and RendaTotal are three separately bound values shown with
            // DoubleRenderer. RendaTotal is not computed from the other two anywhere in this
            // control.
            args.Configure.AddColumn(() => entity.Salario,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.DoubleRenderer() },
                                     this.txtSalario);

            args.Configure.AddColumn(() => entity.RendaExtra,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.DoubleRenderer() },
                                     this.txtRendaExtra);

            args.Configure.AddColumn(() => entity.RendaTotal,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.DoubleRenderer() },
                                     this.txtRendaTotal);

            // The admission date is shown through DateRenderer.
            args.Configure.AddColumn(() => entity.DataAdmissao,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.DateRenderer() },
                                     this.txtDataAdmissao);

            // The four flags (concursado, contratado, serviço público, servidor público) are each
            // bound to their own checkbox. They are shown with BooleanRendererPtBr.
            args.Configure.AddColumn(() => entity.IsConcursado,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.BooleanRendererPtBr() },
                                     this.chkIsConcursado);

            args.Configure.AddColumn(() => entity.IsContratado,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.BooleanRendererPtBr() },
                                     this.chkIsContratado);

            args.Configure.AddColumn(() => entity.IsServicoPublico,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.BooleanRendererPtBr() },
                                     this.chkIsServicoPublico);

            args.Configure.AddColumn(() => entity.IsServidorPublico,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.BooleanRendererPtBr() },
                                     this.chkIsServidorPublico);

            args.Configure.AddColumn(() => entity.Observacao,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer() },
                                     this.txtObservacao);
            #endregion Grid Stuff
        }

        /// <summary>
        /// Stops focus from moving to the next field when the lookup window closes, and opens the
        /// window at 700x600 pixels. IsSearchOnly is left untouched.
        /// </summary>
        private void txtTrabalhoLocal_WinConsultaBeforeShow(WinConsultaBeforeShowEventArgs args)
        {
            args.IsMoveNextFocusOnCloseWindow = false;
            args.Width = 700;
            args.Height = 600;
        }

        /// <summary>
        /// Returns null and saves nothing unless the father column is BelongsTo. Otherwise it
        /// returns the list of grid rows that were saved.
        /// </summary>
        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, Boolean deletaAll = false)
        {
            try
            {
                //Se o dataColumn é do tipo BelongsTo, o form pai não foi salvo.
                //Então salvamos e atribuimos o ID para o atributo em caso de FK no banco.
                if (this.EntityGridUnpersistent.FatherDataColumn is Veltatec.Data.Framework.Attributes.BelongsToAttribute)
                {
                    // Every row comes back as a PelnoDexEntity and is cast to
                    // PessoaFisicaTrabalhoLocalVO in the loop, so the grid must hold only that
                    // type.
                    List<PelnoDexEntity> entityList = this.GetEntityList();

                    // With an empty grid a new instance supplies the entity type, so deletaAll
                    // still removes the stored rows.
                    if (deletaAll)
                    {
                        // The delete criteria come from base.GetProperCriteria for this father.
                        // The bulk delete runs before the save loop; if it ran after, a criteria
                        // matching this father would also hit the rows just saved.
                        em.Delete(entityList.FirstOrDefault() ?? new PessoaFisicaTrabalhoLocalVO(), base.GetProperCriteria(fatherEntity));
                    }

                    foreach (PelnoDexEntity entity in entityList)
                    {
                        PessoaFisicaTrabalhoLocalVO entityAdd = (PessoaFisicaTrabalhoLocalVO)entity;

                        if (deletaAll)
                        {
                            // After the bulk delete, each row is passed to MakeUnloaded before it
                            // is saved. This happens only in the deletaAll case.
                            entityAdd.MakeUnloaded();
                        }

                        // Normalizes the phone in place, so the entity handed back in the returned
                        // list carries the normalized value too.
                        entityAdd.Fone = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(entityAdd.Fone);

                        // Sets the Pessoa property to fatherEntity through reflection before
                        // saving.
                        this.EntityGridUnpersistent.FatherDataColumn.Property.SetValue(entityAdd, fatherEntity, null);

                        em.Save(entityAdd);
                    }

                    // Keys in the hidden field are separated by '@'. For example "A@B" gives two
                    // lookups, and empty pieces such as a trailing one are skipped.
                    if (!String.IsNullOrEmpty(this.HiddenEntitiesToDelete.StatelessValue.ToString()))
                    {
                        string[] entitiesToDelete =
                            this.HiddenEntitiesToDelete.StatelessValue.ToString().Split('@');

                        foreach (string entityToDelete in entitiesToDelete)
                        {
                            if (!String.IsNullOrEmpty(entityToDelete))
                            {
                                // Loads the stored row by key, using the grid's entity instance to
                                // pick the type.
                                IEntity entity =
                                    EntityUtils.GetEntityByKeys<IEntity>(em,
                                                                         this.EntityGridUnpersistent.EntityInstance,
                                                                         entityToDelete);

                                PessoaFisicaTrabalhoLocalVO entityExcluir = entity as PessoaFisicaTrabalhoLocalVO;

                                // A row is deleted only if it is a PessoaFisicaTrabalhoLocalVO
                                // whose Pessoa Id equals the father's Id. Keys for another
                                // person's rows, or keys that load nothing, are ignored.
                                if (entityExcluir != null &&
                                    entityExcluir.Pessoa != null &&
                                    Object.Equals(entityExcluir.Pessoa.Id, ((PessoaVO)fatherEntity).Id))
                                {
                                    em.Delete(entity);
                                }
                            }
                        }
                    }

                    return entityList;
                }

                return null;
            }
            catch
            {
                // A bare throw passes the exception on unchanged, with its original stack trace.
                throw;
            }
        }
    }
}
