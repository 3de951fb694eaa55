/*
 * Gives each automatic service a code from 1 to 9 with a Portuguese Description. Code 0 is not a
 * member, so a defaulted field names no service.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Servico
{
    public enum ServicoCodigoEnum
    {
        [Description("Aniversário Serviço Automático")]
        AniversarioServicoAutomatico = 1,
        [Description("Backup Serviço Automático")]
        BackupServicoAutomatico = 2,
        [Description("Impressão Comanda Serviço Automático")]
        ImpressaoComandaAutomatico = 3,
        [Description("Contas Receber Vence Hoje Serviço Automático")]
        ContasReceberVenceHojeServicoAutomatico = 4,
        [Description("Email Serviço Automático")]
        EmailServicoAutomatico = 5,
        [Description("Ralbeto Serviço Automático")]
        RalbetoServicoAutomatico = 6,
        [Description("Encerrar Promoção Serviço Automático")]
        EncerrarPromocaoServicoAutomatico = 7,
        /// <summary>
        /// Codes 8 and 9 lack the "Serviço Automático" wording that every description from 1 to 7
        /// contains.
        /// </summary>
        [Description("Busca Preço Gertec")]
        BuscaPrecoGertec = 8,
        [Description("Terminal Comanda Gertec")]
        TerminalComandaGertec = 9
    }
}
