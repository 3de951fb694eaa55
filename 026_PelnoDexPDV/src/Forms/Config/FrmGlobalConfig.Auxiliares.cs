/*
 * Helpers for the global configuration form. They convert between nullable numbers and input-box
 * text, and provide a small display item for list bindings. They also find the tab page that holds
 * a control, deactivate the acbrLcb component when the screen closes, and reset the
 * manager-configuration inputs to this machine's details.
 */
using ACBrFramework.LCB;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Integrator.Lib;
using Veltatec.Serialization.Serializers;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Data;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Extensions;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Config
{
    public partial class FrmGlobalConfig : FrmDialogConfirm
    {
        /// <summary>
        /// A null value becomes an empty string, so an unset value shows as a blank text box; the
        /// digits follow the current culture through Convert.ToString.
        /// </summary>
        internal static string TryToString(int? value)
        {
            return value.HasValue ? Convert.ToString(value.Value) : string.Empty;
        }

        internal static string TryToString(double? value)
        {
            return value.HasValue ? Convert.ToString(value.Value) : string.Empty;
        }

        /// <summary>
        /// Null or empty text maps to null; any other text goes through Convert.ToInt32, so text
        /// such as "12a" throws FormatException rather than returning null.
        /// </summary>
        internal static int? TryToInt(string value)
        {
            return value?.Length > 0 ? (int?)Convert.ToInt32(value) : null;
        }

        internal static double? TryToDouble(string value)
        {
            return value?.Length > 0 ? (double?)Convert.ToDouble(value) : null;
        }

        /// <summary>
        /// Pairs a numeric index with display text for list bindings; ToString falls back to the
        /// type name when Description is null.
        /// </summary>
        private sealed class DefaultDataSource
        {
            public int Index { get; set; }
            public string Description { get; set; }

            public DefaultDataSource()
            {
            }

            public DefaultDataSource(int index, string description)
            {
                Index = index;
                Description = description;
            }

            public DefaultDataSource(int index, Enum enumType)
                : this(index, enumType.Description())
            {
            }

            public DefaultDataSource(Enum enumType)
                : this(enumType.GetValue(), enumType)
            {
            }

            public override string ToString()
            {
                return Description ?? base.ToString();
            }
        }

        private TabPage GetTabPage(Control control)
        {
            // Walks up the parent chain and returns the first TabPage ancestor; a control that
            // sits in no tab page gets the currently selected tab of tabMain instead.
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage page)
                    return page;
            }

            return tabMain.SelectedTab;
        }

        private void ClosingConfigurationScreen()
        {
            // The null-conditional with ?? false skips Desativar when acbrLcb is null or already
            // inactive.
            if (acbrLcb?.Ativo ?? false)
                acbrLcb.Desativar();
        }

        private void CleanConfigGestorInputs()
        {
            // The id is cleared, but the description and IP labels are filled with this machine's
            // host name and address, so a blank entry shows the local station.
            txtConfigGestorId.Text = string.Empty;
            lblConfigGestorDescricao.Text = Dns.GetHostName();
            lblConfigGestorIp.Text = SistemaUtils.GetIpAdress();
        }

        private void ForceCleanConfigGestorInputs()
        {
            // Performs the same reset, then puts focus in the id box so the user can type a new id
            // straight away.
            CleanConfigGestorInputs();
            txtConfigGestorId.Focus();
        }
    }
}
