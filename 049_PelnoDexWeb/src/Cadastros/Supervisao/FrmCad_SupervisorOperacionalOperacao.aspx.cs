/*
 * Binds the supervisor edit form to SupervisorOperacionalVO and keeps the release types
 * (liberações) granted to the supervisor in a checkable tree. Page_Load hooks the form's handlers
 * onto the master page, which then calls them to load, fill and save. On the first request the
 * tree is built from every SupervisorTipoLiberacaoItemVO, and liberacaoDictionary is filled to map
 * a node id back to its release type. Filling checks the nodes the supervisor's user already has;
 * saving rebuilds that dictionary, deletes all of the user's stored accesses and inserts one per
 * checked node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Sistema.Supervisor;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Cadastros.Supervisao {
    public partial class FrmCad_SupervisorOperacionalOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao {

        /// <summary>
        /// NodeID of the tree's root. The root is not a release type, so it is skipped when checked
        /// nodes are saved.
        /// </summary>
        private readonly string rootLiberacaoAcessoNodeName = "liberacaoRoot";
        private Veltatec.Common.Collections.DictionaryTree<string, Ext.Net.TreeNode> dictLiberacaoAcessosTreeNodes;
        /// <summary>
        /// Maps a release type's PrimaryKey, which is also its node's NodeID, to the type. It lives
        /// only for the current request, so on a postback it is empty until
        /// BuildLiberacaoAcessosTree runs again.
        /// </summary>
        private readonly Dictionary<string, SupervisorTipoLiberacaoItemVO> liberacaoDictionary = new Dictionary<string, SupervisorTipoLiberacaoItemVO>();

        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);
            
            // Handlers are added on every request, postbacks included, because a page instance and
            // its subscriptions last for one request only.
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnValidateFormFields += Master_OnValidateFormFields;
            Master.OnSaveEntityDependences += Master_OnSaveEntityDependences;
            
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args) {
            // This instance is never saved. It only serves as the source of the property
            // expressions that tell each control which column it edits.
            var entityInstance = new PelnoDex.Domain.Entities.Cadastro.Supervisao.SupervisorOperacionalVO();
            this.txtUsuario.SetDataColumn(()=> entityInstance.Usuario);
            this.txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
            this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            this.txtUsuario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtUsuario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtSenha.FieldLabel = "Senha";

            this.txtQtdDiasLiberarClienteComDplEmAtraso.SetDataColumn(()=> entityInstance.QtdDiasLiberarClienteComDplEmAtraso);
            this.ckbLiberarClienteContasEmAtraso.SetDataColumn(()=> entityInstance.IsLiberarClienteContasEmAtraso);
            this.ckbLiberarLimiteCliente.SetDataColumn(()=> entityInstance.IsLiberarLimiteCliente);
            this.ckbLiberarClienteBloqueado.SetDataColumn(()=> entityInstance.IsLiberarClienteBloqueado);
            this.ckbLiberarEstoqueProduto.SetDataColumn(()=> entityInstance.IsLiberarEstoqueProduto);
            this.ckbCancelamentoVenda.SetDataColumn(()=> entityInstance.IsCancelamentoVenda);
            this.ckbCancelamentoVendaItem.SetDataColumn(()=> entityInstance.IsCancelamentoVendaItem);
            this.ckbLiberarImpressaoSaldoCaixa.SetDataColumn(()=> entityInstance.IsLiberarImpressaoSaldoCaixa);
            this.ckbLiberarAberturaRegistradora.SetDataColumn(()=> entityInstance.IsLiberarAberturaRegistradora);
            this.ckbLiberarEncerramentoRegistradora.SetDataColumn(()=> entityInstance.IsLiberarEncerramentoRegistradora);
            this.ckbLiberarSangriaRegistradora.SetDataColumn(()=> entityInstance.IsLiberarSangriaRegistradora);
            this.ckbLiberarSuprimentoRegistradora.SetDataColumn(()=> entityInstance.IsLiberarSuprimentoRegistradora);
            this.ckbLiberarAberturaGaveta.SetDataColumn(()=> entityInstance.IsLiberarAberturaGaveta);
            this.ckbLiberarAlteracaoEncerrantes.SetDataColumn(()=> entityInstance.IsLiberarAlteracaoEncerrantes);
            this.ckbLiberarAfericao.SetDataColumn(()=> entityInstance.IsLiberarAfericao);
            this.ckbLiberarVendaChequeClienteSemCadastro.SetDataColumn(()=> entityInstance.IsLiberarVendaChequeClienteSemCadastro);
            this.ckbLiberarRetornoPreVendaBalcao.SetDataColumn(()=> entityInstance.IsLiberarRetornoPreVendaBalcao);
            this.ckbLiberarReimpressaoVenda.SetDataColumn(()=> entityInstance.IsLiberarReimpressaoVenda);
            this.ckbLiberarRecebimento.SetDataColumn(()=> entityInstance.IsLiberarRecebimento);

            txtDescontoMaximoGeral.SetDataColumn(()=> entityInstance.DescontoMaximoGeral);
            txtDescontoMaximoRecebimento.SetDataColumn(()=> entityInstance.DescontoMaximoRecebimento);
            txtJurosMinimoRecebimento.SetDataColumn(()=> entityInstance.JurosMinimoRecebimento);
            txtMultaMinimaRecebimento.SetDataColumn(()=> entityInstance.MultaMinimaRecebimento);
            txtToleranciaLimiteCliente.SetDataColumn(()=> entityInstance.ToleranciaLimiteCliente);

            // On a postback this is skipped, so dictLiberacaoAcessosTreeNodes and
            // liberacaoDictionary stay empty unless the save path builds them.
            if (!IsPostBack) {
                BuildLiberacaoAcessosTree();
            }
        }

        private void BuildLiberacaoAcessosTree() {
            this.dictLiberacaoAcessosTreeNodes = new Veltatec.Common.Collections.DictionaryTree<string, Ext.Net.TreeNode>();

            SupervisorTipoLiberacaoItemVO supervisorTipoLiberacao = new SupervisorTipoLiberacaoItemVO();
            IList<SupervisorTipoLiberacaoItemVO> listLiberacaoItems = EntityUtils.GetAllSorted(supervisorTipoLiberacao,
                 new Veltatec.Data.Framework.SqlCommand.OrderBy(() => supervisorTipoLiberacao.Id));

            foreach (var item in listLiberacaoItems) {
                var treeNode = new Ext.Net.TreeNode {
                    Text = item.Descricao,
                    Checked = Ext.Net.ThreeStateBool.False,
                    NodeID = item.PrimaryKey
                };
                this.dictLiberacaoAcessosTreeNodes.Add(item.PrimaryKey, treeNode);

                // Add throws on a key already present, so this method must run at most once per
                // request. Each call also adds another root node to the panel.
                this.liberacaoDictionary.Add(item.PrimaryKey, item);
            }

            var rootNode = new Ext.Net.TreeNode {
                NodeID = rootLiberacaoAcessoNodeName,
                Text = "Liberações",
                Checked = Ext.Net.ThreeStateBool.False,
                Expanded = true
            };
            rootNode.Nodes.AddRange(dictLiberacaoAcessosTreeNodes.Root.Nodes.Select(x => x.Value.Value).ToArray());
            this.treePanelSupervisorAcessos.Root.Add(rootNode);
        }

        private void FillLiberacaoAcessosTree(SupervisorOperacionalVO supervisor) {
            var acessoLiberacaoVO = new SupervisorAcessoLiberacaoVO();

            // Loads every access stored for the supervisor's user, keyed by release type. Two
            // stored rows for the same type would make ToDictionary throw.
            var acessos = EntityUtils.GetAll(acessoLiberacaoVO,
                () => acessoLiberacaoVO.Supervisor.Usuario.Id == supervisor.Usuario.Id)
                .ToDictionary(x => x.TipoLiberacao.PrimaryKey);

            // Needs dictLiberacaoAcessosTreeNodes built earlier in this request. A node is checked
            // when its NodeID is among the loaded keys.
            var treeNodes = this.dictLiberacaoAcessosTreeNodes.GetSortedValues();
                foreach (var node in treeNodes) {
                if (acessos.ContainsKey(node.NodeID)) {
                    node.Checked = Ext.Net.ThreeStateBool.True;
                }
            }
            // The root is checked only when the counts match. With 5 types and 5 accesses it is
            // checked; with 4 accesses out of 5 it stays unchecked.
            if (treeNodes.Count == acessos.Count) {
                this.treePanelSupervisorAcessos.Root.Primary.Checked = Ext.Net.ThreeStateBool.True;
            }
            this.treePanelSupervisorAcessos.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        private void SaveUsuarioLiberacaoAcessos(EntityDependencesEventArgs args, SupervisorOperacionalVO supervisor) {
            var acessos = new Dictionary<string, SupervisorTipoLiberacaoItemVO>();
            // With no checked nodes (CheckedNodes null) the map stays empty, so the delete below
            // removes every access and nothing is inserted.
            if (treePanelSupervisorAcessos.CheckedNodes != null) {
                foreach (var node in treePanelSupervisorAcessos.CheckedNodes) {
                    if (node.NodeID != rootLiberacaoAcessoNodeName) {
                        // liberacaoDictionary must already hold this NodeID, which is why the
                        // caller rebuilds the tree before saving. An unknown id throws.
                        acessos.Add(node.NodeID, liberacaoDictionary[node.NodeID]);
                    }
                }
            }

            var acessoLiberacaoVO = new SupervisorAcessoLiberacaoVO();
            // Replace-all: the user's stored accesses are deleted and the checked set is written
            // anew, so an unchecked node simply has no row.
            args.EntityManager.Delete(acessoLiberacaoVO, EntityUtils.GetCriteria(() => acessoLiberacaoVO.Supervisor.Usuario.Id == supervisor.Usuario.Id));

            foreach (var acesso in acessos) {
                var liberacaoVO = new SupervisorAcessoLiberacaoVO();
                liberacaoVO.TipoLiberacao = acesso.Value;
                liberacaoVO.Supervisor = supervisor;
                liberacaoVO.Permissao = true;
                args.EntityManager.Save(liberacaoVO);
            }
            args.IsOperationOk = true;
        }

        private void Master_OnManualSaveEntity(PelnoDex.Web.Arguments.ManualOperationEventArgs args) {
            var entityInstance = (SupervisorOperacionalVO)args.EntityInstance;
            // A password is always set on insert, even from an empty field. On update it is set
            // only when the field is filled, so a blank field leaves Senha as loaded; for example,
            // editing with the field blank keeps the old password.
            if (args.Operation == Veltatec.Data.Framework.Enum.Operation.Insert || !string.IsNullOrEmpty(this.txtSenha.Text)) {
                entityInstance.Senha = EncryptUtils.Encrypt(this.txtSenha.Text);
            }

            args.IsOperationOk = true;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args) {
            var supervisor = (SupervisorOperacionalVO)args.EntityInstance;
            
            // The stored password is never shown back; the field starts blank on every fill.
            this.txtSenha.Text = string.Empty;

            FillLiberacaoAcessosTree(supervisor);
        }

        private void Master_OnValidateFormFields(PelnoDex.Web.Arguments.ValidateFormFieldsEventArgs args) {
            
        }
        private void Master_OnSaveEntityDependences(PelnoDex.Web.Arguments.EntityDependencesEventArgs args) {
            // FatherEntity is cast to the supervisor, and its Usuario.Id scopes both the delete
            // and the new access rows.
            var entityInstance = (SupervisorOperacionalVO)args.FatherEntity;

            // Rebuilds liberacaoDictionary, which is empty on a postback, so that each checked
            // NodeID can be mapped back to its release type.
            BuildLiberacaoAcessosTree();

            SaveUsuarioLiberacaoAcessos(args, entityInstance);

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Hides the base Master behind a typed cast. If the master page is of another type, the
        /// cast throws InvalidCastException.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }
    }
}
