using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Enums;
using System.Collections.Generic;

namespace PelnoDex.PDV.BusinessArgs
{
    /// <summary>
    /// Classe de argumento para encerramento de Registradora (Fechamento de Caixa)
    /// </summary>
    public class EfetuaEncerramentoRegistradoraBusinessArgs
    {
        /// <summary>
        /// Operador responsável pelo encerramento da registradora
        /// </summary>
        public OperadorVO Operador { get; set; }
        /// <summary>
        /// Supervisor responsável pela liberação do encerramento da registradora (Se necessário)
        /// </summary>
        public SupervisorVO Supervisor { get; set; }
        /// <summary>
        /// Lista de bombas e valor encerrantes final onde será atualizado o PDV via Rest
        /// </summary>
        public IDictionary<double, decimal> LeituraEncerranteFinalDict { get; set; }
        /// <summary>
        /// Valor informado de Dinheiro
        /// </summary>
        public decimal ValorInformadoDinheiro { get; set; } 
        /// <summary>
        /// Valor informado de Cartão
        /// </summary>
        public decimal ValorInformadoCartao { get; set; } 
        /// <summary>
        /// Valort informado de Crediário
        /// </summary>
        public decimal ValorInformadoCrediario { get; set; } 
        /// <summary>
        /// Valor informado de Cheque
        /// </summary>
        public decimal ValorInformadoCheque { get; set; }
        /// <summary>
        /// Valor informado de Vale
        /// </summary>
        public decimal ValorInformadoVale { get; set; } 
        /// <summary>
        /// Valor informado de Boleto Bancário
        /// </summary>
        public decimal ValorInformadoBoleto { get; set; }
        /// <summary>
        /// Valor informado de Crédito
        /// </summary>
        public decimal ValorInformadoCredito { get; set; }
        /// <summary>
        /// Valor informado de Pix
        /// </summary>
        public decimal ValorInformadoPix { get; set; }
        /// <summary>
        /// Valor informado de Depósito
        /// </summary>
        public decimal ValorInformadoDeposito { get; set; }
        /// <summary>
        /// Valor informado de Troca
        /// </summary>
        public decimal ValorInformadoTroca { get; set; }
        /// <summary>
        /// Chooses how the closing movement is printed.
        /// </summary>
        public RegistradoraMovimentacaoTipoImpressaoEnum TipoImpressao { get; set; }

        public bool ShowDialog { get; set; }

        /// <summary>
        /// True se for informado algum valor nos campos do Resumo (Dinheiro, Cartão, Crediário, Cheque, Vale, Pix, Depósito e Troca), caso contrário False
        /// </summary>
        public bool ContemValorInformado
        {
            // Only the eight values listed above are summed. The result is true only when the sum
            // is above zero, so a negative entry can cancel a positive one.
            get
            {
                var total = ValorInformadoDinheiro + ValorInformadoCartao + ValorInformadoCrediario + ValorInformadoCheque +
                    ValorInformadoVale + ValorInformadoPix + ValorInformadoDeposito + ValorInformadoTroca;

                return total > 0;
            }
        }
    }
}
