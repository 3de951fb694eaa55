/*
 * Upload states 1–5; Cancelado is 5 here but 100 in BackupEstadoEnum.
 */
namespace PelnoDex.Domain.Enums.Servico.Backup
{
    public enum UploadEstadoEnum
    {
        Iniciando = 1,
        Realizando = 2,
        Finalizado = 3,
        Erro = 4,
        Cancelado = 5
    }
}
