/*
 * Holds five settable values (company, user, supplier, issue date and expected date) as one
 * argument object, with nothing checked or computed.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Operacoes.Compra
{
    public class PedidoCompraArgs
    {
        /// <summary>
        /// The three object fields stay null until assigned, and their getters hand back that null
        /// unchanged.
        /// </summary>
        private EmpresaVO empresa;
        private UsuarioVO usuario;

        private FornecedorVO fornecedor;
        /// <summary>
        /// Both dates default to DateTime.MinValue until set, so an unset date reads as that value.
        /// </summary>
        private DateTime dataEmissao;
        private DateTime dataPrevisao;

        public EmpresaVO Empresa
        {
            get { return empresa; }
            set { empresa = value; }
        }
 
        public UsuarioVO Usuario
        {
            get { return usuario; }
            set { usuario = value; }
        }

        public FornecedorVO Fornecedor
        {
            get { return fornecedor; }
            set { fornecedor = value; }
        }

        public DateTime DataEmissao
        {
            get { return dataEmissao; }
            set { dataEmissao = value; }
        }

        public DateTime DataPrevisao
        {
            get { return dataPrevisao; }
            set { dataPrevisao = value; }
        }
    }
}
