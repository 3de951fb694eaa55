using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using System.Collections.Generic;

namespace PelnoDex.PDV.BusinessArgs
{
    /// <summary>
    /// Classe de argumento para abertura de Registradora
    /// </summary>
    public class EfetuaAberturaRegistradoraBusinessArgs
    {
        /// <summary>
        /// Operador responsável pela abertura da registradora
        /// </summary>
        public OperadorVO Operador { get; set; }
        /// <summary>
        /// Supervisor responsável pela liberação da abertura de registradora (Se necessário)
        /// </summary>
        public SupervisorVO Supervisor { get; set; }
        /// <summary>
        /// Lista de bombas e valor encerrantes inicial onde será atualizado o PDV via Rest
        /// </summary>
        public IDictionary<double, decimal> LeituraEncerranteInicialDict { get; set; }
        /// <summary>
        /// Saldo Inicial (Dinheiro) da abertura da registradora
        /// </summary>
        public decimal SaldoInicial { get; set; }
    }
}
