namespace PelnoDex.Web.Operacoes.Agenda
{
    public partial class FrmAgenda
    {
        protected global::Ext.Net.ResourceManager resourceManager;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowCompromisso;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarCompromisso;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnExcluirCompromisso;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFecharCompromisso;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCompromisso;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTitulo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraInicio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFim;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraFim;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkDiaTodo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;

        protected global::Ext.Net.Panel PanelCalendar;

        protected global::Ext.Net.DatePicker DatePicker;

        protected global::Ext.Net.CalendarPanel calendar;
    }
}
