/*
 * Groups the inputs for paying a credit voucher in cash through an opened register: company, user,
 * voucher, register opening, amount, and an optional cost center and note. The constructor fills
 * the required values, and callers set the optional ones afterward through their setters.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;

namespace PelnoDex.Business.Operacoes.Financeiro.Credito
{
    public class PagarValeDinheiroRegistradoraArgs
    {
        public ValeCreditoVO ValeCredito { get; set; }
        public EmpresaVO Empresa { get; set; }
        public UsuarioVO Usuario { get; set; }
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }
        /// <summary>
        /// No range or sign check is made here, so zero or negative amounts pass through unchanged.
        /// </summary>
        public decimal Valor { get; set; }
        /// <summary>
        /// Not set by the constructor, so it and Observacao stay null unless assigned later.
        /// </summary>
        public FinanceiroCentroCustoVO CentroCusto { get; set; }
        public string Observacao { get; set; }




        /// <summary>
        /// Copies the arguments as given without checking them, so null references are accepted.
        /// </summary>
        public PagarValeDinheiroRegistradoraArgs(EmpresaVO empresa,
                                                 UsuarioVO usuario,
                                                 ValeCreditoVO valeCredito,
                                                 RegistradoraAberturaVO registradoraAbertura,
                                                 decimal valor)
        {
            this.Empresa = empresa;
            this.Usuario = usuario;
            this.ValeCredito = valeCredito;
            this.RegistradoraAbertura = registradoraAbertura;
            this.Valor = valor;



        }


    }

}
