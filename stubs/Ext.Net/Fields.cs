// Stand-in for Ext.NET 1.x form fields: each keeps its value, renders a labelled plain input named by its
// UniqueID and reads its posted value back on post back.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using Ext.Net.UX;

namespace Ext.Net
{
    /// <summary>The direct events of a field.</summary>
    public class FieldDirectEvents : ComponentDirectEvents { }

    public class Field : Component, IPostBackDataHandler
    {
        protected override ComponentDirectEvents CreateDirectEvents() => new FieldDirectEvents();

        public virtual object Value
        {
            get => ViewState["Value"];
            set => ViewState["Value"] = value;
        }

        public bool AllowBlank { get; set; } = true;
        public string BlankText { get; set; }
        public bool ReadOnly { get; set; }
        public bool EnableKeyEvents { get; set; }
        public bool ValidateOnBlur { get; set; } = true;
        public bool ValidateOnEvent { get; set; } = true;
        public bool SelectOnFocus { get; set; }

        /// <summary>Set once the posted value has been read in this request.</summary>
        public bool HasLoadPostData { get; set; }
        public ItemsCollection<Plugin> Plugins { get; } = new ItemsCollection<Plugin>();

        public event ComponentDirectEvent.DirectEventHandler SpecialKey
        {
            add => DirectEvents.SpecialKey.Event += value;
            remove => DirectEvents.SpecialKey.Event -= value;
        }

        public virtual void Clear()
        {
            Value = null;
            AddScript("{0}.clear();", ClientID);
        }

        public void ClearInvalid()
        {
            AddScript("{0}.clearInvalid();", ClientID);
        }

        protected virtual string HtmlInputType => "text";

