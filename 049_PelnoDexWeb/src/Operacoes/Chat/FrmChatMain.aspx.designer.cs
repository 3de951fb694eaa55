namespace PelnoDex.Web.Operacoes.Chat
{
    public partial class FrmChatMain
    {
        protected global::Ext.Net.Store imageStore;

        protected global::Ext.Net.TreePanel treeMembros;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFilter;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFilter;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelAvatar;

        protected global::Ext.Net.Image avatarImage;

        protected global::Ext.Net.ComboBox cbxImages;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelButtons;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAvatarAplicar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAvatarCancelar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanelChatBoxes;
    }
}
