/*
 * Transport section with a freight mode plus carrier, vehicle and volume containers that the
 * parameterless constructor creates and that are exposed get-only.
 */
using Veltatec.NFe.Business.BusinessArgs.InfNFeTransp;
using System;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeTranspArgs
    {
        public string ModalidadeFrente { get; set; }
        public InfNFeTranspTransportadoraArgs Transportadora { get; }
        public InfNFeTranspVeiculoCollectionArgs Veiculos { get; }
        public InfNFeTranspVolumeCollectionArgs Volumes { get; }
        
        public InfNFeTranspArgs()
        {
            this.Transportadora = new InfNFeTranspTransportadoraArgs();
            this.Veiculos = new InfNFeTranspVeiculoCollectionArgs();
            this.Volumes = new InfNFeTranspVolumeCollectionArgs();
        }

        /// <summary>
        /// Both overloads chain to this(), so the containers exist whichever constructor is used;
        /// the int form stores its number as a string, so 9 becomes "9".
        /// </summary>
        public InfNFeTranspArgs(string modalidadeFrente) : this()
        {
            this.ModalidadeFrente = modalidadeFrente;
        }

        public InfNFeTranspArgs(int modalidadeFrente) : this(Convert.ToString(modalidadeFrente))
        {
        }
    }
}
