/*
 * Backup states 1–6 in process order, with Cancelado at 100; a default of 0 matches none.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Servico.Backup
{
    public enum BackupEstadoEnum
    {
        Realizando = 1,
        Comprimindo = 2,
        Copiando = 3,
        Finalizado = 4,
        [Description("Finalizado Parcialmente")]
        FinalizadoParcialmente = 5,
        Erro = 6,
        Cancelado = 100
    }
}
