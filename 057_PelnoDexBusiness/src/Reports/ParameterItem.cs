/*
 * Holds one report parameter's value and type, plus an optional detail text shown in its place.
 */
using System;
using Newtonsoft.Json;

namespace PelnoDex.Business.Reports
{
    public class ParameterItem
    {
        public string valueDetail = null;

        #region
        [JsonIgnore]
        public string ValueDetail
        {
            // Falls back to Value while no detail was set, so an unset detail reads the same as
            // the value.
            get { return valueDetail ?? Value; }
            set { valueDetail = value; }
        }
        #endregion

        #region
        public string Value { get; set; }
        #endregion

        #region
        public string Type { get; set; }
        #endregion
    }
}
