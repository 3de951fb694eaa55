/*
 * Contract for the component that runs NF-e work: Iniciar and Parar drive its lifecycle, Status,
 * IsRodando and IsParando report it, and GerarNFe, AutorizarNFe, CancelarNFe, InutilizarNFe and
 * ImprimirDanfeNFe each expose Init, Error and Sucess events.
 */
using Veltatec.NFe.Monitor.Delegates;
using Veltatec.NFe.Monitor.Enums;
using System;

namespace Veltatec.NFe.Monitor.Integrator
{
    public interface IIntegrator
    {
        /// <summary>
        /// Handlers receive only the new status value, with no sender.
        /// </summary>
        event ChangeStatusEventHandler ChangeStatus;
        
        event GerarNFeEventHandler GerarNFeInit;
        event GerarNFeEventHandler GerarNFeError;
        /// <summary>
        /// Success uses GerarNFeFinallyEventHandler, but handlers still receive GerarNFeEventArgs.
        /// </summary>
        event GerarNFeFinallyEventHandler GerarNFeSucess;

        event AutorizarNFeEventHandler AutorizarNFeInit;
        event AutorizarNFeEventHandler AutorizarNFeError;
        event AutorizarNFeEventHandler AutorizarNFeSucess;

        event CancelarNFeEventHandler CancelarNFeInit;
        event CancelarNFeEventHandler CancelarNFeError;
        event CancelarNFeEventHandler CancelarNFeSucess;

        event InutilizarNFeEventHandler InutilizarNFeInit;
        event InutilizarNFeEventHandler InutilizarNFeError;
        event InutilizarNFeEventHandler InutilizarNFeSucess;

        event ImprimirDanfeNFeEventHandler ImprimirDanfeNFeInit;
        event ImprimirDanfeNFeEventHandler ImprimirDanfeNFeError;
        event ImprimirDanfeNFeEventHandler ImprimirDanfeNFeSucess;

        IntegratorStatus Status { get; }

        Boolean IsParando { get; }

        Boolean IsRodando { get; }

        void Iniciar();

        void Parar();
    }
}
