/*
 * Contract for a pump-controller driver. It opens and closes the link and reads fuelings, either
 * with no arguments or between two register numbers. It also changes a nozzle's price and reads,
 * writes or erases card identifiers, and each bool method passes its text back through the out
 * mensagem. Its events carry fueling results as LeituraAbastecimentoEventArgs and command failures
 * as ErroRespostaComandoEventArgs. Aplicacao exposes the IAplicacao the driver works with, and
 * three flags report whether it is communicating, awaiting a reply or stopped.
 */
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator;
using System;

namespace Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator
{
    public interface ITecnologia
    {
        IAplicacao Aplicacao { get; }

        event EventHandler RespostaAbastecimentoInit;

        event EventHandler<LeituraAbastecimentoEventArgs> RespostaAbastecimentoFinally;

        event EventHandler<ErroRespostaComandoEventArgs> RespostaComandoError;

        bool IsComunicando { get; }

        bool IsAguardandoResposta { get; }

        bool IsStopped { get; }

        void AbrirConexao();

        void FecharConexao();

        void LerAbastecimento();

        bool LerAbastecimento(string numeroRegistroInicial, string numeroRegistroFinal, out string mensagem);

        bool AlterarPreco(string bico, decimal preco, out string mensagem);

        bool LerIdentificador(out string cartaoId, out string mensagem);

        bool GravarIdentificador(string cartaoId, string registroId, out string registroIdOut, out string mensagem);

        bool ApagarIdentificador(string cartaoId, string registroId, out string mensagem);
    }
}
