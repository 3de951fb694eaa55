/*
 * Image button that prefixes its image URLs with an images folder and, unless IsBlockScreen is
 * turned off, wraps its click DirectEvent with screen blocking. Both changes happen in OnInit,
 * after markup properties are set.
 */
using Ext.Net;
using PelnoDex.Web.UI.Entity.Utils;
using System;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PImageButton runat=\"server\" />")]
    public class PImageButton : Ext.Net.ImageButton
    {
        public bool IsBlockScreen { get; set; }

        public PImageButton()
        {
            this.IsBlockScreen = true;
        }

        protected override void OnInit(EventArgs e)
        {            
            base.OnInit(e);

            // Each non-empty URL becomes the folder plus the name, so 'save.png' becomes
            // '~\Imagens\save.png'; empty URLs stay empty.
            string caminho = string.Concat(@"~\Imagens", @"\");
            if (!string.IsNullOrEmpty(this.ImageUrl))
                this.ImageUrl = caminho + this.ImageUrl;
            if (!string.IsNullOrEmpty(this.OverImageUrl))
                this.OverImageUrl = caminho + this.OverImageUrl;
            if (!string.IsNullOrEmpty(this.DisabledImageUrl))
                this.DisabledImageUrl = caminho + this.DisabledImageUrl;
            if (!string.IsNullOrEmpty(this.PressedImageUrl))
                this.PressedImageUrl = caminho + this.PressedImageUrl;

            if (this.IsBlockScreen)
            {
                // Blocking and disabling run before any existing Before script, and unblocking and
                // enabling run before any existing Complete script, because the saved scripts are
                // appended after them.
                string before = this.DirectEvents.Click.Before;
                this.DirectEvents.Click.Before = ExtHelper.BlockScreen();
                this.DirectEvents.Click.Before += ExtHelper.Disable(this);
                this.DirectEvents.Click.Before += before;

                string complete = this.DirectEvents.Click.Complete;
                this.DirectEvents.Click.Complete = ExtHelper.UnblockScreen();
                this.DirectEvents.Click.Complete += ExtHelper.Enable(this);
                this.DirectEvents.Click.Complete += complete;
            }
        }
    }
}
