/*
 * Carries a single DateTime value for a calendar widget.
 */
using System;

namespace PelnoDex.Web.Presentation.Generic
{
    public class WidgetCalendarDTO
    {
        #region Properties

        public DateTime DateTime { get; set; }

        #endregion
    }
}
