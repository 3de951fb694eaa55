/*
 * Defines XML-serializable license data: Contrato, with its company, address and module list, and
 * Liberacao, a release record with dates and change notification. Each class keeps one static
 * XmlSerializer, created on first use, and converts through it between objects and XML strings.
 * Liberacao also loads and saves files and has bool-returning variants that capture exceptions
 * instead of throwing. Serialize writes into a MemoryStream and reads the bytes back as text, so
 * the stream has to be rewound between the two steps.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDex.Core.Schema
{
    /// <summary>
    /// Contract root; with no XmlRoot attribute the element is named Contrato, and public
    /// read/write properties map to child elements of the same names.
    /// </summary>
    public class Contrato
    {
        /// <summary>
        /// Shared by all instances; null until the Serializer getter first runs.
        /// </summary>
        private static XmlSerializer serializer;
        public double ContratoId { get; set; }
        public DateTime DataAdesao { get; set; }
        public int DiaVencimento { get; set; }
        public string HdSerialNumber { get; set; }
        public ContratoEmpresa Empresa { get; set; }
        /// <summary>
        /// Written as a Modulos element holding one unqualified Modulo element per item, each with
        /// the item's Value as its text.
        /// </summary>
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Modulo", typeof(ContratoModulosModulo), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<ContratoModulosModulo> Modulos { get; set; }

        /// <summary>
        /// Builds the serializer on first access and reuses it afterwards, avoiding the cost of
        /// constructing an XmlSerializer on every call.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                return serializer ?? (serializer = new XmlSerializer(typeof(Contrato)));
            }
        }

        /// <summary>
        /// Returns the whole XML document as a string, including the XML declaration the serializer
        /// writes.
        /// </summary>
        public string Serialize()
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, this);
                // Writing leaves the position at the end; without rewinding, ReadToEnd would
                // return an empty string.
                ms.Seek(0, SeekOrigin.Begin);
                using (var sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Parses xml back into a Contrato. A null xml makes the StringReader constructor throw,
        /// and malformed XML or an unexpected root element surfaces as InvalidOperationException
        /// from XmlSerializer.
        /// </summary>
        public static Contrato Deserialize(string xml)
        {
            using (var sr = new StringReader(xml))
            {
                return (Contrato)Serializer.Deserialize(System.Xml.XmlReader.Create(sr));
            }
        }
    }

    /// <summary>
    /// Company data nested under Contrato.Empresa; its Cnpj is the value
    /// ContratoUtils.ValidarContrato compares.
    /// </summary>
    public class ContratoEmpresa
    {
        public string Cnpj { get; set; }
        public string NomeRazao { get; set; }
        public string ApelidoFantasia { get; set; }
        public string RgIe { get; set; }
        public string Fone { get; set; }
        public ContratoEmpresaEndereco Endereco { get; set; }
    }

    /// <summary>
    /// Address nested under ContratoEmpresa.Endereco; MunicipioId is numeric and the other fields
    /// are free strings.
    /// </summary>
    public class ContratoEmpresaEndereco
    {
        public string CEP { get; set; }
        public string Descricao { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public double MunicipioId { get; set; }
    }

    /// <summary>
    /// Release record serialized with root element Liberacao in no namespace. Its properties keep
    /// private backing fields so each setter can raise PropertyChanged only when the stored value
    /// changes.
    /// </summary>
    [Serializable, GeneratedCode("System.Xml", "4.0.30319.17929"), DesignerCategory("code"), XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
    public class Liberacao : System.ComponentModel.INotifyPropertyChanged
    {

        private string cnpjField;

        private string contratoField;

        private string hdSerialNumberField;

        private DateTime dataLiberacaoField;

        private DateTime dataValidadeLimiteField;

        private static System.Xml.Serialization.XmlSerializer serializer;

        [XmlElement]
        public string Cnpj
        {
            get
            {
                return this.cnpjField;
            }
            set
            {
                // When the current value is null the setter always stores the new one and raises
                // the event, even if null is set again; otherwise string Equals decides, so new
                // text or null raises it and identical text does not. Contrato and HdSerialNumber
                // follow the same rule.
                if ((this.cnpjField != null))
                {
                    if ((this.cnpjField.Equals(value) != true))
                    {
                        this.cnpjField = value;
                        this.OnPropertyChanged("Cnpj");
                    }
                }
                else
                {
                    this.cnpjField = value;
                    this.OnPropertyChanged("Cnpj");
                }
            }
        }

        [XmlElement]
        public string Contrato
        {
            get
            {
                return this.contratoField;
            }
            set
            {
                if ((this.contratoField != null))
                {
                    if ((this.contratoField.Equals(value) != true))
                    {
                        this.contratoField = value;
                        this.OnPropertyChanged("Contrato");
                    }
                }
                else
                {
                    this.contratoField = value;
                    this.OnPropertyChanged("Contrato");
                }
            }
        }

        [XmlElement]
        public string HdSerialNumber
        {
            get
            {
                return this.hdSerialNumberField;
            }
            set
            {
                if ((this.hdSerialNumberField != null))
                {
                    if ((this.hdSerialNumberField.Equals(value) != true))
                    {
                        this.hdSerialNumberField = value;
                        this.OnPropertyChanged("HdSerialNumber");
                    }
                }
                else
                {
                    this.hdSerialNumberField = value;
                    this.OnPropertyChanged("HdSerialNumber");
                }
            }
        }

        [XmlElement]
        public DateTime DataLiberacao
        {
            get
            {
                return this.dataLiberacaoField;
            }
            set
            {
                // DateTime equality compares ticks, so setting the same instant raises nothing;
                // DataValidadeLimite behaves the same way.
                if ((this.dataLiberacaoField.Equals(value) != true))
                {
                    this.dataLiberacaoField = value;
                    this.OnPropertyChanged("DataLiberacao");
                }
            }
        }

        [XmlElement]
        public DateTime DataValidadeLimite
        {
            get
            {
                return this.dataValidadeLimiteField;
            }
            set
            {
                if ((this.dataValidadeLimiteField.Equals(value) != true))
                {
                    this.dataValidadeLimiteField = value;
                    this.OnPropertyChanged("DataValidadeLimite");
                }
            }
        }

        /// <summary>
        /// Created lazily and then reused, as in Contrato.
        /// </summary>
        private static System.Xml.Serialization.XmlSerializer Serializer
        {
            get
            {
                if ((serializer == null))
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(Liberacao));
                }

                return serializer;
            }
        }

        /// <summary>
        /// Raised by the setters with the property name; with no subscribers OnPropertyChanged does
        /// nothing.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot lead to invoking null.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null))
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Same rewind-then-read approach as Contrato.Serialize; the finally block disposes the
        /// reader and the stream even when serialization throws.
        /// </summary>
        public virtual string Serialize()
        {
            System.IO.StreamReader sr = null;
            System.IO.MemoryStream ms = null;
            try
            {
                ms = new System.IO.MemoryStream();
                Serializer.Serialize(ms, this);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                sr = new System.IO.StreamReader(ms);
                return sr.ReadToEnd();
            }
            finally
            {
                if ((sr != null))
                {
                    sr.Dispose();
                }
                if ((ms != null))
                {
                    ms.Dispose();
                }
            }
        }

        /// <summary>
        /// Non-throwing wrapper: on success obj holds the result and exception is null; on any
        /// failure it returns false, with obj null and the caught exception.
        /// </summary>
        public static bool Deserialize(string xml, out Liberacao obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Same as the overload above but discards the exception.
        /// </summary>
        public static bool Deserialize(string xml, out Liberacao obj)
        {
            System.Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        /// <summary>
        /// Throwing variant that the bool overloads build on; errors behave as in
        /// Contrato.Deserialize.
        /// </summary>
        public static Liberacao Deserialize(string xml)
        {
            System.IO.StringReader sr = null;
            try
            {
                sr = new System.IO.StringReader(xml);
                return (Liberacao)Serializer.Deserialize(System.Xml.XmlReader.Create(sr));
            }
            finally
            {
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }

        /// <summary>
        /// Non-throwing save; returns false with the exception when the path cannot be written or
        /// serialization fails.
        /// </summary>
        public virtual bool SaveToFile(string fileName, out System.Exception exception)
        {
            exception = null;
            try
            {
                this.SaveToFile(fileName);
                return true;
            }
            catch (System.Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// CreateText creates the file or overwrites an existing one; WriteLine adds a newline
        /// after the XML, which parsing accepts as trailing whitespace.
        /// </summary>
        public virtual void SaveToFile(string fileName)
        {
            System.IO.StreamWriter sw = null;
            try
            {
                string xmlString = this.Serialize();
                System.IO.FileInfo xmlFile = new System.IO.FileInfo(fileName);
                sw = xmlFile.CreateText();
                sw.WriteLine(xmlString);
                sw.Close();
            }
            finally
            {
                if ((sw != null))
                {
                    sw.Dispose();
                }
            }
        }

        /// <summary>
        /// Same out-parameter pattern as Deserialize, wrapping a read from file.
        /// </summary>
        public static bool LoadFromFile(string fileName, out Liberacao obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = LoadFromFile(fileName);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool LoadFromFile(string fileName, out Liberacao obj)
        {
            System.Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        /// <summary>
        /// Reads the whole file as text and then parses it; a missing file throws
        /// FileNotFoundException from the FileStream constructor.
        /// </summary>
        public static Liberacao LoadFromFile(string fileName)
        {
            System.IO.FileStream fs = null;
            System.IO.StreamReader sr = null;
            try
            {
                fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                sr = new System.IO.StreamReader(fs);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                return Deserialize(xmlString);
            }
            finally
            {
                if ((fs != null))
                {
                    fs.Dispose();
                }
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; the data fields are strings and DateTimes, but the
        /// PropertyChanged delegate is copied too, so the clone notifies the same subscribers.
        /// </summary>
        public virtual Liberacao Clone()
        {
            return ((Liberacao)(this.MemberwiseClone()));
        }
	}

    /// <summary>
    /// One Modulo entry of Contrato.Modulos; XmlText maps the element's text to Value, and ToString
    /// returns it, possibly null.
    /// </summary>
    public class ContratoModulosModulo
    {
        [XmlText]
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
