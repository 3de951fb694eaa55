/*
 * A form's load handler fills these options to tell the master whether to fill the form and entity
 * automatically or to save manually. They also carry the operation type and the entity instance.
 */
using System;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Enumeradores;

namespace PelnoDex.Web.Arguments
{
    public class FrmLoadEventArgs : EventArgs
    {
        public bool IsAutomaticallyFillEntity { get; set; }

        public bool IsAutomaticallyFillForm { get; set; }

        public bool IsManualSave { get; set; }

        public OperacaoTipoEnum Operation { get; set; }

        public PelnoDexEntity EntityInstance { get; set; }

        public bool IsFillTriggerWithoutQuery { get; set; }
    }
}
