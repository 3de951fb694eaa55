namespace PelnoDex.Web.Operacoes.Chat
{
    public partial class FrmChatMessageBox
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel messagesPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel sendPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblVisualizado;

        protected global::Ext.Net.TextArea txtMensagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnEnviar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAtualizar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAntigas;

        protected global::Ext.Net.TaskManager MainTaskManagerBox;
    }
}
