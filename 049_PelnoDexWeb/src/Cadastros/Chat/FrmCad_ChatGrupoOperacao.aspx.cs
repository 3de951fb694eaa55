/*
 * Edits a chat group and its member users through a checkbox tree. Form load puts one node per
 * user, sorted by name, under a single root and maps each node id back to its UsuarioVO. Fill
 * checks the nodes of users already linked to the group. Manual save only reports success; when
 * the master saves dependences, the group's ChatGrupoUsuario rows are deleted and one is saved per
 * checked user.
 */
using Veltatec.Common.Collections;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Balanca;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Cadastros.Chat
{
	public class FrmCad_ChatGrupoOperacao : WPCadastroOperacao
	{
		/// <summary>
		/// Holds the user nodes keyed by primary key; FillTreeUsuarios relies on it having been
		/// built by the form-load handler in the same request.
		/// </summary>
		private DictionaryTree<string, Ext.Net.TreeNode> dictTreeUsuariosNodes;
		private ChatGrupoVO grupo;
		/// <summary>
		/// Node id of the root, which is skipped when reading checked nodes because it stands for
		/// no user.
		/// </summary>
		private string rootTreeUsuarioName = "menuRoot";
		/// <summary>
		/// Maps node ids to users so checked nodes submitted by the client can be turned back into
		/// entities on save; filled only in BuildTreeUsuarios.
		/// </summary>
		private Dictionary<string, UsuarioVO> usuarioDictionary = new Dictionary<string, UsuarioVO>();

		protected Ext.Net.Menu TreeContextMenu;
		protected Ext.Net.MenuItem marcarTodos;
		protected Ext.Net.MenuItem desmarcarTodos;
		protected Ext.Net.BorderLayout layoutPrincipal;
		protected PTabPanel tabChat;
		protected PPanel pnlPessoa;
		protected PPanel pnlPrincipal;
		protected PTextBox txtCodigo;
		protected PTextBox txtDescricao;
		protected PPanel pnlUsuarios;
		protected Ext.Net.TreePanel treeUsuarios;

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			Master.OnFrmLoad += Master_OnFrmLoad;
			Master.OnManualFillForm += Master_OnManualFillForm;
			Master.OnManualSaveEntity += Master_OnManualFillEntity;
			Master.OnSaveEntityDependences += Master_OnSaveEntityDependences;
		}

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			ChatGrupoVO entityInstance = new ChatGrupoVO();
			this.txtCodigo.SetDataColumn(() => entityInstance.Id);
			this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
			BuildTreeUsuarios();
		}

		private void Master_OnManualFillForm(ManualOperationEventArgs args)
		{
			grupo = (ChatGrupoVO)args.EntityInstance;
			FillTreeUsuarios();
		}

		private void Master_OnManualFillEntity(ManualOperationEventArgs args)
		{
			args.IsOperationOk = true;
		}

		private void Master_OnSaveEntityDependences(EntityDependencesEventArgs args)
		{
			grupo = (ChatGrupoVO)args.FatherEntity;
			Dictionary<string, UsuarioVO> mapTreeSelectedToIds = new Dictionary<string, UsuarioVO>();

			/// Monta mapeamento entre a primaryKey do Node e a entidade
			if (this.treeUsuarios.CheckedNodes != null)
			{
				foreach (Ext.Net.SubmittedNode node in this.treeUsuarios.CheckedNodes)
				{
					// The root can be among the checked nodes but maps to no user, and indexing
					// usuarioDictionary with its id would throw KeyNotFoundException.
					if (node.NodeID != rootTreeUsuarioName)
					{
						// Dictionary.Add throws on a duplicate key, so each node id must appear
						// once among the checked nodes.
						mapTreeSelectedToIds.Add(node.NodeID, this.usuarioDictionary[node.NodeID]);
					}
				}
			}

			/// Deleta todos registros reltivos ao grupo na tabela ChatGrupoUsuario
			ChatGrupoUsuarioVO chatGrupoUsuarioVOPenetrationInstance = new ChatGrupoUsuarioVO();
			// Deleting every existing link before saving the checked ones makes the save a full
			// replace: unchecked users lose membership and no link is stored twice. With nothing
			// checked, the group ends up with no members.
			args.EntityManager.Delete(chatGrupoUsuarioVOPenetrationInstance, Veltatec.Data.Utils.EntityUtils.GetCriteria(() => chatGrupoUsuarioVOPenetrationInstance.ChatGrupo.Id == grupo.Id));

			/// Persiste na tabela ChatGrupoUsuario todos os usuários segundo o mapeamento da tree
			foreach (KeyValuePair<string, UsuarioVO> node in mapTreeSelectedToIds)
			{
				ChatGrupoUsuarioVO chatGrupoUsuarioInstancia = new ChatGrupoUsuarioVO();
				chatGrupoUsuarioInstancia.ChatGrupo = grupo;
				chatGrupoUsuarioInstancia.Usuario = node.Value;
				args.EntityManager.Save(chatGrupoUsuarioInstancia);
			}

			args.IsOperationOk = true;
		}

		private void BuildTreeUsuarios()
		{
			/// Estrutura do menu
			this.dictTreeUsuariosNodes = new DictionaryTree<string, Ext.Net.TreeNode>();
			UsuarioVO usuarioPenetration = new UsuarioVO();
			IList<UsuarioVO> usuarios = Veltatec.Data.Utils.EntityUtils.GetAllSorted<UsuarioVO>(usuarioPenetration, new Veltatec.Data.Framework.SqlCommand.OrderBy(() => usuarioPenetration.Nome));

			/// Monta mapeamento entre a primaryKey do Node e a entidade
			foreach (UsuarioVO usuario in usuarios)
			{
				Ext.Net.TreeNode usuarioTreeNode = new Ext.Net.TreeNode()
				{
					Text = usuario.Nome,
					Checked = Ext.Net.ThreeStateBool.False,
					NodeID = usuario.PrimaryKey
				};

				// Both maps are keyed by the user's PrimaryKey, which is also the NodeID the
				// client submits back; a repeated key would make Add throw.
				dictTreeUsuariosNodes.Add(usuario.PrimaryKey, usuarioTreeNode);
				usuarioDictionary.Add(usuario.PrimaryKey, usuario);
			}

			/// Cria o node root e adiciona todos os outros dentro do mesmo.
			/// Depois adiciona na Tree
			Ext.Net.TreeNode treeNodeRoot = new Ext.Net.TreeNode()
			{
				NodeID = rootTreeUsuarioName,
				Text = "Usuário",
				Checked = Ext.Net.ThreeStateBool.False,
				Expanded = true
			};

			treeNodeRoot.Nodes.AddRange(this.dictTreeUsuariosNodes.Root.Nodes.Select(x => x.Value.Value));
			this.treeUsuarios.Root.Add(treeNodeRoot);

			if (Master.OperacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
			{
				this.treeUsuarios.Disabled = true;
			}
		}

		private void FillTreeUsuarios()
		{
			ChatGrupoUsuarioVO chatGrupoUsuarioPenetration = new ChatGrupoUsuarioVO();
			// ToDictionary keys the links by user PrimaryKey and throws ArgumentException if two
			// links point to the same user.
			Dictionary<string, ChatGrupoUsuarioVO> mapIdToChatGrupoUsuario =
				Veltatec.Data.Utils.EntityUtils.GetAll(chatGrupoUsuarioPenetration, () => chatGrupoUsuarioPenetration.ChatGrupo.Id == grupo.Id).
				ToDictionary(x => x.Usuario.PrimaryKey);

			// Pega todas as chaves na arvore de detalhamento
			List<Ext.Net.TreeNode> sortedValues = this.dictTreeUsuariosNodes.GetSortedValues();

			// Auxilixar para deixar os menus marcados de acordo com o perfil
			foreach (Ext.Net.TreeNode node in sortedValues)
			{
				// Matching is by NodeID, which BuildTreeUsuarios set to the user's PrimaryKey; for
				// example, a group linked to users with keys 3 and 7 checks just those two nodes.
				if (mapIdToChatGrupoUsuario.ContainsKey(node.NodeID))
				{
					node.Checked = Ext.Net.ThreeStateBool.True;
				}
			}

			// This handler is set only on fill, so the client-side updateCheckSelection call after
			// render runs only when an existing group was loaded.
			this.treeUsuarios.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
		}

		public new WMCadastroOperacao Master
		{
			get { return (WMCadastroOperacao)base.Master; }
		}
	}
}
