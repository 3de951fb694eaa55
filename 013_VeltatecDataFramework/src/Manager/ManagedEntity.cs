/*
 * Base class for mapped entities that builds key strings from the field values its Configuration
 * reports. PrimaryKey, CompositeKeys and IncrementalKey each append every key value followed by
 * "|". They return null when nothing remains once the dialect's null text and the separators are
 * removed. IncrementalKey falls back to CompositeKeys, and FirstKey and GetId build on these. The
 * key properties and TableAttribute all read Configuration, so it must be set, through the
 * constructor or the property, before they are used.
 */
namespace Veltatec.Data.Framework.Manager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Cfg;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Base.Utils;

    using Newtonsoft.Json;
    using System.Xml.Serialization;
    using Veltatec.Data.Framework.Util;

    public abstract class ManagedEntity : IManagedEntity
    {
        public virtual Configuration Configuration { get; set; }

        public virtual bool IsBelongsTo { get; set; }

        public virtual bool IsLoaded { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual string GetId
        {
            // Runs FirstKey through StringUtils.OnlyNumericChars, so it depends on FirstKey's
            // choice between the incremental key and the first composite field.
            get { return StringUtils.OnlyNumericChars(this.FirstKey); }
        }

        /// <summary>
        /// Example: key fields with values 10 and 3 give "10|3|". If every value is the dialect's
        /// null text, removing it and the pipes leaves an empty string, so the result is null.
        /// </summary>
        public virtual string PrimaryKey
        {
            get
            {
                string key = "";
                FieldValueDictionary fKey = Configuration.GetKeyFields(this);
                foreach (var fieldValueItem in fKey)
                {
                    key += fieldValueItem.Value.FieldValue + "|";
                }
                string result = key;
                return string.IsNullOrEmpty(result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty).Replace("|", string.Empty)) ? null : result;
            }
        }

        public virtual string IncrementalKey
        {
            get
            {
                string key = "";
                FieldValueDictionary fKey = Configuration.GetIncrementalKeyField(this);
                // With no incremental key field, this returns CompositeKeys instead of an empty
                // result.
                if (fKey.Count <= 0) return CompositeKeys;
                foreach (var fieldValueItem in fKey)
                {
                    key += fieldValueItem.Value.FieldValue + "|";
                }
                string result = key;
                return string.IsNullOrEmpty(result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty).Replace("|", string.Empty)) ? null : result;
            }
        }

        public virtual string CompositeKeys
        {
            get
            {
                string key = "";
                FieldValueDictionary fKey = Configuration.GetCompositeKeyFields(this);
                foreach (var fieldValueItem in fKey)
                {
                    key += fieldValueItem.Value.FieldValue + "|";
                }
                string result = key;
                return string.IsNullOrEmpty(result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty).Replace("|", string.Empty)) ? null : result;
            }
        }

        /// <summary>
        /// The incremental key wins when present. Otherwise only the first composite field is used:
        /// values 7 and 9 give "7|". With no composite fields, FirstOrDefault returns a default
        /// pair whose Value is null, and the method returns null.
        /// </summary>
        public virtual string FirstKey
        {
            get
            {
                if (Configuration.GetIncrementalKeyField(this).Count > 0) return IncrementalKey;
                string key = "";
                FieldValueDictionary fKey = Configuration.GetCompositeKeyFields(this);
                KeyValuePair<string, FieldValueItem> j = fKey.FirstOrDefault();
                if (j.Value == null) return null;
                key += j.Value.FieldValue + "|";
                string result = key;
                return string.IsNullOrEmpty(result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty).Replace("|", string.Empty)) ? null : result;
            }
        }

        /// <summary>
        /// The mapping is looked up by the runtime type, so the type must be registered in
        /// Configuration.Mappings. An empty Title is filled from Description on the returned
        /// attribute before it is handed back.
        /// </summary>
        public virtual TableAttribute TableAttribute
        {
            get
            {
                TableAttribute tableAttribute;
                tableAttribute = ManagedEntityUtils.GetTableAttribute(this.Configuration.Mappings[this.GetType()]);
                if (String.IsNullOrEmpty(tableAttribute.Title))
                    tableAttribute.Title = tableAttribute.Description;
                return tableAttribute;
            }
        }

        protected ManagedEntity()
        {
        }

        protected ManagedEntity(Configuration configuration)
        {
            this.Configuration = configuration;
        }

        /// <summary>
        /// IsLoaded is only a flag; these two methods set it and do nothing else.
        /// </summary>
        public virtual void MakeLoaded()
        {
            IsLoaded = true;
        }

        public virtual void MakeUnloaded()
        {
            IsLoaded = false;
        }
    }
}
