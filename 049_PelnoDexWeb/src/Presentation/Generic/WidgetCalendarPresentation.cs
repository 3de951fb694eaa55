/*
 * Holds one DateTime; unset, it equals DateTime.MinValue, since the struct is non-nullable.
 */
using System;

namespace PelnoDex.Web.Presentation.Generic
{
    public class WidgetCalendarPresentation
    {
        /// <summary>
        /// Data
        /// </summary>
        public DateTime DateTime
        {
            get;
            set;
        }
    }
}
