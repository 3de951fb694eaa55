/*
 * Per-company settings stored in config.json: database, certificate, DANFE printing, paths and log
 * options. The id, line count and active flag are nullable, for values the file may omit.
 */
using System;

namespace Veltatec.NFe.Monitor.Config
{
    public class Empresa
    {
        public int? EmpresaId { get; set; }
        public string BancoDados { get; set; }
        public string CertificadoDigital { get; set; }
        public string CertificadoDigitalPin { get; set; }
        public string ModeloPapelDanfe { get; set; }
        public string ImpressoraDanfe { get; set; }
        public int? LinhasEntreCupons { get; set; }
        public bool ImprimirDPL { get; set; }
        public bool ImprimirControleEntrega { get; set; }
        public bool ImprimirCupomFPopular { get; set; }
        public string ERPPath { get; set; }
        public string UsuarioReceptorMensagens { get; set; }
        public bool GravarNFeLog { get; set; }
        public bool RequerResponsavelTecnico { get; set; }
        public bool? Ativa { get; set; }

        /// <summary>
        /// Uses the database name as the display text when it is set; otherwise falls back to the
        /// default type name.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(value: BancoDados))
            {
                return BancoDados;
            }
            return base.ToString();
        }
    }
}