        /// <summary>
        /// Fields render as plain HTML inputs after a label tag; Ext.NET creates its fields in
        /// client script.
        /// </summary>
        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Input;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, HtmlInputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Convert.ToString(Value));
            if (ReadOnly)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(FieldLabel))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.For, ClientID);
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.WriteEncodedText(FieldLabel + (LabelSeparator ?? ":"));
                writer.RenderEndTag();
            }
            base.RenderBeginTag(writer);
        }

        /// <summary>A posted value is the field's value from its Init on, as the fields' callers read it there.</summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Reads the posted value as early as Init, before the view state is loaded; ASP.NET
            // gives other controls their post data only after that.
            if (Page != null && Page.IsPostBack && Page.Request.Form[UniqueID] != null)
            {
                LoadPostData(UniqueID, Page.Request.Form);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Convert.ToString(Value))
            {
                return false;
            }
            Value = posted;
            return true;
        }

        protected virtual void RaisePostDataChangedEvent() { }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) => LoadPostData(postDataKey, postCollection);

        void IPostBackDataHandler.RaisePostDataChangedEvent() => RaisePostDataChangedEvent();
    }

    public class TextFieldBase : Field
    {
        /// <summary>The field's text; Value is the same text.</summary>
        public virtual string Text
        {
            get => (string)ViewState["Text"] ?? "";
            set => ViewState["Text"] = value;
        }

        public override object Value
        {
            get => Text;
            set => Text = value == null ? null : Convert.ToString(value);
        }

        public virtual int MaxLength { get; set; }
        public string EmptyText { get; set; }
        public string MaskRe { get; set; }
        public string Regex { get; set; }
        public string RegexText { get; set; }
        public InputType InputType { get; set; }

        public bool IsEmpty => string.IsNullOrEmpty(Text);

        /// <summary>The text as typed, before any formatting (here the same text).</summary>
        public string RawValue
        {
            get => Text;
            set => Text = value;
        }

        protected override string HtmlInputType => InputType == Net.InputType.Password ? "password" : "text";

        /// <summary>Sets the value on the server and in the browser.</summary>
        public void SetValue(object value)
        {
            Value = value;
            AddScript("{0}.setValue({1});", ClientID, JSON.Serialize(Text));
        }

        public void SelectText()
        {
            AddScript("{0}.selectText();", ClientID);
        }

        public void SelectText(int? start, int? end)
        {
            AddScript("{0}.selectText({1},{2});", ClientID, JSON.Serialize(start), JSON.Serialize(end));
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (MaxLength > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString());
            }
        }
    }

    public class TextField : TextFieldBase { }

    public class FieldTrigger
    {
        public string IconCls { get; set; }
        public string TriggerCls { get; set; }
    }

    public class TriggerField : TextField
    {
        public ItemsCollection<FieldTrigger> Triggers { get; } = new ItemsCollection<FieldTrigger>();
        public bool HideTrigger { get; set; }
        public TriggerIcon TriggerIcon { get; set; }

        public event ComponentDirectEvent.DirectEventHandler TriggerClick
        {
            add => DirectEvents.TriggerClick.Event += value;
            remove => DirectEvents.TriggerClick.Event -= value;
        }
    }

    public class ListItem
    {
        public ListItem() { }

        public ListItem(string text) : this(text, text) { }

        public ListItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A select of its items; Value and Text are those of the selected item.</summary>
    public class ComboBox : TriggerField
    {
        public ItemsCollection<ListItem> Items { get; } = new ItemsCollection<ListItem>();
        public bool Editable { get; set; } = true;

        public event ComponentDirectEvent.DirectEventHandler DirectSelect
        {
            add => DirectEvents.Select.Event += value;
            remove => DirectEvents.Select.Event -= value;
        }

        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    // Items match by value against Text, so Text holds the selected item's value;
                    // in Ext.NET's ComboBox, Text is the displayed text and the value is kept
                    // apart.
                    if (Items[i].Value == Text)
                    {
                        return i;
                    }
                }
                return -1;
            }
            set => Text = value >= 0 && value < Items.Count ? Items[value].Value : null;
        }

        /// <summary>The selected item; a value posted back for items the page did not fill again stands alone.</summary>
        public ListItem SelectedItem => SelectedIndex >= 0 ? Items[SelectedIndex] : new ListItem(null, Text);

        public void SelectByIndex(int index)
        {
            SelectedIndex = index;
            AddScript("{0}.selectByIndex({1});", ClientID, index);
        }

        public void AddItem(string text, object value)
        {
            Items.Add(new ListItem(text, Convert.ToString(value)));
            AddScript("{0}.addItem({1},{2});", ClientID, JSON.Serialize(text), JSON.Serialize(value));
        }

        public void RemoveByValue(object value)
        {
            string v = Convert.ToString(value);
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i].Value == v)
                {
                    Items.RemoveAt(i);
                }
            }
            AddScript("{0}.removeByValue({1});", ClientID, JSON.Serialize(value));
        }

        public void SetInitValue(object value)
        {
            Text = Convert.ToString(value);
        }

        /// <summary>
        /// Renders an HTML select, so Editable is ignored and free text cannot be typed, unlike
        /// Ext.NET's editable combo box.
        /// </summary>
        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Select;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (ID != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (ListItem item in Items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value);
                if (item.Value == Text)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text ?? "");
                writer.RenderEndTag();
            }
        }
    }

    public class DateField : TriggerField
    {
        protected override string HtmlInputType => "date";
    }

    public class TimeField : ComboBox
    {
        public string Format { get; set; }
        /// <summary>
        /// Format and Increment are only stored and no times are generated, so the list holds only
        /// the items added; Ext.NET's TimeField fills its list with a time every Increment minutes.
        /// </summary>
        public int Increment { get; set; } = 15;

        public TimeSpan SelectedTime
        {
            get => TimeSpan.TryParse(Text, out TimeSpan t) ? t : TimeSpan.Zero;
            set => Text = value.ToString(@"hh\:mm");
        }
    }

    public class TextArea : TextFieldBase
    {
        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Textarea;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (ID != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text ?? "");
        }
    }

    /// <summary>
    /// Renders a plain textarea and FontFamilies is ignored; Ext.NET shows a rich-text editor.
    /// </summary>
    public class HtmlEditor : TextArea
    {
        public string[] FontFamilies { get; set; }
    }

    /// <summary>Read-only text shown in a span (nothing is posted back).</summary>
    public class DisplayField : TextFieldBase
    {
        public DisplayField() { }

        /// <summary>
        /// The config is ignored and Config holds no options, whereas in Ext.NET this constructor
        /// copies the given options onto the field.
        /// </summary>
        public DisplayField(Config config) { }

        /// <summary>The options given at construction.</summary>
        public class Config { }

        public string DataIndex { get; set; }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Span;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text ?? "");
        }
    }

    public class Hidden : TextFieldBase
    {
        public Hidden() { }

        /// <summary>
        /// The config is ignored and Config holds no options, whereas in Ext.NET this constructor
        /// copies the given options onto the field.
        /// </summary>
        public Hidden(Config config) { }

        /// <summary>The options given at construction.</summary>
        public class Config { }

        protected override string HtmlInputType => "hidden";

        /// <summary>A hidden field posted empty holds the empty text, which its callers read as text.</summary>
        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (Value == null && postCollection[postDataKey] == string.Empty)
            {
                Value = string.Empty;
            }
            return base.LoadPostData(postDataKey, postCollection);
        }
    }

    public class Checkbox : Field
    {
        public Checkbox() { }

        public Checkbox(bool @checked)
        {
            Checked = @checked;
        }

        public Checkbox(bool @checked, string boxLabel) : this(@checked)
        {
            BoxLabel = boxLabel;
        }

        public bool Checked
        {
            get => (bool?)ViewState["Checked"] ?? false;
            set => ViewState["Checked"] = value;
        }

        public override object Value
        {
            get => Checked;
            set => Checked = value is bool b ? b : Convert.ToString(value) == "on" || string.Equals(Convert.ToString(value), "true", StringComparison.OrdinalIgnoreCase);
        }

        public string BoxLabel { get; set; }
        public string BoxLabelStyle { get; set; }

        protected override string HtmlInputType => "checkbox";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (Checked)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            }
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            if (!string.IsNullOrEmpty(BoxLabel))
            {
                writer.WriteEncodedText(BoxLabel);
            }
        }

        /// <summary>An unchecked box posts nothing: on a post back its absence means unchecked.</summary>
        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            bool posted = postCollection[postDataKey] != null;
            bool changed = posted != Checked;
            Checked = posted;
            return changed;
        }
    }

    public class Radio : Checkbox
    {
        protected override string HtmlInputType => "radio";
    }

    /// <summary>
    /// Each Radio renders with its own UniqueID as its name, so the browser does not make the
    /// group's radios exclusive as Ext.NET's RadioGroup does.
    /// </summary>
    public class RadioGroup : Field
    {
        public ItemsCollection<Radio> Items => items ?? (items = new ItemsCollection<Radio>(this));
        private ItemsCollection<Radio> items;

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
        }
    }

    public class FileUploadField : TextField
    {
        protected override string HtmlInputType => "file";

        public string ButtonText { get; set; }

        /// <summary>
        /// Request.Files holds the file only when the page's form posts as multipart/form-data;
        /// Ext.NET sends the file with a direct event marked IsUpload, which the stub ignores.
        /// </summary>
        public HttpPostedFile PostedFile => Context?.Request.Files[UniqueID];

        public bool HasFile => PostedFile != null && PostedFile.ContentLength > 0;

        public Stream FileContent => PostedFile?.InputStream;

        public event ComponentDirectEvent.DirectEventHandler DirectFileSelected
        {
            add => DirectEvents.FileSelected.Event += value;
            remove => DirectEvents.FileSelected.Event -= value;
        }
    }

    /// <summary>Several fields shown on one line under one label.</summary>
    public class CompositeField : Field
    {
        public ItemsCollection<Component> Items => items ?? (items = new ItemsCollection<Component>(this));
        private ItemsCollection<Component> items;
        public bool CombineErrors { get; set; }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
        }
    }

    public class DatePicker : Field
    {
        public DateTime SelectedDate
        {
            get => DateTime.TryParse(Convert.ToString(Value), out DateTime d) ? d : DateTime.MinValue;
            set => Value = value.ToString("yyyy-MM-dd");
        }

        protected override string HtmlInputType => "date";
    }

    public class Label : Component
    {
        public Label() : base(HtmlTextWriterTag.Span) { }

        public Label(string text) : this()
        {
            Text = text;
        }

        public virtual string Text { get; set; }
        public Icon Icon { get; set; }

        /// <summary>
        /// Icon is ignored here, while Ext.NET shows it beside the text.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text ?? "");
            base.RenderContents(writer);
        }
    }

    public class Image : Component
    {
        public Image() : base(HtmlTextWriterTag.Img) { }

        public string ImageUrl { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(ImageUrl ?? ""));
        }
    }
}

namespace Ext.Net
{
    /// <summary>A client-side plugin of a field, kept as its options.</summary>
    public class Plugin { }
}
