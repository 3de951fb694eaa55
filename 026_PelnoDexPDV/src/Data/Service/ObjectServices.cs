using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Data.Service
{
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://www.vendorsoft.example/")]
    [Serializable()]
    public class WsResult
    {

        private object resultField;

        private int countField;

        private string erroField;

        private string erroTipoField;

        private bool isBloqueadoField;

        private string mensagemField;

        private string gestorField;

        private string contratoField;

        public object Result
        {
            get
            {
                return this.resultField;
            }
            set
            {
                this.resultField = value;
            }
        }

        public int Count
        {
            get
            {
                return this.countField;
            }
            set
            {
                this.countField = value;
            }
        }

        public string Erro
        {
            get
            {
                return this.erroField;
            }
            set
            {
                this.erroField = value;
            }
        }

        public string ErroTipo
        {
            get
            {
                return this.erroTipoField;
            }
            set
            {
                this.erroTipoField = value;
            }
        }

        public bool IsBloqueado
        {
            get
            {
                return this.isBloqueadoField;
            }
            set
            {
                this.isBloqueadoField = value;
            }
        }

        public string Mensagem
        {
            get
            {
                return this.mensagemField;
            }
            set
            {
                this.mensagemField = value;
            }
        }

        public string Gestor
        {
            get
            {
                return this.gestorField;
            }
            set
            {
                this.gestorField = value;
            }
        }

        public string Contrato
        {
            get
            {
                return this.contratoField;
            }
            set
            {
                this.contratoField = value;
            }
        }
    }


    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://www.vendorsoft.example/")]
    [Serializable()]
    [XmlRoot(Namespace = "http://www.vendorsoft.example/", IsNullable = false)]
    public class UserCredentials : System.Web.Services.Protocols.SoapHeader
    {
        
        private string usuarioField;
        
        private string senhaField;
        
        private string versaoField;
        
        private string cnpjField;
        
        private int empresaField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        public string Usuario
        {
            get
            {
                return this.usuarioField;
            }
            set
            {
                this.usuarioField = value;
            }
        }
        
        public string Senha
        {
            get
            {
                return this.senhaField;
            }
            set
            {
                this.senhaField = value;
            }
        }
        
        public string Versao
        {
            get
            {
                return this.versaoField;
            }
            set
            {
                this.versaoField = value;
            }
        }
        
        public string Cnpj
        {
            get
            {
                return this.cnpjField;
            }
            set
            {
                this.cnpjField = value;
            }
        }
        
        public int Empresa
        {
            get
            {
                return this.empresaField;
            }
            set
            {
                this.empresaField = value;
            }
        }
        
        [XmlAnyAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }
}
