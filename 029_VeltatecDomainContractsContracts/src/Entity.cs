/*
 * Base class for domain entities that builds string keys from field values supplied by a
 * Configuration. The Configuration comes either from a constructor argument or from a registry
 * keyed by assembly name, and while it is null every key property returns null. PrimaryKey,
 * IncrementalKey, CompositeKeys and FirstKey share one encoding, and DefaultText and ToString
 * derive display text from IncrementalKey.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Serialization;

namespace Veltatec.Domain.Contracts.Contracts
{
    [Serializable]
    public abstract class Entity : ManagedEntity, IEntity
    {
        /// <summary>
        /// Backs DefaultTextExpressions and, like the configuration field below, is excluded from
        /// binary, XML and JSON serialization.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [JsonIgnore]
        private readonly List<Expression<Func<object>>> defaultTextExpressions = new List<Expression<Func<object>>>();

        [NonSerialized]
        [XmlIgnore]
        [JsonIgnore]
        private Configuration configuration;

        protected Entity()
        {
            // The lookup uses the simple name of the assembly that declares the concrete subclass,
            // and when that name has no entry Configuration stays null.
            var asmName = GetType().Assembly.GetName().Name;
            if (ConfigurationEnvironment.ConfigurationsByAssembly.ContainsKey(asmName))
            {
                Configuration = ConfigurationEnvironment.ConfigurationsByAssembly[asmName];
            }
        }

        protected Entity(Configuration configuration)
        {
            Configuration = configuration;
        }

        [XmlIgnore]
        [JsonIgnore]
        public override Configuration Configuration
        {
            get { return configuration; }
            set { configuration = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        public override bool IsBelongsTo { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public override bool IsLoaded { get; set; }

        public override string PrimaryKey
        {
            get
            {
                if (configuration == null)
                {
                    return null;
                }

                // Each key field value is appended and followed by a pipe, so values 5 and 7 give
                // "5|7|".
                var result = "";
                FieldValueDictionary keys = Configuration.GetKeyFields(this);
                foreach (KeyValuePair<string, FieldValueItem> item in keys)
                {
                    result = $"{result}{item.Value.FieldValue}" + "|";
                }


                // Null is returned when nothing remains after removing the dialect's null marker
                // and every pipe, meaning all key values were null or empty. Otherwise the
                // pipe-terminated string is returned unchanged.
                return string.IsNullOrEmpty(
                    result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty)
                        .Replace("|", string.Empty))
                    ? null
                    : result;
            }
        }

        public override string IncrementalKey
        {
            get
            {
                if (configuration == null)
                {
                    return null;
                }

                string result = "";

                FieldValueDictionary keys = Configuration.GetIncrementalKeyField(this);
                foreach (KeyValuePair<string, FieldValueItem> item in keys)
                {
                    result = $"{result}{item.Value.FieldValue}" + "|";
                }

                // An empty result means no incremental key field is configured, so the composite
                // keys are used instead. A field whose value is null still adds a pipe, so it
                // skips this fallback and yields null below.
                if (string.IsNullOrEmpty(result))
                {
                    return CompositeKeys;
                }

                return string.IsNullOrEmpty(result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty).Replace("|", string.Empty)) ? null : result;
            }
        }

        public override string CompositeKeys
        {
            get
            {
                if (configuration == null)
                {
                    return null;
                }

                var result = "";

                FieldValueDictionary keys = Configuration.GetCompositeKeyFields(this);
                foreach (KeyValuePair<string, FieldValueItem> item in keys)
                {
                    result = $"{result}{item.Value.FieldValue}" + "|";
                }

                return string.IsNullOrEmpty(
                    result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty)
                        .Replace("|", string.Empty))
                    ? null
                    : result;
            }
        }

        public override string FirstKey
        {
            get
            {
                if (configuration == null)
                {
                    return null;
                }

                // When incremental key fields exist, IncrementalKey is returned as it is, possibly
                // joining several values. Otherwise only the first composite key field is encoded,
                // as in "5|".
                if (Configuration.GetIncrementalKeyField(this).Count > 0)
                {
                    return IncrementalKey;
                }

                var result = "";
                FieldValueDictionary keys = Configuration.GetCompositeKeyFields(this);
                KeyValuePair<string, FieldValueItem> first = keys.FirstOrDefault();

                // FirstOrDefault on an empty dictionary yields a default pair whose Value is null,
                // which here means no composite key field exists.
                if (first.Value == null)
                {
                    return null;
                }

                result = $"{result}{first.Value.FieldValue}" + "|";

                return string.IsNullOrEmpty(
                    result.Replace(ConfigurationEnvironment.UniversalDialect.GetNullValue, string.Empty)
                        .Replace("|", string.Empty))
                    ? null
                    : result;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public override TableAttribute TableAttribute
        {
            get
            {
                var tableAttribute = ManagedEntityUtils.GetTableAttribute(GetType());
                // An empty Title is filled from Description on the attribute object returned by
                // ManagedEntityUtils before it is handed out.
                if (string.IsNullOrEmpty(tableAttribute.Title))
                {
                    tableAttribute.Title = tableAttribute.Description;
                }

                return tableAttribute;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public virtual IEnumerable<Expression<Func<object>>> DefaultTextExpressions => defaultTextExpressions;

        [XmlIgnore]
        [JsonIgnore]
        public virtual IEnumerable<Expression<Func<bool>>> PreFilterExpressions { get; }

        /// <summary>
        /// Derived from IncrementalKey through OnlyNumericChars, and subclasses may override it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual string DefaultText => IncrementalKey.OnlyNumericChars();

        public override void MakeLoaded()
        {
            IsLoaded = true;
        }

        public override void MakeUnloaded()
        {
            IsLoaded = false;
        }

        public void SetEntityId(object id)
        {
            // This needs a public instance property named Id on the concrete type. The incoming
            // value is converted with ConvertUtils to that property's type before it is assigned.
            PropertyInfo prop = GetType().GetProperty("Id");
            prop.SetValue(this, ConvertUtils.ConvertType(id, prop.PropertyType), null);
        }

        protected string GetDefaultTex(object obj, object defaultValue = null)
        {
            // A null value is shown as the formatted defaultValue when one is given, and as the
            // entity's DefaultText otherwise. Non-null values are formatted directly.
            if (obj == null)
            {
                if (defaultValue != null)
                {
                    return defaultValue.FormatString();
                }
                return DefaultText;
            }
            return obj.FormatString();
        }

        public override string ToString()
        {
            // Falls back to the base ToString whenever IsEmpty reports DefaultText as empty.
            return DefaultText.IsEmpty() ? base.ToString() : DefaultText;
        }
    }
}
