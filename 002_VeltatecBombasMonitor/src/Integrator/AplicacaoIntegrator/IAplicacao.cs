/*
 * Contract for the application-side store. It saves fuelings and identifiers, and checks for an
 * existing fueling by register number, nozzle, volume, totalizer and date. It also returns nozzle,
 * attendant and fueling tables, validates a supervisor and tests the connection.
 */
using Veltatec.Bombas.Monitor.Args;
using System;
using System.Data;
using System.Windows.Forms;

namespace Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator
{
    public interface IAplicacao
    {
        bool SalvarAbastecimento(LeituraAbastecimentoEventArgs args);

        void SalvarIdentificador(double frentistaId, string cartaoId, string registroId);

        bool ChecarSeAbastecimentoExiste(string numeroRegistro, string bico, decimal volumeTotal, decimal encerrante, DateTime data);

        DataTable GetBicos();

        DataTable GetFrentistas();

        DataTable GetAbastecimentos();

        bool ValidarSupervisor(IWin32Window owner, string titulo);

        void TestarConexao();
    }
}
